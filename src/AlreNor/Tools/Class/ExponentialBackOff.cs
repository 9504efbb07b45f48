/*
 * Runs an action and retries it with growing delays until told it worked. Start resets the delay
 * and runs the action at once. Each Failed schedules one retry through MainThreadExecutor, and
 * Succeded cancels any pending retry and resets the delay. Only one retry is pending at a time.
 */
using System;
using System.Collections;
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Tools.Class
{
    /// <summary>
    /// Calls an action until it reports success: each Failed schedules a retry after the current
    /// delay (real time), then multiplies the delay by the factor.
    /// </summary>
    public class ExponentialBackOff
    {
        private readonly Action _action;
        private readonly float _initialDelay;
        private readonly float _factor;
        private float _delay;
        private Coroutine _retry;

        public ExponentialBackOff(Action action, float delay, float factor)
        {
            _action = action;
            _initialDelay = delay;
            _factor = factor;
        }

        public void Start()
        {
            StopRetry();
            _delay = _initialDelay;
            _action();
        }

        public void Failed()
        {
            StopRetry();
            // The retry waits the delay before this multiplication: with delay 1 and factor 2,
            // successive failures wait 1, 2, then 4 seconds.
            _retry = MainThreadExecutor.StartCoroutine(Retry(_delay));
            _delay *= _factor;
        }

        public void Succeded()
        {
            StopRetry();
            _delay = _initialDelay;
        }

        private void StopRetry()
        {
            if (_retry != null) MainThreadExecutor.StopCoroutine(_retry);
            _retry = null;
        }

        private IEnumerator Retry(float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            // Cleared before the action runs, so a Failed called from inside it does not stop this
            // finishing coroutine.
            _retry = null;
            _action();
        }
    }
}
