using System;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.Common.Services
{
    /// <summary>
    /// When the computer wakes up and goes to sleep on one day of the week.
    /// </summary>
    public sealed class EnergySaverSchedule : ICloneable
    {
        /// <summary>
        /// One DaysOfTheWeek bit.
        /// </summary>
        public DaysOfTheWeek DayOfWeek { get; set; }

        public DateTime WakeUpTime { get; set; }

        public DateTime ShutDownTime { get; set; }

        public bool WakeUpEnabled { get; set; }

        public bool ShutDownEnabled { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
