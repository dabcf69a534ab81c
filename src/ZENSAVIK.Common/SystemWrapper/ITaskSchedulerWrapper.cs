namespace ZENSAVIK.Common.SystemWrapper
{
    /// <summary>
    /// The suite's seam to Windows Task Scheduler, so that nothing above it needs COM.
    /// </summary>
    public interface ITaskSchedulerWrapper
    {
        /// <summary>
        /// The task with this name or path, or null when there is none.
        /// </summary>
        ScheduledTask GetTask(string name);

        /// <summary>
        /// Creates the task, or replaces the one with the same name.
        /// </summary>
        void SaveTask(ScheduledTask task);

        /// <summary>
        /// Runs the task now.
        /// </summary>
        void RunTask(string name);
    }
}
