/*
 * Runs callbacks on the thread pool and counts how many are unfinished, so WaitForCompletion can
 * block until every queued callback has ended, even one that threw.
 */
using NLog;
using System;
using System.Threading;

namespace ZENSAVIK.Common
{
	public class AsyncWorker
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private int _inProgressCount;

		public virtual void QueueWorkItem(Action callback)
		{
			Validator.NotNull(callback, "callback");

			// The count rises before queuing, so a wait started right after this call cannot see
			// zero before the callback runs.
			Interlocked.Increment(ref _inProgressCount);
			ThreadPool.QueueUserWorkItem(
				_ =>
				{
					try
					{
						callback();
					}
					catch (Exception ex)
					{
						Logger.LogException(LogLevel.Error, "Error during executing background task.", ex);
					}
					finally
					{
						Interlocked.Decrement(ref _inProgressCount);
					}
				});
		}

		public void WaitForCompletion()
		{
			while (_inProgressCount != 0)
			{
				Thread.Sleep(100);
			}
		}
	}
}
