using System.Collections.Generic;

namespace ZENSAVIK.Common.Services
{
    public interface IEnergySaverService
    {
        /// <summary>
        /// Whether the computer can sleep.
        /// </summary>
        bool SleepEnabled { get; }

        /// <summary>
        /// One schedule for each day of the week.
        /// </summary>
        IList<EnergySaverSchedule> GetWeeklySchedule();

        /// <summary>
        /// Writes the days given; the others stay as they are.
        /// </summary>
        void SaveWeeklySchedule(IEnumerable<EnergySaverSchedule> schedule);

        void RestoreDefaults();
    }
}
