/*
 * Maps the suite's ScheduledTask onto Windows Task Scheduler through
 * Microsoft.Win32.TaskScheduler. Each call opens its own TaskService and disposes it before
 * returning, so no connection is shared between calls. GetTask reads back only the first trigger
 * and the first program action of a task. SaveTask builds a fresh definition and registers it
 * under the task's name in the root folder. RunTask starts a registered task at once.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.Common.SystemWrapper
{
    /// <summary>
    /// ITaskSchedulerWrapper on Windows Task Scheduler: each task has one weekly trigger and one
    /// program to run.
    /// </summary>
    public sealed class TaskSchedulerWrapper : ITaskSchedulerWrapper
    {
        public ScheduledTask GetTask(string name)
        {
            using (var service = new TaskService())
            {
                Task task = service.GetTask(name);
                if (task == null)
                {
                    return null;
                }

                // Only the first trigger is read. A task with no trigger gives Time MinValue, and
                // a trigger that isn't weekly (a daily one, say) is reported as AllDays with its
                // own start time.
                Trigger trigger = task.Definition.Triggers.FirstOrDefault();
                // Actions other than ExecAction are skipped; with none, Program and Arguments come
                // back null.
                ExecAction action = task.Definition.Actions.OfType<ExecAction>().FirstOrDefault();
                var weekly = trigger as WeeklyTrigger;
                return new ScheduledTask
                {
                    Name = name,
                    Days = weekly != null ? weekly.DaysOfWeek : DaysOfTheWeek.AllDays,
                    Time = trigger != null ? trigger.StartBoundary : DateTime.MinValue,
                    Program = action != null ? action.Path : null,
                    Arguments = action != null ? action.Arguments : null,
                    Enabled = task.Enabled,
                    WakeToRun = task.Definition.Settings.WakeToRun,
                    NextRunTime = task.NextRunTime
                };
            }
        }

        public void SaveTask(ScheduledTask task)
        {
            Validator.NotNull(task, "task");

            using (var service = new TaskService())
            {
                // A new definition every time, so triggers or actions that a task of the same name
                // held before are replaced, not merged.
                TaskDefinition definition = service.NewTask();
                definition.RegistrationInfo.Description = task.Name;
                // Only the time of day of task.Time is kept, put on today's date: a Time of 03:00
                // on any date starts today at 03:00.
                definition.Triggers.Add(new WeeklyTrigger(task.Days)
                {
                    // Unspecified, so the task keeps its wall-clock time in every time zone.
                    StartBoundary = DateTime.SpecifyKind(DateTime.Today.Add(task.Time.TimeOfDay), DateTimeKind.Unspecified)
                });
                // The program's folder becomes the working directory.
                definition.Actions.Add(new ExecAction(task.Program, task.Arguments, Path.GetDirectoryName(task.Program)));
                definition.Settings.Enabled = task.Enabled;
                definition.Settings.WakeToRun = task.WakeToRun;
                // Starts on battery power and keeps running when the computer switches to it.
                definition.Settings.DisallowStartIfOnBatteries = false;
                definition.Settings.StopIfGoingOnBatteries = false;
                // Runs in the logged-on user's session, with the highest rights that account can
                // get.
                definition.Principal.LogonType = TaskLogonType.InteractiveToken;
                definition.Principal.RunLevel = TaskRunLevel.Highest;
                service.RootFolder.RegisterTaskDefinition(task.Name, definition);
            }
        }

        public void RunTask(string name)
        {
            using (var service = new TaskService())
            {
                Task task = service.GetTask(name);
                // A name with no registered task is ignored, not reported.
                if (task != null)
                {
                    task.Run();
                }
            }
        }
    }
}
