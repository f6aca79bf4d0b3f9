// Stand-in for UnityEngine's MonoBehaviour, Coroutine and the yield instructions (Unity is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started;

        // Active in hierarchy now: Awake once, then OnEnable if enabled.
        internal void WakeUp()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; Host.CallMessage(this, "Awake"); }
            if (enabled && !live && !destroyed && gameObject.activeInHierarchy) { live = true; Host.CallMessage(this, "OnEnable"); }
        }
        internal void Sleep()
        {
            if (live) { live = false; Host.CallMessage(this, "OnDisable"); }
        }
        internal void EnabledChanged()
        {
            if (!awoken || destroyed || !gameObject.activeInHierarchy) return;
            if (enabled) WakeUp(); else Sleep();
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
        /// <summary>
        /// Only parameterless methods are found by name here, while Unity also offers
        /// StartCoroutine(string, object) to pass one argument.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Host.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Start((IEnumerator)m.Invoke(this, null), methodName);
        }
        Coroutine Start(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            Coroutine.running.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Coroutine.running) if (c.owner == this && c.routine == routine) c.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in Coroutine.running) if (c.owner == this && c.methodName == methodName) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Coroutine.running) if (c.owner == this) c.done = true; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int yieldFrame;
        internal double resumeAt;
        internal bool done;

        // Runs the routine up to its next yield; a yielded IEnumerator runs as a sub-routine at once.
        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogException(e); break; }
                if (done) break;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count > 0) continue;
                    done = true;
                    // as in Unity, a routine waiting on this one continues at once
                    foreach (var waiter in running.ToArray()) if (waiter.wait == this && !waiter.done) waiter.Advance();
                    break;
                }
                object y = top.Current;
                if (y is IEnumerator sub && !(y is CustomYieldInstruction)) { stack.Push(sub); continue; }
                if (y is Coroutine co && co.done) continue;
                wait = y;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.timeDouble + w.seconds;
                if (y is WaitForSecondsRealtime wr) resumeAt = Time.realtimeDouble + wr.waitTime;
                return;
            }
        }

        // Whether the routine may continue in this phase of the frame (0 normal, 1 fixed, 2 end of frame).
        internal bool Ready(int phase)
        {
            if (done) return false;
            switch (wait)
            {
                case WaitForFixedUpdate _: return phase == 1;
                case WaitForEndOfFrame _: return phase == 2;
                default:
                    if (phase != 0) return false;
                    switch (wait)
                    {
                        case Coroutine co: return co.done;
                        case WaitForSeconds _: return Time.timeDouble >= resumeAt - 1e-6;
                        case WaitForSecondsRealtime _: return Time.realtimeDouble >= resumeAt - 1e-6;
                        case CustomYieldInstruction cy: return yieldFrame < Time.frameCount && !cy.keepWaiting;
                        default: return yieldFrame < Time.frameCount;
                    }
            }
        }

        internal static void Resume(int phase)
        {
            foreach (var c in running.ToArray()) if (c.Ready(phase)) c.Advance();
        }
        internal static void StopAll(MonoBehaviour owner) { foreach (var c in running) if (c.owner == owner) c.done = true; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Fixed at false here, unlike Unity, whose keepWaiting stays true until the real-time wait
        /// has elapsed; in this stub Coroutine.Ready times the wait through resumeAt, so code that
        /// polls keepWaiting directly never sees it wait.
        /// </summary>
        public override bool keepWaiting => false;
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
}
