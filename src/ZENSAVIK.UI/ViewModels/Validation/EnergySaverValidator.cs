/*
 * Answers questions about a weekly power schedule for a given time and set of days. It reports
 * whether the machine is awake then and whether a task fits before the next shutdown.
 * BuildTimeline must be called first: it flattens the schedule into a sorted list of wake-up and
 * shutdown events, counted in minutes from the start of the week, which the query methods then
 * read. Multi-day queries are split into single days by ProcessDays and succeed only if every day
 * passes. The temporary append in CheckEnoughTimeForTaskInDay means concurrent calls on one
 * instance would interfere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Services;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.UI.ViewModels.Validation
{
    public sealed class EnergySaverValidator
    {
        /// <summary>
        /// One day in minutes; a week spans 7 * 1440 = 10080.
        /// </summary>
        private const int MinutesInDay = 1440;
        /// <summary>
        /// Sorted by Time; it is empty before BuildTimeline runs and when no entry has shutdown
        /// enabled.
        /// </summary>
        private readonly List<TimeFrame> _timeLine = new List<TimeFrame>();

        public void BuildTimeline(IList<EnergySaverSchedule> orderedSchedule)
        {
            Validator.NotNull(orderedSchedule, "orderedSchedule");

            _timeLine.Clear();
            // With no shutdown anywhere, the timeline stays empty, so every time counts as awake
            // and any task has enough time. This also guarantees that the First lookup for a
            // shutdown in CheckEnoughTimeForTaskInDay finds one.
            if (orderedSchedule.Any(x => x.ShutDownEnabled))
            {
                foreach (EnergySaverSchedule energySaver in orderedSchedule)
                {
                    if (energySaver.WakeUpEnabled)
                    {
                        _timeLine.Add(new TimeFrame
                                      {
                                          Time = ToMinutes(energySaver.WakeUpTime, energySaver.DayOfWeek),
                                          IsWakeup = true
                                      });
                    }
                    if (energySaver.ShutDownEnabled)
                    {
                        _timeLine.Add(new TimeFrame
                                      {
                                          Time = ToMinutes(energySaver.ShutDownTime, energySaver.DayOfWeek),
                                          IsWakeup = false
                                      });
                    }
                }
                // Sort orders by minute only, and List.Sort is not stable, so a wake-up and a
                // shutdown at the same minute may end up in either order.
                _timeLine.Sort();
            }
        }

        public bool HasEnoughTime(DateTime time, DaysOfTheWeek day, byte minutesRequired)
        {
            // For example, Monday | Tuesday is checked one day at a time and returns false as soon
            // as one day fails.
            return ProcessDays(day, weekDay => CheckEnoughTimeForTaskInDay(time, weekDay, minutesRequired));
        }

        private bool CheckEnoughTimeForTaskInDay(DateTime time, DaysOfTheWeek day, byte minutesRequired)
        {
            if (_timeLine.Count == 0)
            {
                return true;
            }

            // TimeFrame is a struct, so tail is a copy; shifting it by one week (10080 minutes)
            // leaves the first shutdown untouched. It lets a task late in the week see the first
            // shutdown of the next week, even when a wake-up comes first.
            TimeFrame tail = _timeLine.First(x => !x.IsWakeup);
            tail.Time += MinutesInDay * 7;
            _timeLine.Add(tail);

            bool result = true;
            // The task's position in the week; for example, 23:50 on the day whose flag is 4 gives
            // 2 * 1440 + 1430 = 4310.
            int taskTime = ToMinutes(time, day);
            foreach (TimeFrame timeFrame in _timeLine)
            {
                if (!timeFrame.IsWakeup)
                {
                    // A shutdown at or after the task start and at most minutesRequired later
                    // fails the check. For example, a task at 600 needing 30 minutes fails against
                    // a shutdown at 620 (20 ≤ 30) but passes against one at 640. Shutdowns before
                    // the task are ignored.
                    if (taskTime <= timeFrame.Time && timeFrame.Time - taskTime <= minutesRequired)
                    {
                        result = false;
                        break;
                    }
                }
            }

            // Removes the temporary copy, leaving the timeline as BuildTimeline made it.
            _timeLine.RemoveAt(_timeLine.Count - 1);
            return result;
        }

        public bool IsSleepTime(DateTime time, DaysOfTheWeek day)
        {
            // NotSleepTime is true only when every given day is awake, so with several days this
            // is true when any one of them is asleep.
            return !(NotSleepTime(time, day));
        }

        public bool NotSleepTime(DateTime time, DaysOfTheWeek day)
        {
            return ProcessDays(day, weekDay => CheckDay(time, weekDay));
        }

        private bool ProcessDays(DaysOfTheWeek day, Func<DaysOfTheWeek, bool> callback)
        {
            // An empty day mask tests nothing and returns true.
            bool result = true;
            for (int i = 0; i < 7; i++)
            {
                // Only bits 0 to 6 are examined, one per day; other bits in the mask are ignored.
                var singleDay = (DaysOfTheWeek)(1 << i);
                if ((day & singleDay) == singleDay)
                {
                    if (!callback(singleDay))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the latest event at or before minute t: a wake-up means awake (true) and a
        /// shutdown means asleep. If t precedes every event, the week wraps and the last event
        /// decides. With events [wake 480, shut 1080], t = 1200 ends the loop on the shutdown and
        /// returns false, and t = 100 wraps to 1080, which is also false.
        /// </summary>
        private bool CheckDay(DateTime time, DaysOfTheWeek day)
        {
            bool result = true;

            if (_timeLine.Count > 0)
            {
                int t = ToMinutes(time, day);
                for (int i = 0; i < _timeLine.Count; ++i)
                {
                    if (_timeLine[i].Time > t)
                    {
                        int index = i - 1;
                        if (index < 0)
                        {
                            index = _timeLine.Count - 1;
                        }
                        result = _timeLine[index].IsWakeup;
                        break;
                    }
                    // An event at exactly t decides by itself, so a shutdown at t counts as
                    // asleep.
                    if (_timeLine[i].Time == t)
                    {
                        result = _timeLine[i].IsWakeup;
                        break;
                    }
                    // Keeps the latest passed event, so if no later event is found, the last event
                    // in the list decides.
                    result = _timeLine[i].IsWakeup;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a time on one day to minutes since the start of the week: the bit position of
        /// the day flag times 1440, plus the minutes into the day. For example, flag 4 (index 2) at
        /// 07:30 gives 2 * 1440 + 450 = 3330. AllDays maps to 0, and a mask of several days uses
        /// the floor of its log, which is its highest set bit.
        /// </summary>
        private static int ToMinutes(DateTime time, DaysOfTheWeek day)
        {
            int result = 0;
            if (day != DaysOfTheWeek.AllDays)
            {
                int minutes = (time.Hour * 60) + time.Minute;
                int daysIndex = (int)(Math.Log((int)day, 2));
                result = (daysIndex * MinutesInDay) + minutes;
            }
            return result;
        }

        /// <summary>
        /// Ordered only by Time, which Sort relies on; IsWakeup plays no part in ordering.
        /// </summary>
        private struct TimeFrame : IComparable<TimeFrame>
        {
            public int Time { get; set; }

            public bool IsWakeup { get; set; }

            #region IComparable<TimeFrame> Members

            public int CompareTo(TimeFrame other)
            {
                return Time.CompareTo(other.Time);
            }

            #endregion

            public override string ToString()
            {
                // Time is shown as a TimeSpan, so 3330 appears as 2.07:30:00 (day index, then
                // hours and minutes).
                return string.Format("Time: {0}, IsWakeup: {1}", TimeSpan.FromMinutes(Time), IsWakeup);
            }
        }
    }
}
