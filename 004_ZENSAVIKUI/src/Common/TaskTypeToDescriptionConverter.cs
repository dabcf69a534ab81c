namespace ZENSAVIK.UI.Common
{
    using ZENSAVIK.Common.Services.Implementations;
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Text = ZENSAVIK.Common.Resources.Strings.Text;

    public sealed class TaskTypeToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the bound value is not a PcHealthSchedulerType.
            var taskType = (PcHealthSchedulerType)value;

            return TaskTypeToDescriptionConverter.GetTypeName(taskType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps a task type to its localized display name from the resource strings.
        /// </summary>
        public static string GetTypeName(PcHealthSchedulerType taskType)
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

            // Null for any task type without a case, so callers must handle a missing name.
            return name;
        }

    }
}
