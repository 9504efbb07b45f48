// Stand-in for the engine's time and coroutines: Time, Coroutine, WaitForSeconds, WaitForSecondsRealtime, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float fixedTimeDone;
        static bool inFixedStep;
        static float _deltaTime;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Internal here, while Unity's Time.time is public; it grows only by the scaled seconds
        /// handed to each frame.
        /// </summary>
        internal static float time;
        /// <summary>
        /// Counts only the seconds given to each frame, not the wall clock that Unity reads, so
        /// realtime waits follow the simulated frames.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        internal static void Reset()
        {
            timeScale = 1; fixedDeltaTime = 0.02f; _deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = fixedTimeDone = 0;
            inFixedStep = false;
        }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            _deltaTime = seconds * timeScale;
            time += _deltaTime;
            realtimeSinceStartup += seconds;
        }

        /// <summary>Fixed steps while scaled time allows (none at timeScale 0 or fixedDeltaTime 0).</summary>
        internal static void RunFixedSteps(Action step)
        {
            if (fixedTimeDone > time) fixedTimeDone = time;
            while (fixedDeltaTime > 0 && fixedTimeDone + fixedDeltaTime <= time + 1e-5f)
            {
                fixedTimeDone += fixedDeltaTime;
                inFixedStep = true;
                try { step(); } finally { inFixedStep = false; }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Unscaled wait; it starts when yielded, so one instance can be yielded again.</summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Internal here, while Unity's AsyncOperation exposes a public isDone, so code outside
        /// this assembly cannot poll it.
        /// </summary>
        internal bool isDone;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new();
        Func<bool> ready;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        List<Coroutine> waiters;

        internal void Stop()
        {
            if (done) return;
            done = true;
            owner.coroutines?.Remove(this);
            Engine.Coroutines.Remove(this);
            foreach (var w in waiters ?? new()) w.Tick(); // a routine that yielded this one goes on in the same frame
        }

        internal void Tick()
        {
            if (done) return;
            if (!owner || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (ready()) Advance();
        }

        /// <summary>Runs the routine to its next yield and sets what it waits for.</summary>
        internal void Advance()
        {
            while (!done)
            {
                bool moved;
                try { moved = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                int frame = Engine.FrameCount;
                switch (stack.Peek().Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: { float at = Time.time + w.seconds; ready = () => Engine.FrameCount > frame && Time.time >= at - 1e-5f; break; }
                    case WaitForSecondsRealtime w: { float at = Time.realtimeSinceStartup + w.seconds; ready = () => Engine.FrameCount > frame && Time.realtimeSinceStartup >= at - 1e-5f; break; }
                    case Coroutine c: (c.waiters ??= new()).Add(this); ready = () => c.done; break;
                    case AsyncOperation op: ready = () => op.isDone; break;
                    default: ready = () => Engine.FrameCount > frame; break;
                }
                return;
            }
        }
    }
}
