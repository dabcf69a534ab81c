using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENSAVIK.Tests
{
    /// <summary>
    /// One folder for the whole test run. Mono's registry lives in it (MONO_REGISTRY_PATH must be
    /// set before the first registry access), and each test makes its own subfolders.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Root;

        static TestEnvironment()
        {
            Root = Path.Combine(Path.GetTempPath(), "zensavik-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            // The shared settings file of the UI and the Notifier, in the test's folder.
            typeof(ZENSAVIK.Common.SharedAppSettingsProvider)
                .GetField("SettingsFilePath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, Path.Combine(Root, "Settings.xml"));
        }

        /// <summary>
        /// Runs the static constructor, so the registry and the settings file are the test's.
        /// </summary>
        public static void Use()
        {
        }

        public static string NewFolder(string name)
        {
            string path = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// For tests that change the thread's cultures: they are put back after each test.
    /// </summary>
    public abstract class CultureRestoringTests : IDisposable
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        protected CultureRestoringTests()
        {
            TestEnvironment.Use();
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }
    }
}
