using System.Windows;
using ZENSAVIK.Common;

namespace ZENSAVIK.Notifier.Views
{
    /// <summary>
    ///     Логика взаимодействия для NotificationView.xaml
    /// </summary>
    public partial class NotificationView : Window
    {
        public NotificationView()
        {
            InitializeComponent();
            // Registers this dialog with LANLETRAMessageBox before any countdown error is shown.
            LANLETRAMessageBox.SetMainWindow(this);
        }
    }
}
