// Stand-in for Unity's UnityEngine.MonoBehaviour (the engine is not on this machine): coroutines and
// Invoke; the messages themselves are sent by Lifecycle and EngineHost.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableSent;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<Invocation> m_Invokes = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Messages.Send(this, methodName));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_Root == routine)
                    c.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                c.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            m_Invokes.Add(new Invocation(methodName, Time.time + time, -1f));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Any repeatRate is accepted here. A rate of zero repeats every frame, because
            // RunInvokes then moves the due time on by Time.deltaTime. A negative rate makes a
            // one-shot call. Unity instead throws a UnityException when the repeat rate is zero or
            // too small.
            m_Invokes.Add(new Invocation(methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke()
        {
            m_Invokes.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            m_Invokes.RemoveAll(i => i.m_Method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return m_Invokes.Exists(i => i.m_Method == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>Runs the due Invoke calls (scaled time, after Update, as Unity does).</summary>
        internal void RunInvokes()
        {
            foreach (Invocation inv in m_Invokes.ToArray())
            {
                if (inv.m_Due > Time.time || !m_Invokes.Contains(inv))
                    continue;
                if (inv.m_Repeat >= 0f)
                    inv.m_Due += inv.m_Repeat > 0f ? inv.m_Repeat : Time.deltaTime;
                else
                    m_Invokes.Remove(inv);
                Messages.Send(this, inv.m_Method);
                if (m_Destroyed || !isActiveAndEnabled)
                    return;
            }
        }
    }

    internal class Invocation
    {
        public readonly string m_Method;
        public float m_Due;
        public readonly float m_Repeat;

        public Invocation(string method, float due, float repeat)
        {
            m_Method = method;
            m_Due = due;
            m_Repeat = repeat;
        }
    }
}
