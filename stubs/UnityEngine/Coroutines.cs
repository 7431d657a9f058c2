// Stand-in for the Unity engine: coroutines, yield instructions and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Realtime + waitTime;
                if (Time.s_Realtime < m_Until) return true;
                m_Until = -1;
                return false;
            }
        }

        public override void Reset() { m_Until = -1; }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress is a fixed 0.9 until the operation is done and 1 after, unlike Unity, which
        /// reports how far the operation has actually got.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0.9f; } }
        /// <summary>
        /// Priority is only stored and nothing here reads it, whereas Unity uses it to order
        /// pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal AsyncOperation(bool done) { m_Done = done; }
        public AsyncOperation() { m_Done = true; }

        internal void Finish()
        {
            m_Done = true;
            if (completed != null) completed(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal int m_WaitFrame, m_WaitFixed;
        internal double m_Until;
        internal object m_WaitOn;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Coroutine, Async }
        internal enum Phase { Update, Fixed, EndOfFrame }

        static readonly List<Coroutine> _all = new List<Coroutine>();
        static bool _inEndOfFrame;

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            _all.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            // If 100000 MoveNext calls in one step all end in a push or pop of a nested enumerator
            // without a real yield, the coroutine is quietly marked done; Unity sets no such
            // limit.
            for (int guard = 0; guard < 100000; guard++)
            {
                if (co.m_Done) return;
                if (co.m_Stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
                co.m_WaitFrame = Time.s_FrameCount;
                co.m_WaitOn = null;
                if (y is WaitForSeconds)
                {
                    co.m_Wait = Wait.Seconds;
                    co.m_Until = Time.timeAsDouble + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = Wait.EndOfFrame;
                    co.m_WaitFrame = _inEndOfFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
                }
                else if (y is WaitForFixedUpdate)
                {
                    co.m_Wait = Wait.Fixed;
                    co.m_WaitFixed = Time.s_FixedCount;
                }
                else if (y is Coroutine && !((Coroutine)y).m_Done)
                {
                    Coroutine other = (Coroutine)y;
                    co.m_Wait = Wait.Coroutine;
                    co.m_WaitOn = other;
                    if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
                    other.m_Waiters.Add(co);
                }
                else if (y is AsyncOperation && !((AsyncOperation)y).isDone)
                {
                    co.m_Wait = Wait.Async;
                    co.m_WaitOn = y;
                }
                else co.m_Wait = Wait.Frame;
                return;
            }
            co.m_Done = true;
        }

        // A coroutine that ran to its end resumes the ones waiting on it in the same frame, as Unity does.
        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            if (co.m_Waiters == null) return;
            List<Coroutine> waiters = co.m_Waiters;
            co.m_Waiters = null;
            foreach (Coroutine w in waiters)
                if (!w.m_Done && w.m_Wait == Wait.Coroutine && ReferenceEquals(w.m_WaitOn, co) && !w.m_Owner.destroyed && w.m_Owner.m_GameObject.IsLiveActive)
                    Advance(w);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.m_Wait)
            {
                case Wait.Frame: return phase == Phase.Update && Time.s_FrameCount > co.m_WaitFrame;
                case Wait.Seconds: return phase == Phase.Update && Time.s_FrameCount > co.m_WaitFrame && Time.s_Time + 1e-9 >= co.m_Until;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame && Time.s_FrameCount >= co.m_WaitFrame;
                case Wait.Fixed: return phase == Phase.Fixed && Time.s_FixedCount > co.m_WaitFixed;
                case Wait.Coroutine: return phase == Phase.Update && ((Coroutine)co.m_WaitOn).m_Done;
                case Wait.Async: return phase == Phase.Update && ((AsyncOperation)co.m_WaitOn).isDone;
            }
            return false;
        }

        public static void Tick(Phase phase)
        {
            if (_all.Count == 0) return;
            _inEndOfFrame = phase == Phase.EndOfFrame;
            try
            {
                foreach (Coroutine co in _all.ToArray())
                {
                    if (co.m_Done) continue;
                    MonoBehaviour owner = co.m_Owner;
                    if (owner.destroyed || !owner.m_GameObject.IsLiveActive) { co.m_Done = true; continue; }
                    if (Ready(co, phase)) Advance(co);
                }
            }
            finally
            {
                _inEndOfFrame = false;
            }
            _all.RemoveAll(c => c.m_Done);
        }

        public static void Stop(Coroutine co)
        {
            if (co != null) co.m_Done = true;
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in _all)
                if (ReferenceEquals(co.m_Owner, owner) && ReferenceEquals(co.m_Routine, routine)) co.m_Done = true;
        }

        public static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in _all)
                if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName) co.m_Done = true;
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in _all)
                if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
        }

        public static void Clear()
        {
            foreach (Coroutine co in _all) co.m_Done = true;
            _all.Clear();
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string name;
            public double time;
            public float repeat;
            public bool cancelled;
        }

        static readonly List<Entry> _list = new List<Entry>();

        public static void Add(MonoBehaviour owner, string name, float time, float repeat)
        {
            _list.Add(new Entry { owner = owner, name = name, time = Time.timeAsDouble + Math.Max(0f, time), repeat = repeat });
        }

        public static void Tick()
        {
            if (_list.Count == 0) return;
            foreach (Entry e in _list.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (Time.s_Time + 1e-9 < e.time) continue;
                if (e.repeat > 0f) e.time += e.repeat;
                else e.cancelled = true;
                MethodInfo m = ScriptInfo.FindMethod(e.owner.GetType(), e.name, null);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                    continue;
                }
                Engine.Call(e.owner, m);
            }
            _list.RemoveAll(x => x.cancelled);
        }

        public static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in _list)
                if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.cancelled = true;
        }

        public static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (Entry e in _list)
                if (!e.cancelled && ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) return true;
            return false;
        }

        public static void Clear() { _list.Clear(); }
    }
}
