/*
 * Code-behind for the PC health center task control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for PcHealthCenterTaskView.xaml
    /// </summary>
    public sealed partial class PcHealthCenterTaskView : UserControl
    {
        public PcHealthCenterTaskView()
        {
            InitializeComponent();
        }
    }
}
