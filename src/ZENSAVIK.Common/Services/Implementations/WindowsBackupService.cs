/*
 * Answers questions about Windows Backup by looking up, at its fixed path, the scheduled task that
 * Windows creates when backup is set up. The task's existence counts as configured, its next run
 * time is the next backup, and running it starts a backup. Each property looks the task up again.
 */
using System;
using ZENSAVIK.Common.SystemWrapper;

namespace ZENSAVIK.Common.Services.Implementations
{
    /// <summary>
    /// Windows Backup, through the scheduled task that Windows creates when backup is set up.
    /// </summary>
    public sealed class WindowsBackupService : IBackupRecoverService
    {
        private const string BackupTaskPath = @"\Microsoft\Windows\WindowsBackup\AutomaticBackup";

        private readonly ITaskSchedulerWrapper _taskScheduler;

        public WindowsBackupService(ITaskSchedulerWrapper taskScheduler)
        {
            Validator.NotNull(taskScheduler, "taskScheduler");
            _taskScheduler = taskScheduler;
        }

        public bool IsConfigured
        {
            get { return _taskScheduler.GetTask(BackupTaskPath) != null; }
        }

        public DateTime? NextBackup
        {
            get
            {
                ScheduledTask task = _taskScheduler.GetTask(BackupTaskPath);
                // Null when the task is missing, as it is when backup has not been set up.
                return task != null ? task.NextRunTime : (DateTime?)null;
            }
        }

        public void LaunchBackup()
        {
            // What happens when the task is missing depends on the wrapper's RunTask.
            _taskScheduler.RunTask(BackupTaskPath);
        }
    }
}
