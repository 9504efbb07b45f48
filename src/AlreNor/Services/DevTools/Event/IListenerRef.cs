/*
 * Lifetime handle for a listener; Trigger drops its handlers once IsDisposed returns true.
 */
using System;

namespace AlreNor.Services.DevTools.Event 
{
    public interface IListenerRef : IDisposable
    {
        bool IsDisposed();
        void Dispose(bool disposing);
    }
}
