// Stand-in for the worker base class (Awesome.Worker.Base): a timer that calls Elapsed one interval
// after Start and every interval after that, logging what Elapsed throws.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly TimeSpan _interval;
        private Timer _timer;

        protected BaseWorker(string name, TimeSpan interval, ILogger logger)
        {
            _name = name;
            _interval = interval;
            Logger = logger;
        }

        protected ILogger Logger { get; }

        public void Start() => _timer = new Timer(_ => Tick(), null, _interval, _interval);

        public abstract void Elapsed();

        private void Tick()
        {
            try
            {
                Elapsed();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Worker {Name} failed", _name);
            }
        }

        public void Dispose() => _timer?.Dispose();
    }
}
