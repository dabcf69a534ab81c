using ZENSAVIK.Common.Services.Implementations;

namespace ZENSAVIK.Common.Services
{
    /// <summary>
    /// Windows Update's install schedule, as PC Health Center's update task.
    /// </summary>
    public interface IWindowsUpdateService
    {
        WindowsUpdatePcHealthCenterTask GetUpdateTask();

        void SaveUpdateTask(PcHealthCenterTask task);
    }
}
