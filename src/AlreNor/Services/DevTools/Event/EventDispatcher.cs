/*
 * Keeps a static table from event names to typed handlers. Listen registers an action, optionally
 * behind a filter, and returns a numeric id; Unlisten removes it by name and id; Trigger calls
 * every handler of a name in registration order. Each handler keeps the IListenerRef given to
 * Listen, and Trigger drops handlers whose listener is disposed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.Event
{
    internal abstract class HandlerId : IHandler
    {
        public int Id;
        public readonly IListenerRef Listener;

        public HandlerId(IListenerRef listener, int id)
        {
            Listener = listener;
            Id = id;
        }
        
        public int GetId()
        {
            return Id;
        }

        // The value is cast to the listener's own type, so a listener of a base type also receives
        // values triggered with a derived type.
        public abstract void Invoke(object value);
    }
    
    internal class Handler<T> : HandlerId
    {
        public readonly Action<T> HandlerAction;

        public Handler(IListenerRef listener, Action<T> action, int id) : base(listener, id)
        {
            HandlerAction = action;
        }

        public override void Invoke(object value)
        {
            // A value that cannot be cast to T throws here, and the remaining handlers of that
            // Trigger call are not reached.
            HandlerAction((T) value);
        }
    }
    
    public class EventDispatcher
    {
        /// <summary>
        /// Pre-incremented by GetId, so the first id is 1 and ids keep growing across all event
        /// names.
        /// </summary>
        protected static int _id;
        /// <summary>
        /// Lists hold HandlerId objects typed as object. A key is removed when Unlisten takes its
        /// last handler, but not when Trigger drops disposed ones.
        /// </summary>
        protected static readonly Dictionary<string, List<object>> _listener = new Dictionary<string, List<object>>();

        public static int Listen<T>(IListenerRef listener, string eventName, Action<T> action, Func<T, bool> filter = null)
        {
            Action<T> actionResult = action;
            if (filter != null)
            {
                // Example: with filter v => v > 0, Trigger(name, -1) reaches this wrapper but not
                // action.
                actionResult = delegate(T value)
                {
                    if (filter(value))
                    {
                        action(value);
                    }
                };
            }
                
            if (!_listener.ContainsKey(eventName))
            {
                _listener.Add(eventName, new List<object>());
            }
            
            var handler = new Handler<T>(listener, actionResult, GetId());
            _listener[eventName].Add(handler);

            return handler.Id;
        }
        
        /// <summary>
        /// Returns 1 after a removal, -1 when the name has no list, and -2 when no handler under
        /// that name has the id.
        /// </summary>
        public static int Unlisten(string eventName, int idHandler)
        {
            if (!_listener.ContainsKey(eventName))
            {
                return -1;
            }
            
            for (int i = 0; i < _listener[eventName].Count ; i++)
            {
                var iHandler = (HandlerId) _listener[eventName][i];
                if (iHandler.GetId() == idHandler)
                {
                    _listener[eventName].RemoveAt(i);
                    if (_listener[eventName].Count == 0)
                    {
                        _listener.Remove(eventName);
                    }
                    return 1;
                }
            }

            return -2;
        }
        public static void Trigger<T>(string eventName, T eventValue)
        {
            if (!_listener.ContainsKey(eventName))
            {
                Debug.LogWarning("Event " + eventName + " triggered but there is no body to listen... \n" +  eventName + " is very sad");
                return;
            }
            // The list is held here: a handler that unlistens the last listener removes the event's key.
            List<object> handlers = _listener[eventName];
            for (int index = 0; index < handlers.Count; index++)
            {
                var listenerSender = (HandlerId) handlers[index];
                if (listenerSender.Listener.IsDisposed())
                {
                    // Decrementing before the removal makes the loop's index++ land on the element
                    // that slides into this slot.
                    index--;
                    handlers.Remove(listenerSender);
                    continue;
                }
                
                // Create a new instance so each handler will have his own sender
                T value = GetValue(eventValue);
                listenerSender.Invoke(value);
            }
        }
        
        private static int GetId()
        {
            return ++_id;
        }

        /// <summary>
        /// Only ICloneable values are copied; any other reference value is shared by all handlers.
        /// </summary>
        private static T GetValue<T>(T baseValue)
        {
            if (baseValue is ICloneable)
            {
                ICloneable clonable = baseValue as ICloneable;
                baseValue = (T) clonable.Clone();
            }

            return baseValue;
        }
    }
}
