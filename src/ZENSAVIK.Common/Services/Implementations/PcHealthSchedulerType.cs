namespace ZENSAVIK.Common.Services.Implementations
{
    /// <summary>
    /// The maintenance tasks of PC Health Center.
    /// </summary>
    public enum PcHealthSchedulerType
    {
        DeleteBrowserCoockies,
        DeleteTempFilesAndRecycleBin,
        DiskDefragmentation,
        DataBackupRestore,
        WindowsUpdate
    }
}
