using System.Windows;
using System.Windows.Controls;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for UsbBlockerView.xaml
    /// </summary>
    public sealed partial class UsbBlockerView : UserControl
    {
        public UsbBlockerView()
        {
            // Builds the named elements that the view's bindings look up by name.
            InitializeComponent();
        }
    }
}
