/*
 * Gives a Unity component the IListenerRef contract by wrapping a ListenerRef, so a listener's
 * lifetime follows its GameObject. OnDestroy disposes it, and OnDisposeMethod runs when Dispose is
 * called while the wrapped ref is still live.
 */
using System;
using UnityEngine;

namespace AlreNor.Services.DevTools.Event 
{
    public class ComponentListenerRef : MonoBehaviour, IListenerRef
    {
        private ListenerRef _listenerRef;
        
        public ComponentListenerRef()
        {
            _listenerRef = new ListenerRef();
        }

        public void Dispose()
        {
            if (!_listenerRef.IsDisposed()) OnDispose();
            _listenerRef.Dispose();
        }
        
        public bool IsDisposed()
        {
            return _listenerRef.IsDisposed();
        }
        
        public void Dispose(bool disposing)
        {
            if (disposing && !_listenerRef.IsDisposed()) OnDispose();
            _listenerRef.Dispose(disposing);
        }

        public Action OnDisposeMethod;
        public void OnDispose()
        {
            OnDisposeMethod?.Invoke();
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
