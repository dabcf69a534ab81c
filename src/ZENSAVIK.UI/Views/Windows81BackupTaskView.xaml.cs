/*
 * Code-behind for a user control whose content is defined only in XAML and built by
 * InitializeComponent.
 */
namespace ZENSAVIK.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Windows81BackupTaskView.xaml
    /// </summary>
    public sealed partial class Windows81BackupTaskView : UserControl
    {
        public Windows81BackupTaskView()
        {
            InitializeComponent();
        }
    }
}
