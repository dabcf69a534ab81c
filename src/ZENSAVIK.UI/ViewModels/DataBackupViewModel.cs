/*
 * Backs the Data Backup tab. Update reads the next backup time from the backup service and turns
 * it into display text. LaunchNewBackup asks the service for a backup and then refreshes that text
 * at once. The tab's layout flags, texts and image name are fixed values.
 */
using System;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using Caliburn.Micro;
using NLog;

namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// Data Backup screen: when the next backup runs, refreshed every BackupServicePollInterval,
    /// and a backup started on demand.
    /// </summary>
    public sealed class DataBackupViewModel : AutoUpdateScreenViewModelBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBackupRecoverService _backupService;
        private string _nextBackup;

        public DataBackupViewModel(IBackupRecoverService backupService, IWindowManager windowManager)
            : base(windowManager)
        {
            // A missing service fails here, at construction, not at the first Update.
            Validator.NotNull(backupService, "backupService");
            _backupService = backupService;
        }

        public string NextBackup
        {
            get { return _nextBackup; }
            set
            {
                // Equal text raises no PropertyChanged, so repeated polls with the same result
                // don't make the view rebind.
                if (value == _nextBackup) return;
                _nextBackup = value;
                NotifyOfPropertyChange(() => NextBackup);
            }
        }

        public override void Update()
        {
            DateTime? next = _backupService.NextBackup;
            // Null and MinValue both mean no backup. Otherwise "g" gives the current culture's
            // short date followed by its short time.
            NextBackup = next.HasValue && next.Value != DateTime.MinValue
                ? next.Value.ToString("g")
                : Text.BackupNotScheduled;
        }

        public void LaunchNewBackup()
        {
            Logger.Trace("LaunchNewBackup button pressed");
            _backupService.LaunchBackup();
            // Refreshed straight away, so the shown time is whatever the service reports after the
            // launch, without waiting for a poll.
            Update();
        }

        public override bool DisplayTabs
        {
            // The tab strip stays visible on this screen.
            get { return true; }
        }

        public override bool DisplayBottomPanel
        {
            // The bottom panel is hidden on this screen.
            get { return false; }
        }

        public override string Description
        {
            get { return Text.TabDataBackupDescription; }
        }

        public override string DisplayNameText
        {
            get { return Text.TabDataBackupName; }
        }

        protected override string TabImageName
        {
            get { return "tab_Data-Backup.png"; }
        }
    }
}
