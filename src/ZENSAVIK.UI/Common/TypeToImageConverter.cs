/*
 * Turns a bound value into a WPF bitmap. A subclass maps the value and the binding parameter to an
 * image file name, and the base class joins that name to the Resources\Images folder and loads the
 * bitmap. TaskTypeToImageConverter does this for PcHealthSchedulerType and picks an "_off" variant
 * of the image when the parameter reads false.
 */
namespace ZENSAVIK.UI.Common
{
    using ZENSAVIK.Common;
    using ZENSAVIK.Common.Services.Implementations;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Windows.Data;

    public abstract class TypeToImageConverter<T> : IValueConverter
    {
        /// <summary>
        /// Relative folder, so the combined path stays relative, for example
        /// Resources\Images\backup_off.png.
        /// </summary>
        private const string ImagesFolder = @"Resources\Images";

        protected abstract string GetFileName(T value, object parameter);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Validator.NotNull(value, "value");

            // A value of another type, or an empty file name, yields null, and the target shows no
            // image.
            if (value is T)
            {
                /* Get image file name for value type */
                var fileName = GetFileName((T)value, parameter);

                /* Validate file name retrieved */
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }

                /* Get image absolute path */
                var filePath = Path.Combine(ImagesFolder, fileName);

                /* Load image */
                return ZENSAVIK.Common.WPF.Utils.CreateBitmap(filePath);
            }

            return null;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts enabled/disabled task type to filename portion
    /// </summary>
    public class TaskTypeToImageConverter : TypeToImageConverter<PcHealthSchedulerType>
    {
        protected override string GetFileName(PcHealthSchedulerType value, object parameter)
        {
            // Stays null for any enum value not listed below, so Convert returns null for it.
            string fileNamePortion = null;
            bool isEnabled;

            switch (value)
            {
                case PcHealthSchedulerType.DeleteBrowserCoockies:
                    fileNamePortion = "cookies";
                    break;

                case PcHealthSchedulerType.DeleteTempFilesAndRecycleBin:
                    fileNamePortion = "temps";
                    break;

                case PcHealthSchedulerType.DiskDefragmentation:
                    fileNamePortion = "defragmentation";
                    break;

                case PcHealthSchedulerType.DataBackupRestore:
                    fileNamePortion = "backup";
                    break;

                case PcHealthSchedulerType.WindowsUpdate:
                    fileNamePortion = "update";
                    break;
            }

            if (!string.IsNullOrEmpty(fileNamePortion))
            {
                // Only a parameter whose text parses as false adds "_off". A null parameter,
                // "True" or unparsable text keeps the enabled image. For example, WindowsUpdate
                // with "False" gives update_off.png.
                if (parameter != null && bool.TryParse(parameter.ToString(), out isEnabled) && !isEnabled)
                    fileNamePortion += "_off";

                fileNamePortion += ".png";
            }

            return fileNamePortion;
        }

    }
}
