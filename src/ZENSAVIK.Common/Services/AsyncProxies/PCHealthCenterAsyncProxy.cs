using System.Collections.Generic;

namespace ZENSAVIK.Common.Services.AsyncProxies
{
    public sealed class PCHealthCenterAsyncProxy : AsyncServiceProxy<IPCHealthCenterService>, IPCHealthCenterService
    {
        public PCHealthCenterAsyncProxy(IPCHealthCenterService service, AsyncWorker worker) : base(service, worker)
        {
        }

        public IList<PcHealthCenterTask> GetTasks()
        {
            return Read(x => x.GetTasks());
        }

        /// <summary>
        /// Copies the task first, so later edits on the screen don't change what is written.
        /// </summary>
        public void SaveTask(PcHealthCenterTask task)
        {
            Validator.NotNull(task, "task");

            var copy = (PcHealthCenterTask)task.Clone();
            Write(x => x.SaveTask(copy));
        }

        public void RestoreDefaults()
        {
            Write(x => x.RestoreDefaults());
        }
    }
}
