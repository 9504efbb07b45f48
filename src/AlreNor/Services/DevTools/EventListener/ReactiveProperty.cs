using System;
using System.Collections.Generic;

namespace AlreNor.Services.DevTools.EventListener
{
    /// <summary>
    /// A value whose subscribers are called with (new value, old value); a subscription tied to an
    /// object is dropped once that object is destroyed.
    /// </summary>
    public class ReactiveProperty<T>
    {
        private readonly List<ActionDef<T>> _subscriptions = new List<ActionDef<T>>();

        private T Value { get; set; }

        public ActionDef<T> Subscribe(Action<T, T> action, Func<T, T, bool> filter = null)
        {
            ActionDef<T> subscription = new ActionDef<T>(action, filter);
            _subscriptions.Add(subscription);
            return subscription;
        }

        public void SetValueAndForceNotify(T value)
        {
            T oldValue = Value;
            Value = value;
            Notify(value, oldValue);
        }

        public void NotifyAll()
        {
            Notify(Value, Value);
        }

        private void Notify(T value, T oldValue)
        {
            _subscriptions.RemoveAll(subscription => !subscription.Subscribable());
            foreach (ActionDef<T> subscription in _subscriptions.ToArray())
            {
                if (subscription.Subscribable()) subscription.Action(value, oldValue);
            }
        }
    }
}
