using System;
using System.Threading;

namespace Tobii.JalmeTro.Configuration.Common
{
    /// <summary>
    /// Lets one instance of a program run per user: the first instance holds a named mutex; a later
    /// one signals the first through a named event and is refused.
    /// </summary>
    public sealed class SingleInstanceGuard : IDisposable
    {
        private readonly string _guid;
        private readonly EventWaitHandle _signal;
        private Mutex _mutex;
        private RegisteredWaitHandle _signalWait;

        public SingleInstanceGuard(string guid)
        {
            _guid = guid;
            _signal = new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\" + guid + "-signal");
        }

        /// <summary>
        /// Raised in the first instance, on a thread-pool thread, when a later instance starts.
        /// </summary>
        public event EventHandler ExistingInstanceWasSignaledFromAnotherProcess;

        /// <summary>
        /// Registers this instance; false when another instance is registered already, which is
        /// then signaled.
        /// </summary>
        public bool TryRegisterNewInstance()
        {
            bool createdNew;
            var mutex = new Mutex(true, "Local\\" + _guid, out createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                _signal.Set();
                return false;
            }

            _mutex = mutex;
            _signalWait = ThreadPool.RegisterWaitForSingleObject(_signal, (state, timedOut) =>
            {
                var handler = ExistingInstanceWasSignaledFromAnotherProcess;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }, null, Timeout.Infinite, false);
            return true;
        }

        public void Dispose()
        {
            if (_signalWait != null)
            {
                _signalWait.Unregister(null);
            }

            if (_mutex != null)
            {
                _mutex.Dispose();
            }

            _signal.Dispose();
        }
    }
}
