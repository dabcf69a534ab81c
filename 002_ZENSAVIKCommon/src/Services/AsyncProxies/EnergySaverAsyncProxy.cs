using System.Collections.Generic;
using System.Linq;

namespace ZENSAVIK.Common.Services.AsyncProxies
{
    /// <summary>
    /// Puts writes on the shared AsyncWorker, so the screen doesn't wait for them; a read first
    /// waits for the queued writes. The service is used by one thread at a time.
    /// </summary>
    public sealed class EnergySaverAsyncProxy : IEnergySaverService
    {
        private readonly IEnergySaverService _service;
        private readonly AsyncWorker _worker;
        private readonly object _lock = new object();

        public EnergySaverAsyncProxy(IEnergySaverService service, AsyncWorker worker)
        {
            Validator.NotNull(service, "service");
            Validator.NotNull(worker, "worker");

            _service = service;
            _worker = worker;
        }

        public bool SleepEnabled
        {
            get
            {
                _worker.WaitForCompletion();
                lock (_lock)
                {
                    return _service.SleepEnabled;
                }
            }
        }

        public IList<EnergySaverSchedule> GetWeeklySchedule()
        {
            _worker.WaitForCompletion();
            lock (_lock)
            {
                return _service.GetWeeklySchedule();
            }
        }

        /// <summary>
        /// Copies the days first, so later edits on the screen don't change what is written.
        /// </summary>
        public void SaveWeeklySchedule(IEnumerable<EnergySaverSchedule> schedule)
        {
            Validator.NotNull(schedule, "schedule");

            var copy = schedule.Select(x => (EnergySaverSchedule)x.Clone()).ToList();
            _worker.QueueWorkItem(() =>
            {
                lock (_lock)
                {
                    _service.SaveWeeklySchedule(copy);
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
