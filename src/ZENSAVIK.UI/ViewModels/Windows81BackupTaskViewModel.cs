/*
 * Backup task view model whose LaunchBackup resolves the backup service from the IoC container on
 * each call and starts a backup.
 */
using ZENSAVIK.Common.Services;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class Windows81BackupTaskViewModel : PcHealthCenterTaskViewModel
    {
        public Windows81BackupTaskViewModel(PcHealthCenterTask model) : base(model)
        {
        }

        public void LaunchBackup()
        {
            var backupLogic = IoC.Get<IBackupRecoverService>();
            backupLogic.LaunchBackup();
        }
    }
}
