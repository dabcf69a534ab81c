/*
 * A small always-on-top WinForms window that implements the Windows Update and backup services
 * with canned behaviour driven by its check boxes. The screens can then be shown in each state
 * without the real services. Backup calls read the "Backup configured" box and write to a label.
 * The update task is kept as a clone that is saved and read back.
 */
using System;
using System.Windows.Forms;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;

namespace ZENSAVIK.UI.Controls
{
    /// <summary>
    /// The localization test form (localization_test): it stands in for the Windows Update and
    /// backup services, so that a tester can bring up every variant of the screens by ticking what
    /// those services report.
    /// </summary>
    public sealed class LocalizationTestForm : Form, IWindowsUpdateService, IBackupRecoverService
    {
        /// <summary>
        /// Both boxes start ticked, so the screens open in the configured and allowed state.
        /// </summary>
        private readonly CheckBox _backupConfigured = new CheckBox { Text = "Backup configured", AutoSize = true, Checked = true };
        private readonly CheckBox _updateAllowed = new CheckBox { Text = "Windows Update allowed", AutoSize = true, Checked = true };
        private readonly Label _backupLaunched = new Label { Text = "No backup launched", AutoSize = true };
        /// <summary>
        /// A daily task at 03:00 today that starts disabled, since IsEnabled is left false.
        /// </summary>
        private PcHealthCenterTask _updateTask = new PcHealthCenterTask
        {
            Type = PcHealthSchedulerType.WindowsUpdate,
            DayOfWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.AllDays,
            TimeOfDay = DateTime.Today.AddHours(3)
        };

        public LocalizationTestForm()
        {
            Text = "Localization test";
            TopMost = true;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.Add(_backupConfigured);
            panel.Controls.Add(_updateAllowed);
            panel.Controls.Add(_backupLaunched);
            Controls.Add(panel);
            // The form shows itself as soon as it is built, so creating it puts it on screen.
            Show();
        }

        public bool IsConfigured
        {
            get { return _backupConfigured.Checked; }
        }

        public DateTime? NextBackup
        {
            // Tomorrow at 19:00 while the box is ticked, else null, which DataBackupViewModel
            // shows as not scheduled.
            get { return IsConfigured ? DateTime.Today.AddDays(1).AddHours(19) : (DateTime?)null; }
        }

        public void LaunchBackup()
        {
            // Only records the time of the request in the label; nothing is backed up.
            _backupLaunched.Text = "Backup launched at " + DateTime.Now.ToLongTimeString();
        }

        public WindowsUpdatePcHealthCenterTask GetUpdateTask()
        {
            // A new object on each call: Allowed comes from the check box, the rest from the last
            // saved task.
            return new WindowsUpdatePcHealthCenterTask
            {
                Type = PcHealthSchedulerType.WindowsUpdate,
                IsEnabled = _updateTask.IsEnabled,
                DayOfWeek = _updateTask.DayOfWeek,
                TimeOfDay = _updateTask.TimeOfDay,
                Allowed = _updateAllowed.Checked
            };
        }

        public void SaveUpdateTask(PcHealthCenterTask task)
        {
            // A clone is stored, so the caller's later edits don't reach it. A null task throws
            // NullReferenceException.
            _updateTask = (PcHealthCenterTask)task.Clone();
        }
    }
}
