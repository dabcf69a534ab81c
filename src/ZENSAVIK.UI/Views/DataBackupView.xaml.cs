/*
 * Code-behind for the data backup control; it only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using ZENSAVIK.Common.Extensions;

namespace ZENSAVIK.UI.Views
{
    /// <summary>
    /// Interaction logic for DataBackupView.xaml
    /// </summary>
    public sealed partial class DataBackupView : UserControl
    {
        public DataBackupView()
        {
            InitializeComponent();
        }
    }
}
