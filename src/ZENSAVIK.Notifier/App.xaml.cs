/*
 * Fixes the UI thread's culture to ru-RU at startup, and turns any exception that escapes the
 * dispatcher into a logged error and a critical-error message box.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using ZENSAVIK.Common;
using Strings = ZENSAVIK.Common.Resources.Strings;
using NLog;

namespace ZENSAVIK.Notifier
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public App()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
        }

        private void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error("Unhandled error in Notifier. Error: " + e.Exception);
            LANLETRAMessageBox.Error(Strings.Text.CriticalErrorMessageBoxText);

            // Marking the exception handled keeps the application running after the message box
            // closes.
            e.Handled = true;
        }
    }
}
