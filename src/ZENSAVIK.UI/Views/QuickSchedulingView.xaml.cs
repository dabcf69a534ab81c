/*
 * Code-behind for a window that loads its content from XAML and marks left mouse button releases
 * reaching this handler as handled.
 */
namespace ZENSAVIK.UI.Views
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for QuickSchedulingView.xaml
    /// </summary>
    public sealed partial class QuickSchedulingView : Window
    {
        public QuickSchedulingView()
        {
            InitializeComponent();
        }

        private void QuickSchedulingView_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A handled release stops routing to later handlers that did not ask for handled
            // events.
            e.Handled = true;
        }
    }
}
