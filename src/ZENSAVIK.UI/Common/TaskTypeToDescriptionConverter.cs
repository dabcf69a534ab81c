/*
 * Turns a bound PcHealthSchedulerType into its display text for WPF bindings; converting back is
 * not supported.
 */
namespace ZENSAVIK.UI.Common
{
    using ZENSAVIK.Common.Services.Implementations;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public sealed class TaskTypeToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the bound value is not a PcHealthSchedulerType.
            var taskType = (PcHealthSchedulerType)value;

            return taskType.GetTypeName();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that tries to write back to its source throws here, so bindings using
            // this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
