/*
 * Static entry point to named ListenerPool instances. Pools are created on first request by key
 * and kept until DestroyPool, and the Subscribe and TriggerEvent shortcuts all use the pool named
 * "default". Subscriptions are tied to a GameObject through the pool's SubscribeUntilDestroy, and
 * a trigger reaches the subscribers of the same key and type in that pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener 
{
    /// <summary>
    /// React to the value change without managing events and checking null,
    /// get events through notification object.
    /// Subscription action accept two parameter: <br />
    /// newValue , oldValue -> the old value and the new value <br />
    /// Should only Trigger in Main Thread, may create some BUG
    /// 
    ///<example>
    /// // Function could be called anywhere
    /// function receivedModifyMessages(int userId, string message)
    /// {
    ///     EventListenerCenter.TriggerEvent(NetEvent.TransmitMessage, message);
    /// }
    /// // 
    /// EventListenerCenter.Subscribe<string>(NetEvent.TransmitMessage, gameObject, (newValue, oldValue) => 
    /// {
    ///     textUI.text = string.IsNullOrEmpty(newValue) ? oldValue : newValue;
    /// });
    /// </example>
    /// </summary>
    public static class EventListenerCenter
    {
        /// <summary>
        /// A pool stays here, with all its subscriptions, until DestroyPool removes its key.
        /// </summary>
        private static readonly Dictionary<string, ListenerPool> Pools = new Dictionary<string, ListenerPool>();

        /// <summary>
        /// Looked up on every access, so after DestroyPool("default") the next use creates a new,
        /// empty default pool.
        /// </summary>
        public static ListenerPool Default => GetPool();
        
        /// <summary>
        /// Get a notification with default pool
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void Subscribe<T>(string key, GameObject target, Action<T, T> action, Func<T, T, bool> filter = null)
        {
            Default.SubscribeUntilDestroy(key, target, action, filter);
        }
        
        /// <summary>
        /// Get a notification with default pool, the action only receives the new value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void Subscribe<T>(string key, GameObject target, Action<T> action, Func<T, bool> filter = null)
        {
            // The one-argument filter and action are wrapped into two-argument ones that ignore
            // oldValue, so both overloads share one subscription path.
            Func<T, T, bool> outerFilter = null;
            if (filter != null)
            {
                outerFilter = (newValue, oldValue) => filter(newValue);
            }
            Subscribe(key, target, (newValue, oldValue) => action(newValue), outerFilter);
        }
        
        /// <summary>
        /// Set a event with default pool
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void TriggerEvent<T>(string key, T value)
        {
            Default.Trigger(key, value);
        }
        
        /// <summary>
        /// Get a listener pool
        /// </summary>
        /// <param name="key">The poll key, default for default pool</param>
        public static ListenerPool GetPool(string key = "default")
        {
            if (Pools.ContainsKey(key))
            {
                return Pools[key];
            }

            var pool = new ListenerPool();
            Pools.Add(key, pool);
            return pool;
        }
        
        /// <summary>
        /// Destroy a listener pool
        /// </summary>
        public static void DestroyPool(string key)
        {
            // Only the registry's reference is dropped; a later GetPool with the same key returns
            // a new pool, and triggers there don't reach subscribers of the old one.
            if (Pools.ContainsKey(key))
            {
                Pools.Remove(key);
            }
        }
    }
}
