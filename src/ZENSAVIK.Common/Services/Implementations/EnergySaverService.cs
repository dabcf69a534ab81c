/*
 * Keeps the energy saver week as Task Scheduler entries through ITaskSchedulerWrapper. Each entry
 * is named by a prefix plus the day flag, so reading and saving find the same entries by name.
 * Reading starts from defaults for each of the seven days and takes the time and on/off state from
 * whichever entry exists. Saving rebuilds both entries for each day given, and only the wake entry
 * may wake the computer. Restoring the defaults saves seven default days, which leaves two
 * disabled entries per day.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using NLog;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.SystemWrapper;
using ZENSAVIK.Common.Win32;

namespace ZENSAVIK.Common.Services.Implementations
{
    /// <summary>
    /// Keeps the weekly schedule as two scheduled tasks a day: one wakes the computer and runs the
    /// Notifier with -wakeup, the other runs it with -sleep.
    /// </summary>
    public sealed class EnergySaverService : IEnergySaverService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string NotifierFileName = "ZENSAVIK.Notifier.exe";
        /// <summary>
        /// Entries are found by these names; with a different prefix, entries saved earlier stay in
        /// the scheduler but are no longer read.
        /// </summary>
        private const string WakeUpTaskPrefix = "LANLETRA Energy Saver wake up ";
        private const string SleepTaskPrefix = "LANLETRA Energy Saver sleep ";

        private readonly ITaskSchedulerWrapper _taskScheduler;

        public EnergySaverService(ITaskSchedulerWrapper taskScheduler)
        {
            Validator.NotNull(taskScheduler, "taskScheduler");
            _taskScheduler = taskScheduler;
        }

        public bool SleepEnabled
        {
            // Asked again on each read; nothing is cached.
            get { return NativeMethods.IsPwrSuspendAllowed(); }
        }

        /// <summary>
        /// A day whose tasks don't exist yet has the defaults.
        /// </summary>
        public IList<EnergySaverSchedule> GetWeeklySchedule()
        {
            // The days come in WeekDays order, Sunday first.
            return WeekDays().Select(ReadDay).ToList();
        }

        public void SaveWeeklySchedule(IEnumerable<EnergySaverSchedule> schedule)
        {
            Validator.NotNull(schedule, "schedule");

            foreach (EnergySaverSchedule day in schedule)
            {
                Logger.Trace("Saving energy saver schedule of {0}.", day.DayOfWeek);
                // Both entries are written even when they are off, so a disabled day is kept as an
                // entry with Enabled false rather than being removed.
                _taskScheduler.SaveTask(CreateTask(WakeUpTaskPrefix, day.DayOfWeek, day.WakeUpTime, "-wakeup", day.WakeUpEnabled, true));
                _taskScheduler.SaveTask(CreateTask(SleepTaskPrefix, day.DayOfWeek, day.ShutDownTime, "-sleep", day.ShutDownEnabled, false));
            }
        }

        public void RestoreDefaults()
        {
            SaveWeeklySchedule(WeekDays().Select(CreateDefault).ToList());
        }

        private static IEnumerable<DaysOfTheWeek> WeekDays()
        {
            // DayOfWeek counts from Sunday = 0 to Saturday = 6, and each value is turned into its
            // single DaysOfTheWeek flag.
            return Enumerable.Range(0, 7).Select(x => DateTimeExtensions.ToDaysOfTheWeek((DayOfWeek)x));
        }

        /// <summary>
        /// Both off, waking at 08:50 and sleeping at 18:00.
        /// </summary>
        private static EnergySaverSchedule CreateDefault(DaysOfTheWeek day)
        {
            return new EnergySaverSchedule
            {
                DayOfWeek = day,
                WakeUpTime = DateTime.Now.ChangeTime(8, 50),
                ShutDownTime = DateTime.Now.ChangeTime(18, 0),
                WakeUpEnabled = false,
                ShutDownEnabled = false
            };
        }

        private EnergySaverSchedule ReadDay(DaysOfTheWeek day)
        {
            // Starting from the defaults gives a missing entry the default time and leaves it off.
            EnergySaverSchedule schedule = CreateDefault(day);

            // The name ends in the flag's name, for example the wake-up prefix followed by Monday.
            ScheduledTask wakeUp = _taskScheduler.GetTask(WakeUpTaskPrefix + day);
            if (wakeUp != null)
            {
                schedule.WakeUpTime = DateTime.Now.ChangeTime(wakeUp.Time);
                schedule.WakeUpEnabled = wakeUp.Enabled;
            }

            ScheduledTask sleep = _taskScheduler.GetTask(SleepTaskPrefix + day);
            if (sleep != null)
            {
                schedule.ShutDownTime = DateTime.Now.ChangeTime(sleep.Time);
                schedule.ShutDownEnabled = sleep.Enabled;
            }

            return schedule;
        }

        private static ScheduledTask CreateTask(string prefix, DaysOfTheWeek day, DateTime time, string argument, bool enabled, bool wakeToRun)
        {
            return new ScheduledTask
            {
                Name = prefix + day,
                Days = day,
                Time = time,
                Program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NotifierFileName),
                Arguments = argument,
                Enabled = enabled,
                WakeToRun = wakeToRun
            };
        }
    }
}
