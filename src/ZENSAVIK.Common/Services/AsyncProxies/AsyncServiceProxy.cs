using System;

namespace ZENSAVIK.Common.Services.AsyncProxies
{
    /// <summary>
    /// Puts writes on the shared AsyncWorker, so the screen doesn't wait for them; a read first
    /// waits for the queued writes. The service is used by one thread at a time.
    /// </summary>
    public abstract class AsyncServiceProxy<TService>
    {
        private readonly TService _service;
        private readonly AsyncWorker _worker;
        private readonly object _lock = new object();

        protected AsyncServiceProxy(TService service, AsyncWorker worker)
        {
            Validator.NotNull(service, "service");
            Validator.NotNull(worker, "worker");

            _service = service;
            _worker = worker;
        }

        protected T Read<T>(Func<TService, T> read)
        {
            _worker.WaitForCompletion();
            lock (_lock)
            {
                return read(_service);
            }
        }

        protected void Write(Action<TService> write)
        {
            _worker.QueueWorkItem(() =>
            {
                lock (_lock)
                {
                    write(_service);
                }
            });
        }
    }
}
