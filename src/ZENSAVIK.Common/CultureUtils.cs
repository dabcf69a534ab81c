using System;
using System.Globalization;
using System.Threading;
using NLog;

namespace ZENSAVIK.Common
{
    public static class CultureUtils
    {
        /// <summary>
        /// Check is culture uses 24 hour display.
        /// </summary>
        /// <param name="cultureInfo">Culture information.</param>
        /// <returns>True if using 24 hour.</returns>
        public static bool Is24Hour(this CultureInfo cultureInfo)
        {
            Validator.NotNull(cultureInfo, "cultureInfo");
            string timePattern = cultureInfo.DateTimeFormat.LongTimePattern;
            // Only the AM/PM designator "tt" marks a 12-hour pattern; any long time pattern
            // without it counts as 24-hour.
            return timePattern.Contains("tt") == false;
        }

        /// <summary>
        /// Set the current thread to the specified cuture.
        /// </summary>
        /// <param name="cultureName">Culture name to set.</param>
        /// <returns>Specific culture.</returns>
        public static CultureInfo SetCulture(string cultureName)
        {
            CultureInfo specificCulture = null;
            
            try
            {
                // A neutral name such as "fr" becomes a specific culture such as "fr-FR"; an
                // unknown or null name throws and is handled below.
                specificCulture = CultureInfo.CreateSpecificCulture(cultureName);
            }
            catch (Exception ex)
            {
                Logger logger = LogManager.GetCurrentClassLogger();
                logger.Error("Cannot initialize specified culture. Will use default culture. Error: {0}", ex.ToString());
                // On failure this falls back to the OS install language, not the user's current
                // culture.
                specificCulture = CultureInfo.InstalledUICulture;
            }

            // Formatting and resource lookup are both switched, and only for the calling thread.
            Thread.CurrentThread.CurrentCulture = specificCulture;
            Thread.CurrentThread.CurrentUICulture = specificCulture;
            
            return specificCulture;
        }

        /// <summary>
        /// Capitalize the first letter of the string.
        /// </summary>
        /// <param name="text">String to capitalize.</param>
        /// <returns>Capitalized string.</returns>
        public static string Capitalize(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // char.ToUpper follows the current thread culture, so the result depends on
            // SetCulture.
            char firstLetter = char.ToUpper(text[0]);
            return firstLetter + text.Remove(0, 1);
        }
    }
}
