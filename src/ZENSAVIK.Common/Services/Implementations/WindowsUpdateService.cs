/*
 * Maps the Automatic Updates values in HKLM to the update task and back. Reading takes AUOptions,
 * ScheduledInstallDay and ScheduledInstallTime, each falling back to a default when the key or
 * value is missing or isn't an int. The task is marked not allowed when the policy key exists.
 * Saving writes all three values and leaves the policy key alone.
 */
using System;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using ZENSAVIK.Common.Extensions;

namespace ZENSAVIK.Common.Services.Implementations
{
    /// <summary>
    /// Automatic Updates' install schedule in the registry, as the update task: on when updates
    /// are installed on schedule, every day or on one weekday, at an hour.
    /// </summary>
    public sealed class WindowsUpdateService : IWindowsUpdateService
    {
        private const string AutoUpdateKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update";
        private const string PolicyKey = @"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate\AU";

        /// <summary>
        /// An AUOptions of 4 means installing on schedule; any other value reads as off, and off is
        /// written as 1.
        /// </summary>
        private const int NeverCheck = 1;
        private const int InstallOnSchedule = 4;
        /// <summary>
        /// ScheduledInstallDay 0 means every day, and 1 to 7 mean Sunday to Saturday.
        /// </summary>
        private const int EveryDay = 0;
        private const int DefaultInstallHour = 3;

        /// <summary>
        /// Not allowed where a policy manages Windows Update.
        /// </summary>
        public WindowsUpdatePcHealthCenterTask GetUpdateTask()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(AutoUpdateKey))
            using (RegistryKey policy = Registry.LocalMachine.OpenSubKey(PolicyKey))
            {
                int options = ReadInt(key, "AUOptions", NeverCheck);
                int day = ReadInt(key, "ScheduledInstallDay", EveryDay);
                int hour = ReadInt(key, "ScheduledInstallTime", DefaultInstallHour);

                return new WindowsUpdatePcHealthCenterTask
                {
                    Type = PcHealthSchedulerType.WindowsUpdate,
                    IsEnabled = options == InstallOnSchedule,
                    DayOfWeek = day == EveryDay ? DaysOfTheWeek.AllDays : DateTimeExtensions.ToDaysOfTheWeek((DayOfWeek)(day - 1)),
                    TimeOfDay = DateTime.Now.ChangeTime(hour, 0),
                    Allowed = policy == null
                };
            }
        }

        /// <summary>
        /// Windows installs on one weekday or every day: of several days the first is kept.
        /// </summary>
        public void SaveUpdateTask(PcHealthCenterTask task)
        {
            Validator.NotNull(task, "task");

            int day = EveryDay;
            if (task.DayOfWeek != DaysOfTheWeek.AllDays)
            {
                // Scans the flags from Sunday upward and stops at the first one set: Monday plus
                // Friday finds bit 1 and stores day 2. With no flag set, day stays 0 and means
                // every day.
                for (int i = 0; i < 7 && day == EveryDay; i++)
                {
                    if (((int)task.DayOfWeek & (1 << i)) != 0)
                    {
                        day = i + 1;
                    }
                }
            }

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AutoUpdateKey))
            {
                key.SetValue("AUOptions", task.IsEnabled ? InstallOnSchedule : NeverCheck, RegistryValueKind.DWord);
                key.SetValue("ScheduledInstallDay", day, RegistryValueKind.DWord);
                // Only the hour is stored, so a time of 03:45 is saved as 3 and reads back as
                // 03:00.
                key.SetValue("ScheduledInstallTime", task.TimeOfDay.Hour, RegistryValueKind.DWord);
            }
        }

        private static int ReadInt(RegistryKey key, string name, int defaultValue)
        {
            object value = key == null ? null : key.GetValue(name);
            // A missing value, or one of another type such as a string, gives the default.
            return value is int ? (int)value : defaultValue;
        }
    }
}
