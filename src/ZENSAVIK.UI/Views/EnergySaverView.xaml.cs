/*
 * Code-behind for the energy saver control; it does nothing beyond loading its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using ZENSAVIK.Common.Controls;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for EnergySaverView.xaml
    /// </summary>
    public sealed partial class EnergySaverView : UserControl
    {
        public EnergySaverView()
        {
            InitializeComponent();
        }
    }
}
