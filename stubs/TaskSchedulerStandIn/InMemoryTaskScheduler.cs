// Stand-in for Windows Task Scheduler, which doesn't exist off Windows: an ITaskSchedulerWrapper
// that keeps the tasks saved to it in memory and works out a task's next run from its days and
// time. The tests put it where the suite's SystemWrapperModule puts the real one.
using System;
using System.Collections.Generic;
using Microsoft.Win32.TaskScheduler;
using ZENSAVIK.Common.SystemWrapper;

namespace TaskSchedulerStandIn
{
    public sealed class InMemoryTaskScheduler : ITaskSchedulerWrapper
    {
        private readonly Dictionary<string, ScheduledTask> _tasks = new Dictionary<string, ScheduledTask>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _runs = new List<string>();

        /// <summary>
        /// The clock that next runs are counted from.
        /// </summary>
        public Func<DateTime> Now = () => DateTime.Now;

        /// <summary>
        /// The names of the tasks run, in order.
        /// </summary>
        public IList<string> Runs
        {
            get { return _runs; }
        }

        public ScheduledTask GetTask(string name)
        {
            ScheduledTask task;
            if (!_tasks.TryGetValue(name, out task))
            {
                return null;
            }

            return new ScheduledTask
            {
                Name = task.Name,
                Days = task.Days,
                Time = task.Time,
                Program = task.Program,
                Arguments = task.Arguments,
                Enabled = task.Enabled,
                WakeToRun = task.WakeToRun,
                NextRunTime = NextRun(task)
            };
        }

        public void SaveTask(ScheduledTask task)
        {
            _tasks[task.Name] = task;
        }

        public void RunTask(string name)
        {
            if (_tasks.ContainsKey(name))
            {
                _runs.Add(name);
            }
        }

        /// <summary>
        /// The first of its days, from now on, at its time; MinValue when disabled.
        /// </summary>
        private DateTime NextRun(ScheduledTask task)
        {
            if (!task.Enabled)
            {
                return DateTime.MinValue;
            }

            DateTime now = Now();
            for (int i = 0; i <= 7; i++)
            {
                DateTime run = now.Date.AddDays(i).Add(task.Time.TimeOfDay);
                var day = (DaysOfTheWeek)(1 << (int)run.DayOfWeek);
                if (run > now && (task.Days & day) != 0)
                {
                    return run;
                }
            }

            return DateTime.MinValue;
        }
    }
}
