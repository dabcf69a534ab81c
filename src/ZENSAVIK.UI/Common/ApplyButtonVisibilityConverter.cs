/*
 * Maps the current page's view model to the Apply button's visibility in a WPF binding:
 * HomeViewModel and DataBackupViewModel hide the button, and any other value, null included, shows
 * it.
 */
namespace ZENSAVIK.UI.Common
{
    using ZENSAVIK.UI.ViewModels;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public sealed class ApplyButtonVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // View/Url does not have Apply button
            if (value is HomeViewModel
             || value is DataBackupViewModel)
            {
                // Hidden rather than Collapsed, so the button keeps its layout space.
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
