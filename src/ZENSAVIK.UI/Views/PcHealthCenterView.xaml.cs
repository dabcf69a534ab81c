/*
 * Code-behind for the PC health center control, adding one click handler to its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for PcHealthCenterView.xaml
    /// </summary>
    public sealed partial class PcHealthCenterView : UserControl
    {
        public PcHealthCenterView()
        {
            InitializeComponent();
        }

        private void RestoreDefaults_OnClick(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus onto the view itself, taking it away from whichever child
            // element held it.
            Keyboard.Focus(this);
        }
    }
}
