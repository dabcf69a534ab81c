/*
 * Turns each PC Health task type into its localized display name from the Text resources.
 */
namespace ZENSAVIK.UI.Common
{
    using ZENSAVIK.Common.Services.Implementations;
    using Text = ZENSAVIK.Common.Resources.Strings.Text;

    /// <summary>
    /// The task type's name, apart from the converter, so that view models call it where WPF
    /// doesn't load.
    /// </summary>
    public static class TaskTypeExtensions
    {
        /// <summary>
        /// Five types have names, and any other value gives null, so callers must allow for a
        /// missing name. The name is read when called, so it follows the resource culture in force
        /// at that moment.
        /// </summary>
        public static string GetTypeName(this PcHealthSchedulerType taskType)
        {
            string name = null;

            switch (taskType)
            {
                case PcHealthSchedulerType.DeleteBrowserCoockies:
                    name = Text.TaskDeleteCoockies;
                    break;

                case PcHealthSchedulerType.DeleteTempFilesAndRecycleBin:
                    name = Text.TaskDeleteTemporaryFiles;
                    break;

                case PcHealthSchedulerType.DiskDefragmentation:
                    name = Text.TaskDefragmentation;
                    break;

                case PcHealthSchedulerType.DataBackupRestore:
                    name = Text.TaskBackup;
                    break;

                case PcHealthSchedulerType.WindowsUpdate:
                    name = Text.TaskUpdate;
                    break;

            }

            return name;
        }
    }
}
