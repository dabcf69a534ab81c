/*
 * Sets up the WPF application and its logging. The constructor hooks a handler for exceptions left
 * unhandled on the UI dispatcher and applies the saved language setting. Startup makes every
 * FrameworkElement default to the current culture's language tag and starts a logging session.
 * Exit blocks until the AsyncWorker resolved from Caliburn.Micro's IoC container reports
 * completion, then lets WPF finish shutting down.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using Caliburn.Micro;
using NLog;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.Resources.Strings;

namespace ZENSAVIK.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public sealed partial class App
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public App()
        {
            Current.DispatcherUnhandledException += CurrentOnDispatcherUnhandledException;

            CultureUtils.SetCulture(AppSettings.Default.CurrentLanguage);
        }

        private void CurrentOnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the application running instead of letting WPF
            // terminate it; the user only sees an error box.
            e.Handled = true;

            var exception = e.Exception;

            Logger.Error(exception);

            // A SecurityException gets a message about missing rights; every other exception type
            // gets the generic critical-error text.
            if (exception is SecurityException)
            {
                LANLETRAMessageBox.Error(Text.DoesNotHaveEnoughRights);
            }
            else
            {
                LANLETRAMessageBox.Error(Text.CriticalErrorMessageBoxText);
            }
        }

        private static void LogMachineInfo()
        {
            Logger.BeginSession();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // WPF elements format bindings with a fixed default language unless this metadata is
            // overridden. Overriding FrameworkElement here makes numbers and dates follow the
            // current culture. OverrideMetadata may run only once per type, so this must stay in
            // the once-only startup path.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(
                                                                   XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.
                                                                       IetfLanguageTag)));
            Logger.Trace("App started.");
            LogMachineInfo();
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Trace("Waiting for pending tasks to complete...");

            // Make sure remaining background tasks are auto completed before exiting.
            var worker = IoC.Get<AsyncWorker>();
            worker.WaitForCompletion();

            Logger.Trace("All background tasks completed.");

            Logger.Trace("App exit.");
            // The base call runs only after the wait above has returned.
            base.OnExit(e);
        }
    }
}
