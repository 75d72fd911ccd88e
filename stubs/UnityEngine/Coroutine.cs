// Stand-in for Unity's coroutines and yield instructions (the engine is not on this machine): a
// coroutine runs to its first yield when started and is resumed by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                // In Unity's version, the end time is cleared once the wait is over, so the same
                // object can be yielded again. This stub never clears m_Until, so a reused
                // instance stops waiting at once.
                if (m_Until < 0f)
                    m_Until = Time.realtimeSinceStartup + waitTime;
                return Time.realtimeSinceStartup < m_Until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<float> m_Progress = () => 1f;
        internal bool m_Done;
        bool m_AllowSceneActivation = true;

        /// <summary>
        /// This is a plain event, so a handler added after Complete has run is never called. Unity
        /// calls such a handler at once, during the add.
        /// </summary>
        public event Action<AsyncOperation> completed;

        public bool isDone
        {
            get { return m_Done; }
        }

        public float progress
        {
            get { return m_Done ? 1f : m_Progress(); }
        }

        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        public int priority { get; set; }

        internal void Complete()
        {
            if (m_Done)
                return;
            m_Done = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum WaitKind
        {
            Frame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Until,
        }

        readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        WaitKind m_Wait;
        float m_WaitUntilTime;
        Func<bool> m_Ready;
        int m_YieldFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        /// <summary>Whether the coroutine waits for this point of the frame and is ready to go on.</summary>
        internal bool IsReady(EngineHost.Phase phase)
        {
            if (m_Done || (m_Wait != WaitKind.EndOfFrame && Time.frameCount == m_YieldFrame))
                return false;
            switch (m_Wait)
            {
                case WaitKind.EndOfFrame:
                    return phase == EngineHost.Phase.EndOfFrame;
                case WaitKind.FixedUpdate:
                    return phase == EngineHost.Phase.FixedUpdate;
                case WaitKind.Seconds:
                    return phase == EngineHost.Phase.Update && Time.time >= m_WaitUntilTime;
                case WaitKind.Until:
                    return phase == EngineHost.Phase.Update && m_Ready();
                default:
                    return phase == EngineHost.Phase.Update;
            }
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Advance()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done)
                    return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                if (SetWait(top.Current))
                    return;
            }
        }

        /// <summary>Sets what the coroutine waits for; false when it goes on at once (a nested routine).</summary>
        bool SetWait(object current)
        {
            m_Wait = WaitKind.Frame;
            m_YieldFrame = Time.frameCount;
            switch (current)
            {
                case WaitForSeconds w:
                    m_Wait = WaitKind.Seconds;
                    m_WaitUntilTime = Time.time + w.m_Seconds;
                    return true;
                case WaitForEndOfFrame _:
                    m_Wait = WaitKind.EndOfFrame;
                    return true;
                case WaitForFixedUpdate _:
                    m_Wait = WaitKind.FixedUpdate;
                    return true;
                case Coroutine c:
                    m_Wait = WaitKind.Until;
                    m_Ready = () => c.m_Done;
                    return true;
                case AsyncOperation op:
                    m_Wait = WaitKind.Until;
                    m_Ready = () => op.isDone;
                    return true;
                case CustomYieldInstruction cy:
                    m_Wait = WaitKind.Until;
                    m_Ready = () => !cy.keepWaiting;
                    return cy.keepWaiting;
                case IEnumerator nested:
                    m_Stack.Push(nested);
                    return false;
                default:
                    return true;
            }
        }
    }
}
