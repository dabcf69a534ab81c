/*
 * Dialog model that copies one set of wake-up and shutdown settings onto a chosen group of days in
 * an existing energy saver schedule. The constructor builds a template entry with wake-up at 08:50
 * and shutdown at 18:00 on today's date, and the user edits it through Time. Apply writes the
 * template's enabled flags and times to each schedule entry whose day falls in the selected group,
 * then closes the dialog.
 */
using System;
using System.Collections.Generic;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.Services;
using Caliburn.Micro;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class QuickSchedulingViewModel : Screen
    {
        private readonly IEnumerable<EnergySaverScheduleViewModel> _schedule;

        public QuickSchedulingViewModel(IWindowManager windowManager, IEnumerable<EnergySaverScheduleViewModel> schedule)
        {
            Validator.NotNull(schedule, "schedule");
            _schedule = schedule;

            var energySchedule = new EnergySaverSchedule
                                    {
                                        WakeUpTime = DateTime.Now.ChangeTime(8, 50),
                                        ShutDownTime = DateTime.Now.ChangeTime(18, 0)
                                    };
            Time = new EnergySaverScheduleViewModel(energySchedule, windowManager)
                        {
                            ShowDayName = false
                        };
        }

        public EnergySaverScheduleViewModel Time { get; private set; }

        public QuickScheduleDays ScheduleDays { get; set; }

        public void Apply()
        {
            // A ScheduleDays value not listed here changes nothing, but the dialog still closes.
            switch (ScheduleDays)
            {
                case QuickScheduleDays.OnEveryDay:
                    ApplyValuesTo(DaysOfTheWeek.AllDays);
                    break;
                case QuickScheduleDays.OnWeekend:
                    ApplyValuesTo(DaysOfTheWeek.Saturday | DaysOfTheWeek.Sunday);
                    break;
                case QuickScheduleDays.OnWorkdays:
                    ApplyValuesTo(DaysOfTheWeek.Monday | DaysOfTheWeek.Tuesday | DaysOfTheWeek.Wednesday |
                                  DaysOfTheWeek.Thursday | DaysOfTheWeek.Friday);
                    break;
            }

            TryClose();
        }

        private void ApplyValuesTo(DaysOfTheWeek days)
        {
            foreach (EnergySaverScheduleViewModel schedule in _schedule)
            {
                // An entry matches when its day flags share any bit with the selected set; for
                // example, a Saturday entry matches Saturday | Sunday but not the workday mask.
                // Null entries are skipped.
                if (schedule != null && (schedule.Model.DayOfWeek & days) != 0)
                {
                    // Enabled flags are copied along with the times, so a template with wake-up
                    // disabled disables wake-up on every matched day.
                    schedule.WakeUpEnabled = Time.WakeUpEnabled;
                    schedule.ShutDownEnabled = Time.ShutDownEnabled;
                    schedule.WakeUpTime = Time.WakeUpTime;
                    schedule.ShutDownTime = Time.ShutDownTime;
                }
            }
        }
    }
}
