/*
 * Wraps a new-value/old-value callback with an optional filter, so the stored Action runs the
 * callback only when the filter passes; the one-argument constructor adapts to this form.
 * TakeUntilDestroy binds a Unity object, after which Subscribable returns false once that object
 * compares equal to null.
 */
using System;
using UnityEngine;

namespace AlreNor.Services.DevTools.EventListener {

    public class ActionDef<T> {
        internal Func<T, T, bool> Filter;
        bool TargetSet = false;

        internal ActionDef(Action<T, T> action, Func<T, T, bool> filter = null) {
            Action = (param, oldParam) => {
                if (filter != null){
                    if (filter(param, oldParam)){
                        action(param, oldParam);
                    }
                } else {
                    action(param, oldParam);
                }
            };
            Filter = filter;
        }

        internal ActionDef(Action<T> action, Func<T, bool> filter = null)
            : this((newValue, oldValue) => {
                action(newValue);
            }, filter == null ? (Func<T, T, bool>)null : (newValue, oldValue) => filter(newValue) ) {
        }

        internal Action<T, T> Action { get; private set; }

        internal UnityEngine.Object Target { get; private set; }

        internal bool Subscribable() {
            // TargetSet separates "never bound" from a bound target that became null; without it,
            // unbound definitions would never be subscribable.
            if (TargetSet && Target == null) {
                return false;
            }
            return true;
        }

        public void TakeUntilDestroy(UnityEngine.Object target) {
            TargetSet = true;
            Target = target;
        }
    }
}
