// Stand-in for the Unity engine: coroutines, yield instructions, async operations and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        /// <summary>The scheduler polls this: a coroutine that yielded this object resumes once it is true.</summary>
        internal virtual bool IsDone => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int readyFrame;
        internal float resumeAt;
        internal bool done;
        internal override bool IsDone => done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal override bool IsDone => done;
        public bool isDone => done;
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    /// <summary>The coroutine scheduler: resumes each coroutine when what it yielded is ready.</summary>
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (Object.IsNull(owner) || owner.go.template || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && match(c)) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Finish(c); Life.Report(e); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitingFor = y;
                bool endPhase = EngineLoop.phase == EngineLoop.Phase.EndOfFrame;
                if (y is WaitForEndOfFrame) c.readyFrame = endPhase ? Time.frame + 1 : Time.frame;
                else c.readyFrame = EngineLoop.inFrame ? Time.frame + 1 : Time.frame;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        /// <summary>Resumes every coroutine whose wait is over, in start order.</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner) || !c.owner.go.activeInHierarchy) { Finish(c); continue; }
                if (Time.frame < c.readyFrame) continue;
                object y = c.waitingFor;
                bool ready;
                if (y is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (y is WaitForSeconds) ready = Time.time + 1e-4f >= c.resumeAt;
                else if (y is YieldInstruction yi) ready = yi.IsDone;
                else ready = true;
                if (ready) Step(c);
            }
        }
    }

    /// <summary>Invoke / InvokeRepeating on virtual time.</summary>
    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour owner; public string method; public float at, rate; }
        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float rate) =>
            entries.Add(new Entry { owner = owner, method = method, at = Time.time + time, rate = rate });

        internal static void Cancel(MonoBehaviour owner, string method) =>
            entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));

        internal static void Tick()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (Object.IsNull(e.owner)) { entries.Remove(e); continue; }
                if (Time.time + 1e-4f < e.at || !e.owner.go.activeInHierarchy) continue;
                if (e.rate > 0f) e.at += e.rate; else entries.Remove(e);
                var m = Life.FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                Life.Call(e.owner, m, null);
            }
        }
    }
}
