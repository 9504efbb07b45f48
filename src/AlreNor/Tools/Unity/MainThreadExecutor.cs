using System;
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AlreNor.Tools.Unity
{
    /// <summary>
    /// Runs actions queued from any thread in the next Update of the main thread, and hosts
    /// coroutines for code that is not a MonoBehaviour. Its runner object is made on first use and
    /// survives scene loads.
    /// </summary>
    public static class MainThreadExecutor
    {
        private static ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();
        private static Runner _runner;

        /// <summary>The runner, made if needed; call it from the main thread before work on other threads may queue actions.</summary>
        internal static MonoBehaviour Instance
        {
            get
            {
                if (_runner == null)
                {
                    GameObject runnerObject = new GameObject("[MainThreadExecutor]");
                    Object.DontDestroyOnLoad(runnerObject);
                    _runner = runnerObject.AddComponent<Runner>();
                }
                return _runner;
            }
        }

        public static void ExecuteInUpdate(Action action)
        {
            _actions.Enqueue(action);
            if (_runner == null) _ = Instance;
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static void StopCoroutine(Coroutine coroutine)
        {
            Instance.StopCoroutine(coroutine);
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                while (_actions.TryDequeue(out Action action))
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
        }
    }
}
