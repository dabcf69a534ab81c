using System;
using System.IO;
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
        }

        public static string NewFolder(string name)
        {
            string path = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
