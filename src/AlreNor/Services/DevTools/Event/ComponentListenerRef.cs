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
            _listenerRef.Dispose();
        }
        
        public bool IsDisposed()
        {
            return _listenerRef.IsDisposed();
        }
        
        public void Dispose(bool disposing)
        {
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
