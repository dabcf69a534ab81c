/*
 * Code-behind for the energy saver schedule control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for EnergySaverScheduleView.xaml
    /// </summary>
    public sealed partial class EnergySaverScheduleView : UserControl
    {
        public EnergySaverScheduleView()
        {
            InitializeComponent();
        }
    }
}
