/*
 * Wraps an IEnergySaverService so that saving and restoring go to the shared worker, while a read
 * first waits for the queued writes and then runs on the caller's thread. A GetWeeklySchedule call
 * made right after SaveWeeklySchedule therefore sees the days that were saved.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZENSAVIK.Common.Services.AsyncProxies
{
    public sealed class EnergySaverAsyncProxy : AsyncServiceProxy<IEnergySaverService>, IEnergySaverService
    {
        public EnergySaverAsyncProxy(IEnergySaverService service, AsyncWorker worker) : base(service, worker)
        {
        }

        public bool SleepEnabled
        {
            get { return Read(x => x.SleepEnabled); }
        }

        public IList<EnergySaverSchedule> GetWeeklySchedule()
        {
            return Read(x => x.GetWeeklySchedule());
        }

        /// <summary>
        /// Copies the days first, so later edits on the screen don't change what is written.
        /// </summary>
        public void SaveWeeklySchedule(IEnumerable<EnergySaverSchedule> schedule)
        {
            // Checked on the calling thread, so a null schedule throws here and not later on the
            // worker.
            Validator.NotNull(schedule, "schedule");

            // The copy is independent, because every property of EnergySaverSchedule is a value
            // type.
            var copy = schedule.Select(x => (EnergySaverSchedule)x.Clone()).ToList();
            Write(x => x.SaveWeeklySchedule(copy));
        }

        public void RestoreDefaults()
        {
            Write(x => x.RestoreDefaults());
        }
    }
}
