/*
 * Writes a session-start banner to an NLog logger: two divider lines, then one multi-line block
 * describing the OS, runtime, user, culture and the calling assembly.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using NLog;

namespace ZENSAVIK.Common.Extensions
{
    public static class LoggerExtensions
    {
        private const char LogDivider = '=';
        private const int LineLength = 60;

        /// <summary>
        /// Begins the log session.
        /// </summary>
        /// <param name="logger">Logger to write to.</param>
        public static void BeginSession(this Logger logger)
        {
            Validator.NotNull(logger, "logger");

            // Each divider is 60 '=' characters logged at Info, so the dividers pass logging rules
            // that drop Trace entries.
            logger.Info(new string(LogDivider, LineLength));
            logger.Info(new string(LogDivider, LineLength));

            StringBuilder info = new StringBuilder();
            info.AppendLine("General application info:");
            info.AppendLine("OS: " + Environment.OSVersion);
            info.AppendLine("Platform: " + Environment.OSVersion.Platform);
            info.AppendLine("CLR Version: " + Environment.Version);
            info.AppendLine("User name: " + Environment.UserName);
            info.AppendLine("Domain name: " + Environment.UserDomainName);
            info.AppendLine("App culture: " + CultureInfo.CurrentCulture.IetfLanguageTag);
            // GetCallingAssembly gives the assembly whose code called BeginSession, so the version
            // and name reported belong to the caller rather than to this library.
            info.AppendLine("App Version: " + Assembly.GetCallingAssembly().GetName().Version);
            info.AppendLine("Assembly name: " + Assembly.GetCallingAssembly().GetName().FullName);
            info.AppendLine("App base directory: " + AppDomain.CurrentDomain.BaseDirectory);

            // All details go out as a single Trace entry, so a logger whose minimum level is above
            // Trace records only the two dividers.
            logger.Trace(info.ToString());
        }
    }
}
