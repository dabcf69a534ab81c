/*
 * Shows a tray icon with a balloon after a wake-up. Its window closes once the user dismisses the
 * balloon, clicks it, or picks Exit from the icon's menu. Clicking the balloon also starts the
 * settings application with the "energySaver" argument.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using Strings = ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.UI;
using NLog;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;

namespace ZENSAVIK.Notifier.Views
{
    /// <summary>
    ///     Логика взаимодействия для WakeUpNotificationView.xaml
    /// </summary>
    public partial class WakeUpNotificationView : Window
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly NotifyIcon _notifyIcon = new NotifyIcon();

        public WakeUpNotificationView()
        {
            InitializeComponent();
            // When the resource stream comes back null, the tray entry shows without an icon and
            // the error is logged.
            var iconResource = System.Windows.Application.GetResourceStream(new Uri(@"pack://application:,,,/ZENSAVIK.UI;component/LANLETRA Control Center Pro.ico"));
            if (iconResource != null)
            {
                _notifyIcon.Icon = new System.Drawing.Icon(iconResource.Stream);
            }
            else
            {
                Logger.Error("Application icon file is not found. Cannot put it into tray.");
            }

            Logger.Trace("Opening wake up balloon");

            _notifyIcon.DoubleClick += NotifyIconOnDoubleClick;
            _notifyIcon.ContextMenuStrip = CreateNotifyIconContextMenu();
            _notifyIcon.BalloonTipClicked += OnBalloonTipClicked;
            _notifyIcon.BalloonTipClosed += OnBalloonTipClosed;
            // Each way out closes the window, which takes the icon out of the tray.
            Closed += (sender, args) => _notifyIcon.Dispose();
            _notifyIcon.Visible = true;
            _notifyIcon.ShowBalloonTip(500, ProductInfo.ProductName, Strings.Text.WakeUpBalloonTooltipText,
                ToolTipIcon.Info);
        }

        /// <summary>
        /// Closing here also ends the application, through the Closed handler that ShowNotification
        /// attaches.
        /// </summary>
        private void OnBalloonTipClosed(object sender, EventArgs eventArgs)
        {
            Close();
        }

        private void OnBalloonTipClicked(object sender, EventArgs eventArgs)
        {
            Logger.Trace("Opening application");
            var startInfo = new ProcessStartInfo("ZENSAVIK.UI.exe")
            {
                Arguments = "energySaver"
            };
            Process.Start(startInfo);
            Close();
        }

        /// <summary>
        /// A single Exit item, wired through index 0 right after it is added.
        /// </summary>
        private ContextMenuStrip CreateNotifyIconContextMenu()
        {
            var cms = new ContextMenuStrip();
            cms.Items.Add(Strings.Text.NotifyMenuStripExit);
            cms.Items[0].Click += ExitAppOnClick;

            return cms;
        }

        private void ExitAppOnClick(object sender, EventArgs e)
        {
            Close();
        }

        private void NotifyIconOnDoubleClick(object sender, EventArgs eventArgs)
        {
            // Double-clicking only keeps the icon shown; it doesn't close the window.
            _notifyIcon.Visible = true;
        }
    }
}
