/*
 * Gives derived classes a one-time disposal hook: Dispose calls the virtual Dispose(true) under a
 * lock and then suppresses finalization, while the finalizer calls Dispose(false).
 */
using System;

namespace Briteza.EyeTrackerInfo.Models
{
    public class DisposableBase : IDisposable
    {
        private readonly object _lockObject = new object();
        private bool _isDisposed;

        ~DisposableBase()
        {
            Dispose(false);
        }

        public bool IsDisposed
        {
            get
            {
                lock (_lockObject)
                {
                    return _isDisposed;
                }
            }
        }

        public void Dispose()
        {
            lock (_lockObject)
            {
                // A second call returns here; if Dispose(true) throws, the flag stays false and
                // the finalizer stays registered.
                if (_isDisposed)
                    return;

                Dispose(true);

                _isDisposed = true;

                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposeManaged)
        {
            // Clean up managed/unmanaged resources in classes that inherit from this class.
        }
    }
}
