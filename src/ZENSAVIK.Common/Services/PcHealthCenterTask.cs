using System;
using Microsoft.Win32.TaskScheduler;
using ZENSAVIK.Common.Services.Implementations;

namespace ZENSAVIK.Common.Services
{
    /// <summary>
    /// A maintenance task of PC Health Center: what it does and when it runs.
    /// </summary>
    public class PcHealthCenterTask : ICloneable
    {
        public PcHealthSchedulerType Type { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Only the time of day counts.
        /// </summary>
        public DateTime TimeOfDay { get; set; }

        /// <summary>
        /// The days it runs on; AllDays runs it every day.
        /// </summary>
        public DaysOfTheWeek DayOfWeek { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
