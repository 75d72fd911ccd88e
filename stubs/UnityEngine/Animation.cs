// Stand-in for Unity's Animator and state machine behaviours (the engine is not on this machine): no
// animation plays and no transition consumes a trigger; the Animator keeps the triggers set on it so
// a test can read them, and a state machine behaviour is called by whoever stands for the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>Triggers set and not reset since (host-side: Unity would consume them in a transition).</summary>
        public readonly HashSet<string> SetTriggers = new HashSet<string>();

        /// <summary>How many times each trigger was set (host-side).</summary>
        public readonly Dictionary<string, int> TriggerCounts = new Dictionary<string, int>();

        public void SetTrigger(string name)
        {
            SetTriggers.Add(name);
            TriggerCounts.TryGetValue(name, out int count);
            TriggerCounts[name] = count + 1;
        }

        public void ResetTrigger(string name)
        {
            SetTriggers.Remove(name);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly float m_NormalizedTime;

        /// <summary>Host-side: the state's position, whole loops plus the fraction of the current one.</summary>
        public AnimatorStateInfo(float normalizedTime)
        {
            m_NormalizedTime = normalizedTime;
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
