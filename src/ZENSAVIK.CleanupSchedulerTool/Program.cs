/*
 * Console entry point that runs one cleanup pass selected by the first argument: "tmp" clears
 * Temporary Internet Files and "cookie" clears cookies. Any exception not caught elsewhere is
 * logged through a handler registered in the static constructor.
 */
using System;
using System.Linq;
using NLog;

namespace ZENSAVIK.CleanupSchedulerTool
{
    public static class Program
    {
        private static readonly Logger Logger;

        static Program()
        {
            Logger = LogManager.GetCurrentClassLogger();

            // Registered before Main runs, so a failure anywhere in the cleanup reaches the log.
            AppDomain.CurrentDomain.UnhandledException +=
                CurrentDomainOnUnhandledException;
        }

        private static int Main(string[] args)
        {
            // Exit code 1 means only that no arguments were given.
            if (null == args || 0 >= args.Length)
            {
                Logger.Warn("No arguments supplied.");
                return 1;
            }

            Logger.Trace("Arguments: '{0}'.", String.Join("|", args));

            // Only the first argument is used, and it is matched case-sensitively. Any extra
            // arguments are ignored.
            switch (args.First())
            {
                case "tmp":
                    CleanupService.DeleteInternetTmpFiles();
                    break;
                case "cookie":
                    CleanupService.DeleteCookies();
                    break;
                default:
                    Logger.Warn("Arguments are not recognized.");
                    break;
            }

            
            // An unrecognised argument also exits with 0 after the warning.
            return 0;
        }


        static void CurrentDomainOnUnhandledException(
            object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may be a non-Exception object; the safe cast turns it into null,
            // which is logged as a plain message.
            var exception = e.ExceptionObject as Exception;
            if (null != exception)
            {
                Logger.Error(exception);
            }
            else
            {
                Logger.Error("Unhandled exception in the app.");
            }
        }
    }
}
