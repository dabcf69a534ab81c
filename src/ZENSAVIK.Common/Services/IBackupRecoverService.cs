using System;

namespace ZENSAVIK.Common.Services
{
    public interface IBackupRecoverService
    {
        /// <summary>
        /// Whether Windows Backup has been set up.
        /// </summary>
        bool IsConfigured { get; }

        /// <summary>
        /// When the next backup runs; null when none is scheduled.
        /// </summary>
        DateTime? NextBackup { get; }

        /// <summary>
        /// Starts a backup now.
        /// </summary>
        void LaunchBackup();
    }
}
