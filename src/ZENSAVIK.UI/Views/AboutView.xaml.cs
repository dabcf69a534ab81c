/*
 * Code-behind for a user control that shows and hides itself by switching Visibility. Its button
 * handler closes it.
 */
using System.Windows;
using System.Windows.Controls;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Extensions;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public sealed partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Close()
        {
            // Collapsed rather than Hidden, so the control gives up its layout space while closed.
            Visibility = Visibility.Collapsed;
        }
    }
}
