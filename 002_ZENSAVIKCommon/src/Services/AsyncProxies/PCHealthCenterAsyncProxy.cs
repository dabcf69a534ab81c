using System.Collections.Generic;

namespace ZENSAVIK.Common.Services.AsyncProxies
{
    /// <summary>
    /// Puts writes on the shared AsyncWorker, so the screen doesn't wait for them; a read first
    /// waits for the queued writes. The service is used by one thread at a time.
    /// </summary>
    public sealed class PCHealthCenterAsyncProxy : IPCHealthCenterService
    {
        private readonly IPCHealthCenterService _service;
        private readonly AsyncWorker _worker;
        private readonly object _lock = new object();

        public PCHealthCenterAsyncProxy(IPCHealthCenterService service, AsyncWorker worker)
        {
            Validator.NotNull(service, "service");
            Validator.NotNull(worker, "worker");

            _service = service;
            _worker = worker;
        }

        public IList<PcHealthCenterTask> GetTasks()
        {
            _worker.WaitForCompletion();
            lock (_lock)
            {
                return _service.GetTasks();
            }
        }

        /// <summary>
        /// Copies the task first, so later edits on the screen don't change what is written.
        /// </summary>
        public void SaveTask(PcHealthCenterTask task)
        {
            Validator.NotNull(task, "task");

            var copy = (PcHealthCenterTask)task.Clone();
            _worker.QueueWorkItem(() =>
            {
                lock (_lock)
                {
                    _service.SaveTask(copy);
                }
            });
        }

        public void RestoreDefaults()
        {
            _worker.QueueWorkItem(() =>
            {
                lock (_lock)
                {
                    _service.RestoreDefaults();
                }
            });
        }
    }
}
