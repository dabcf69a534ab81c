/*
 * Code-behind for a window that loads its content from XAML and lets the user drag the window by
 * pressing the left mouse button.
 */
namespace ZENSAVIK.UI.Views
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for UsbBlockerInformationView.xaml
    /// </summary>
    public sealed partial class UsbBlockerInformationView : Window
    {
        public UsbBlockerInformationView()
        {
            InitializeComponent();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                // DragMove throws unless the left button is down, hence the ButtonState check.
                this.DragMove();
            }
        }
    }
}
