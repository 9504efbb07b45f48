/*
 * Default IListenerRef: the first Dispose(true) sets a flag and calls the overridable OnDispose
 * hook. Dispose(false) clears the flag again, and the finalizer calls Dispose().
 */
using System;

namespace AlreNor.Services.DevTools.Event 
{
    public class ListenerRef : IListenerRef
    {
        private bool disposed = false;

        public bool IsDisposed()
        {
            return disposed;
        }

        public void Dispose(bool disposing)
        {
            if (!disposing)
            {
                disposed = false;
                return;
            }
            
            
            if (disposed) return;

            if (disposing)
            {
                OnDispose();
            }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void OnDispose(){}
        
        ~ListenerRef()
        {
            Dispose();
        }
    }
}
