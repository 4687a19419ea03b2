// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, coroutines (scheduler and yield instructions) and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return new Coroutine(this, routine, null) { done = true };
            }
            return Coroutines.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) m = Engine.FindMethod(GetType(), methodName, -1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
            if (!gameObject.activeInHierarchy) return new Coroutine(this, e, methodName) { done = true };
            return Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.root == routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Invoker.Add(this, methodName, time, -1f); }
        /// <summary>
        /// In this stub a repeatRate of zero or less runs the method only once (see Invoker.Step);
        /// Unity throws for such a rate.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invoker.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invoker.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invoker.Cancel(this, methodName); }
        public bool IsInvoking() { return Invoker.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invoker.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitUntil;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    /// The running coroutines; stepped by the GameLoop after Update (and at the end of the frame for WaitForEndOfFrame).
    internal static class Coroutines
    {
        internal static List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && !c.done && match(c)) { c.done = true; running.Remove(c); }
        }

        internal static void StopAllOf(GameObject go)
        {
            foreach (Coroutine c in running.ToArray())
                if ((object)c.owner.m_gameObject == go) { c.done = true; running.Remove(c); }
        }

        // Runs the coroutine until its next yield, keeping what it waits for.
        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.waitFor = null;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.stack.Push((IEnumerator)y); continue; }
                c.waitFor = y;
                if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.lastFrame >= Time.frameCount) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time >= c.waitUntil;
            if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
            if (y is Coroutine) return ((Coroutine)y).done;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            return true;
        }

        internal static void Step(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }
    }

    /// Invoke / InvokeRepeating timers (game time).
    internal static class Invoker
    {
        class Entry { public MonoBehaviour target; public string method; public float due; public float repeat; }
        static List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float time, float repeat)
        {
            entries.Add(new Entry { target = target, method = method, due = Time.time + time, repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour target, string method)
        {
            entries.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return entries.Exists(e => e.target == (object)target && (method == null || e.method == method));
        }
        internal static void Clear() { entries.Clear(); }

        internal static void Step()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (!entries.Contains(e)) continue;
                if (Object.IsNull(e.target)) { entries.Remove(e); continue; }
                if (Time.time + 0.0001f < e.due) continue;
                if (e.repeat > 0f) e.due += e.repeat; else entries.Remove(e);
                if (!e.target.gameObject.activeInHierarchy) continue;
                Engine.Call(e.target, e.method, null, false);
            }
        }
    }
}
