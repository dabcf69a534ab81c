/*
 * Reads PC Health Center's maintenance tasks, saves them one at a time, and resets them.
 */
using System.Collections.Generic;

namespace ZENSAVIK.Common.Services
{
    public interface IPCHealthCenterService
    {
        IList<PcHealthCenterTask> GetTasks();

        void SaveTask(PcHealthCenterTask task);

        void RestoreDefaults();
    }
}
