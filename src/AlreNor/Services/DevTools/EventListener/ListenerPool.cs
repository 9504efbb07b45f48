/*
 * Holds one ReactiveProperty<T> per key, created on first use by either subscribing or triggering,
 * so a trigger before any subscriber still stores its value under that key. Subscriptions are tied
 * to a GameObject through TakeUntilDestroy, and every trigger goes through SetValueAndForceNotify.
 * A key stays bound to the T of its first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener
{
    public class ListenerPool
    {
        /// <summary>
        /// Values are ReactiveProperty&lt;T&gt; of differing T, stored as object, which is why
        /// lookups test the type.
        /// </summary>
        private readonly Dictionary<string, object> _listeners;

        /// <summary>
        /// Internal, so only code in this assembly, such as EventListenerCenter.GetPool, creates
        /// pools.
        /// </summary>
        internal ListenerPool()
        {
            _listeners = new Dictionary<string, object>();
        }

        /// <summary>
        /// Get a notification with key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public ReactiveProperty<T> GetNotification<T>(string key)
        {
            // Get the created reactive property
            if (_listeners.ContainsKey(key))
            {
                // Example: after Trigger<int>("score", 3), GetNotification<string>("score") throws
                // here. The type must match exactly, so int and long count as different.
                if (!(_listeners[key] is ReactiveProperty<T> property))
                {
                    throw new Exception("The Reactive property you ask is not of the same type.");
                }

                return property;
            }

            // Create a new reactive property
            var newProperty = new ReactiveProperty<T>();
            _listeners.Add(key, newProperty);
            return newProperty;
        }
        
        /// <summary>
        /// Get a notification with key and use the listener until the gameObject is destroyed. <br />
        /// There action accept two parameter: <br />
        /// newValue , oldValue -> the old value and the new value <br />
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void SubscribeUntilDestroy<T>(string key, GameObject target, Action<T, T> action,
            Func<T, T, bool> filter = null)
        {
            var property = GetNotification<T>(key);
            property.Subscribe(action, filter).TakeUntilDestroy(target);
        }

        /// <summary>
        /// Get a notification with key and use the listener until the GameObject is destroyed <br />
        /// There action accept one parameter: <br />
        /// value -> new value <br />
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void SubscribeUntilDestroy<T>(string key, GameObject target, Action<T> action, Func<T, bool> filter = null)
        {
            // Same wrapping as in EventListenerCenter: the two-argument filter ignores oldValue.
            Func<T, T, bool> outerFilter = null;
            if (filter != null)
            {
                outerFilter = (newValue, oldValue) => filter(newValue);
            }

            SubscribeUntilDestroy(key, target, (newValue, oldValue) => action(newValue), outerFilter);
        }

        /// <summary>
        /// Set value and force notifications
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void SetValueAndForceNotify<T>(string key, T value)
        {
            // Behaves exactly like Trigger, under another name.
            Trigger(key, value);
        }
        
        /// <summary>
        /// Set value and force notifications
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void Trigger<T>(string key, T value)
        {
            var property = GetNotification<T>(key);
            property.SetValueAndForceNotify(value);
        }

        /// <summary>
        /// Force trigger the notification
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void ForceNotify<T>(string key)
        {
            // Creates the property if the key is new, then calls NotifyAll without setting a
            // value.
            var property = GetNotification<T>(key);
            property.NotifyAll();
        }
    }
}
