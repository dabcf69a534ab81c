using System;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.Common.SystemWrapper
{
    /// <summary>
    /// A weekly task of Windows Task Scheduler, in the terms the suite needs.
    /// </summary>
    public sealed class ScheduledTask
    {
        public string Name { get; set; }

        /// <summary>
        /// The days it runs on; AllDays runs it every day.
        /// </summary>
        public DaysOfTheWeek Days { get; set; }

        /// <summary>
        /// Only the time of day counts.
        /// </summary>
        public DateTime Time { get; set; }

        public string Program { get; set; }

        public string Arguments { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Wakes the computer to run the task.
        /// </summary>
        public bool WakeToRun { get; set; }

        /// <summary>
        /// Filled by the scheduler when the task is read.
        /// </summary>
        public DateTime NextRunTime { get; set; }
    }
}
