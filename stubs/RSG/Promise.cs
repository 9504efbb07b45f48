// Stand-in for the promise library: pending/resolved/rejected promises with chained handlers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    /// <summary>
    /// PromiseState is internal here, and so is CurState, while RSG makes both public.
    /// </summary>
    internal enum PromiseState { Pending, Resolved, Rejected }

    public class ExceptionEventArgs : EventArgs
    {
        internal ExceptionEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
    }

    /// <summary>
    /// These interfaces carry only the members shown; RSG's also have Done, overloads of Then that
    /// take a rejection handler, and more.
    /// </summary>
    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
        IPromise Finally(Action onComplete);
    }

    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
        IPromise Then(Func<PromisedT, IPromise> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform);
        IPromise Catch(Action<Exception> onRejected);
        IPromise<PromisedT> Catch(Func<Exception, PromisedT> onRejected);
        IPromise<PromisedT> Catch(Func<Exception, IPromise<PromisedT>> onRejected);
    }

    /// <summary>State, waiting handlers and unhandled-rejection reporting shared by both promise kinds.</summary>
    public abstract class PromiseBase
    {
        private List<Action> _waiting = new List<Action>();
        // True while the promise is being made (resolver, or handlers run at once on a settled parent):
        // one born rejected is a value handed to its caller, who may still attach a handler.
        private bool _settingUp;
        private Exception _error;

        internal PromiseState CurState { get; private set; }

        private protected void Settle(PromiseState state, Exception error)
        {
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Cannot settle a promise that is already " + CurState + ".");
            if (state == PromiseState.Rejected && error == null) throw new ArgumentNullException(nameof(error));
            _error = error;
            CurState = state;
            List<Action> handlers = _waiting;
            _waiting = null;
            if (state == PromiseState.Rejected && handlers.Count == 0 && !_settingUp) Promise.RaiseUnhandled(this, error);
            foreach (Action handler in handlers) handler();
        }

        /// <summary>Runs one of the handlers once this promise settles; a handler that throws rejects the child.</summary>
        private protected ChildT Link<ChildT>(ChildT child, Action onResolved, Action<Exception> onRejected) where ChildT : PromiseBase
        {
            Action run = () =>
            {
                try
                {
                    if (CurState == PromiseState.Resolved) onResolved();
                    else onRejected(_error);
                }
                catch (Exception ex) when (child.CurState == PromiseState.Pending)
                {
                    child.Settle(PromiseState.Rejected, ex);
                }
            };
            if (CurState == PromiseState.Pending) _waiting.Add(run);
            else child.Run(run);
            return child;
        }

        /// <summary>Runs setup code while this promise is being made; an exception it throws rejects the promise.</summary>
        internal void Run(Action setup)
        {
            _settingUp = true;
            try { setup(); }
            catch (Exception ex) when (CurState == PromiseState.Pending) { Settle(PromiseState.Rejected, ex); }
            finally { _settingUp = false; }
        }
    }

    /// <summary>
    /// This stub has no static Rejected or All for promises without a value, which RSG provides.
    /// </summary>
    public class Promise : PromiseBase, IPromise
    {
        public static event EventHandler<ExceptionEventArgs> UnhandledException;

        public Promise() { }

        public void Resolve() => Settle(PromiseState.Resolved, null);

        public void Reject(Exception ex) => Settle(PromiseState.Rejected, ex);

        /// <summary>Settles this promise the way <paramref name="source"/> settles.</summary>
        internal void Adopt(IPromise source) => source.Then(Resolve).Catch(Reject);

        public IPromise Then(Action onResolved)
        {
            var child = new Promise();
            return Link(child, () => { onResolved(); child.Resolve(); }, child.Reject);
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var child = new Promise();
            return Link(child, child.Resolve, ex => { onRejected(ex); child.Resolve(); });
        }

        public IPromise Finally(Action onComplete)
        {
            var child = new Promise();
            return Link(child, () => { onComplete(); child.Resolve(); }, ex => { onComplete(); child.Reject(ex); });
        }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        internal static void RaiseUnhandled(object sender, Exception ex) =>
            UnhandledException?.Invoke(sender, new ExceptionEventArgs(ex));
    }

    public class Promise<PromisedT> : PromiseBase, IPromise<PromisedT>
    {
        private PromisedT _value;

        public Promise() { }

        /// <summary>
        /// This constructor is internal here; RSG's resolver constructor is public.
        /// </summary>
        internal Promise(Action<Action<PromisedT>, Action<Exception>> resolver) => Run(() => resolver(Resolve, Reject));

        public void Resolve(PromisedT value)
        {
            if (CurState == PromiseState.Pending) _value = value;
            Settle(PromiseState.Resolved, null);
        }

        public void Reject(Exception ex) => Settle(PromiseState.Rejected, ex);

        /// <summary>Settles this promise the way <paramref name="source"/> settles.</summary>
        internal void Adopt(IPromise<PromisedT> source) => source.Then(Resolve).Catch(Reject);

        public IPromise Then(Action<PromisedT> onResolved)
        {
            var child = new Promise();
            return Link(child, () => { onResolved(_value); child.Resolve(); }, child.Reject);
        }

        public IPromise Then(Func<PromisedT, IPromise> onResolved)
        {
            var child = new Promise();
            return Link(child, () => child.Adopt(onResolved(_value)), child.Reject);
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
        {
            var child = new Promise<ConvertedT>();
            return Link(child, () => child.Adopt(onResolved(_value)), child.Reject);
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
        {
            var child = new Promise<ConvertedT>();
            return Link(child, () => child.Resolve(transform(_value)), child.Reject);
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var child = new Promise();
            return Link(child, child.Resolve, ex => { onRejected(ex); child.Resolve(); });
        }

        public IPromise<PromisedT> Catch(Func<Exception, PromisedT> onRejected)
        {
            var child = new Promise<PromisedT>();
            return Link(child, () => child.Resolve(_value), ex => child.Resolve(onRejected(ex)));
        }

        public IPromise<PromisedT> Catch(Func<Exception, IPromise<PromisedT>> onRejected)
        {
            var child = new Promise<PromisedT>();
            return Link(child, () => child.Resolve(_value), ex => child.Adopt(onRejected(ex)));
        }

        public static IPromise<PromisedT> Resolved(PromisedT promisedValue)
        {
            var promise = new Promise<PromisedT>();
            promise.Resolve(promisedValue);
            return promise;
        }

        public static IPromise<PromisedT> Rejected(Exception ex) => new Promise<PromisedT>((resolve, reject) => reject(ex));

        /// <summary>Resolves with every value in order once all have resolved (at once for none); rejects with the first rejection.</summary>
        public static IPromise<IEnumerable<PromisedT>> All(IEnumerable<IPromise<PromisedT>> promises)
        {
            var all = new Promise<IEnumerable<PromisedT>>();
            List<IPromise<PromisedT>> list = promises.ToList();
            var values = new PromisedT[list.Count];
            int left = list.Count;
            if (left == 0) all.Resolve(values);
            all.Run(() =>
            {
                for (int i = 0; i < list.Count; i++)
                {
                    int index = i;
                    list[i].Then(value =>
                        {
                            values[index] = value;
                            if (--left == 0 && all.CurState == PromiseState.Pending) all.Resolve(values);
                        })
                        .Catch(ex => { if (all.CurState == PromiseState.Pending) all.Reject(ex); });
                }
            });
            return all;
        }
    }
}
