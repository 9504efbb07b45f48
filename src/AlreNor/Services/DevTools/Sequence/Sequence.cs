/*
 * Collects steps in a list and, on Run, walks them inside a single coroutine. An Action is called
 * at once, so consecutive actions run with no yield between them, while an IEnumerator is yielded
 * to the runner before the next step starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Tools.Unity;

namespace AlreNor.Services.DevTools.Sequence
{
    /// <summary>
    /// Actions and coroutines run one after the other on the main thread runner.
    /// </summary>
    public class Sequence
    {
        private readonly List<object> _steps = new List<object>();

        public static Sequence Create() => new Sequence();

        public Sequence AddAction(IEnumerator routine)
        {
            _steps.Add(routine);
            return this;
        }

        public Sequence AddAction(Action action)
        {
            _steps.Add(action);
            return this;
        }

        public void Run() => MainThreadExecutor.StartCoroutine(RunSteps());

        private IEnumerator RunSteps()
        {
            // The list is enumerated live, so adding a step while the sequence runs makes List
            // throw on the next step.
            foreach (var step in _steps)
            {
                if (step is Action action) action();
                else yield return step;
            }
        }
    }
}
