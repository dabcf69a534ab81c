/*
 * Presents five maintenance tasks. Four of them are Task Scheduler entries named by a prefix plus
 * the type name, and the Windows Update one is left to IWindowsUpdateService. GetTasks reads the
 * four in ScheduledTypes order, using defaults where no entry exists, and appends the update task
 * last. SaveTask sends the update type to the update service and turns any other type into a
 * complete scheduled entry whose command comes from GetCommand. RestoreDefaults saves the disabled
 * Sunday-noon default for each scheduled type, then a daily 03:00 update schedule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using NLog;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.SystemWrapper;

namespace ZENSAVIK.Common.Services.Implementations
{
    /// <summary>
    /// Keeps the maintenance tasks as scheduled tasks; the Windows Update task is Windows Update's
    /// own schedule.
    /// </summary>
    public sealed class PcHealthCenterService : IPCHealthCenterService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string TaskPrefix = "LANLETRA PC Health Center ";
        private const string CleanupToolFileName = "ZENSAVIK.CleanupSchedulerTool.exe";

        /// <summary>
        /// Only these types become scheduler entries; WindowsUpdate is left out, so ReadTask and
        /// GetCommand never receive it.
        /// </summary>
        private static readonly PcHealthSchedulerType[] ScheduledTypes =
        {
            PcHealthSchedulerType.DeleteBrowserCoockies,
            PcHealthSchedulerType.DeleteTempFilesAndRecycleBin,
            PcHealthSchedulerType.DiskDefragmentation,
            PcHealthSchedulerType.DataBackupRestore
        };

        private readonly ITaskSchedulerWrapper _taskScheduler;
        private readonly IWindowsUpdateService _windowsUpdateService;

        public PcHealthCenterService(ITaskSchedulerWrapper taskScheduler, IWindowsUpdateService windowsUpdateService)
        {
            Validator.NotNull(taskScheduler, "taskScheduler");
            Validator.NotNull(windowsUpdateService, "windowsUpdateService");

            _taskScheduler = taskScheduler;
            _windowsUpdateService = windowsUpdateService;
        }

        /// <summary>
        /// The five tasks; one that doesn't exist yet has its default.
        /// </summary>
        public IList<PcHealthCenterTask> GetTasks()
        {
            // The list always has the four scheduled tasks first, in this array's order, and the
            // update task last.
            var tasks = ScheduledTypes.Select(ReadTask).ToList();
            tasks.Add(_windowsUpdateService.GetUpdateTask());
            return tasks;
        }

        public void SaveTask(PcHealthCenterTask task)
        {
            Validator.NotNull(task, "task");
            Logger.Trace("Saving task {0}.", task.Type);

            // The update task never becomes a scheduler entry; its days, hour and on/off state go
            // to the update service instead.
            if (task.Type == PcHealthSchedulerType.WindowsUpdate)
            {
                _windowsUpdateService.SaveUpdateTask(task);
                return;
            }

            string program;
            string arguments;
            // GetCommand throws ArgumentOutOfRangeException for a type it doesn't map, before
            // anything is written.
            GetCommand(task.Type, out program, out arguments);
            // The name is the prefix plus the enum name, such as the prefix followed by
            // DiskDefragmentation, and it must match the name ReadTask looks up. The entry is
            // rebuilt whole on each save.
            _taskScheduler.SaveTask(new ScheduledTask
            {
                Name = TaskPrefix + task.Type,
                Days = task.DayOfWeek,
                Time = task.TimeOfDay,
                Program = program,
                Arguments = arguments,
                Enabled = task.IsEnabled
            });
        }

        public void RestoreDefaults()
        {
            // Each default goes through SaveTask, so existing entries are overwritten with the
            // default values.
            foreach (PcHealthSchedulerType type in ScheduledTypes)
            {
                SaveTask(CreateDefault(type));
            }

            // Windows' own default: installing updates every day at 03:00.
            SaveTask(new WindowsUpdatePcHealthCenterTask
            {
                Type = PcHealthSchedulerType.WindowsUpdate,
                IsEnabled = true,
                DayOfWeek = DaysOfTheWeek.AllDays,
                TimeOfDay = DateTime.Now.ChangeTime(3, 0)
            });
        }

        /// <summary>
        /// Off, on Sunday at 12:00.
        /// </summary>
        private static PcHealthCenterTask CreateDefault(PcHealthSchedulerType type)
        {
            // Times are built on today's date.
            return new PcHealthCenterTask
            {
                Type = type,
                IsEnabled = false,
                DayOfWeek = DaysOfTheWeek.Sunday,
                TimeOfDay = DateTime.Now.ChangeTime(12, 0)
            };
        }

        private PcHealthCenterTask ReadTask(PcHealthSchedulerType type)
        {
            PcHealthCenterTask task = CreateDefault(type);
            ScheduledTask scheduled = _taskScheduler.GetTask(TaskPrefix + type);
            if (scheduled != null)
            {
                task.IsEnabled = scheduled.Enabled;
                // The day flags are copied as they are, so several days can come back from a
                // single entry.
                task.DayOfWeek = scheduled.Days;
                task.TimeOfDay = DateTime.Now.ChangeTime(scheduled.Time);
            }

            return task;
        }

        /// <summary>
        /// Cookies and temporary files are the cleanup tool's; defragmentation covers every
        /// volume; backup starts the Windows backup job.
        /// </summary>
        private static void GetCommand(PcHealthSchedulerType type, out string program, out string arguments)
        {
            switch (type)
            {
                case PcHealthSchedulerType.DeleteBrowserCoockies:
                    // The cleanup tool is taken from the running program's base directory; the
                    // argument picks what it cleans.
                    program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CleanupToolFileName);
                    arguments = "cookie";
                    break;
                case PcHealthSchedulerType.DeleteTempFilesAndRecycleBin:
                    program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CleanupToolFileName);
                    arguments = "tmp";
                    break;
                case PcHealthSchedulerType.DiskDefragmentation:
                    // Windows' own tools come from Environment.SystemDirectory, not from the
                    // program's folder.
                    program = Path.Combine(Environment.SystemDirectory, "defrag.exe");
                    arguments = "/C";
                    break;
                case PcHealthSchedulerType.DataBackupRestore:
                    program = Path.Combine(Environment.SystemDirectory, "sdclt.exe");
                    arguments = "/KICKOFFJOB";
                    break;
                default:
                    // Reached for WindowsUpdate and for any value outside the enum.
                    throw new ArgumentOutOfRangeException("type", type, "The task is not a scheduled task.");
            }
        }
    }
}
