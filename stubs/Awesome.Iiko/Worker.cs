// Stand-in for Awesome.Iiko.Worker (not served by NuGet): a worker that calls Elapsed every interval.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Iiko.Worker
{
    /// <summary>
    /// Calls Elapsed every interval while running, never two at once; an exception from Elapsed is
    /// logged under the worker's name and the next tick still comes. Dispose stops it, waiting for a
    /// running Elapsed to end.
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly string name;
        private readonly TimeSpan interval;
        private readonly ILogger logger;
        private readonly Timer timer;
        private readonly object gate = new object();
        private bool disposed;

        protected BaseWorker(string name, TimeSpan interval, bool isRun, ILogger logger)
        {
            this.name = name;
            this.interval = interval;
            this.logger = logger;
            if (isRun)
                timer = new Timer(_ => Tick(), null, interval, Timeout.InfiniteTimeSpan);
        }

        public abstract void Elapsed();

        private void Tick()
        {
            lock (gate)
            {
                if (disposed)
                    return;

                try
                {
                    Elapsed();
                }
                catch (Exception e)
                {
                    logger?.Error(e, "Worker {WorkerName} failed: {Message}", name, e.Message);
                }

                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                disposed = true;
                timer?.Dispose();
            }
        }
    }
}
