/*
 * Moves the handling of a promise's value onto the main thread's Update and returns a promise that
 * settles once that handler has run.
 */
using System;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Tools.Extensions
{
    public static class PromiseExtensions
    {
        /// <summary>Runs onResolved in the next Update of the main thread once the promise resolves.</summary>
        public static IPromise ThenInMainThread<T>(this IPromise<T> promise, Action<T> onResolved)
        {
            Promise result = new Promise();
            // A rejected source skips the Update step and rejects result through Catch; an
            // exception from onResolved is caught inside the Update and rejects result too.
            promise.Then(value => MainThreadExecutor.ExecuteInUpdate(() =>
            {
                try
                {
                    onResolved(value);
                    result.Resolve();
                }
                catch (Exception e)
                {
                    result.Reject(e);
                }
            })).Catch(result.Reject);
            return result;
        }
    }
}
