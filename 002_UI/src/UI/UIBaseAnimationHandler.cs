namespace UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Plays its UIAnimation assets on its object, side by side after the start delay, in unscaled
    /// time so that menus animate while the game is paused. It ends when its own duration and the
    /// longest animation have passed. Events added at an animation's index run when that animation
    /// ends, those at -1 when the handler ends; they stay for the next plays. A handler on an inactive
    /// object plays once the object is active, and does not count as playing until then.
    /// </summary>
    public class UIBaseAnimationHandler : MonoBehaviour
    {
        public float m_Duration = 0.3f;
        public float m_StartDelay = 0f;
        public List<UIAnimation> m_Animations = new List<UIAnimation>();

        private readonly List<KeyValuePair<int, UnityAction>> m_Events = new List<KeyValuePair<int, UnityAction>>();
        private readonly HashSet<int> m_Fired = new HashSet<int>();
        private bool m_Playing;
        private float m_Time;

        /// <summary>
        /// Starts from the beginning; with playTree, the handlers under this one start too.
        /// </summary>
        public void PlayAnimation(bool playTree)
        {
            if (playTree)
            {
                foreach (UIBaseAnimationHandler handler in GetComponentsInChildren<UIBaseAnimationHandler>(true))
                {
                    if (handler != this)
                    {
                        handler.Play();
                    }
                }
            }
            Play();
        }

        public bool IsPlaying()
        {
            return m_Playing && gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Whether this handler or an active one under it is playing.
        /// </summary>
        public bool IsTreePlaying()
        {
            foreach (UIBaseAnimationHandler handler in GetComponentsInChildren<UIBaseAnimationHandler>())
            {
                if (handler.IsPlaying())
                {
                    return true;
                }
            }
            return false;
        }

        public void AddAnimationEvent(int index, UnityAction action)
        {
            if (action != null)
            {
                m_Events.Add(new KeyValuePair<int, UnityAction>(index, action));
            }
        }

        /// <summary>
        /// Ends a playing animation at once, running the events it has not run yet.
        /// </summary>
        public void ForceAllEvents()
        {
            if (m_Playing)
            {
                Advance(float.MaxValue);
            }
        }

        private void Play()
        {
            m_Playing = true;
            m_Time = 0f;
            m_Fired.Clear();
            OnPlay();
        }

        protected virtual void OnPlay()
        {
        }

        /// <summary>
        /// The handler's own motion at t, from 0 to 1 over m_Duration.
        /// </summary>
        protected virtual void Animate(float t)
        {
        }

        protected virtual void Update()
        {
            if (m_Playing)
            {
                m_Time += Time.unscaledDeltaTime;
                Advance(m_Time - m_StartDelay);
            }
        }

        private void Advance(float elapsed)
        {
            if (elapsed < 0f)
            {
                return;
            }

            float length = m_Duration;
            for (int i = 0; i < m_Animations.Count; i++)
            {
                UIAnimation anim = m_Animations[i];
                if (anim == null)
                {
                    continue;
                }
                float t = anim.m_Duration > 0f ? Mathf.Clamp01(elapsed / anim.m_Duration) : 1f;
                anim.Apply(gameObject, t);
                if (t >= 1f)
                {
                    RunEvents(i);
                }
                length = Mathf.Max(length, anim.m_Duration);
            }
            Animate(m_Duration > 0f ? Mathf.Clamp01(elapsed / m_Duration) : 1f);

            if (elapsed >= length)
            {
                // Cleared first, so an event can play the handler again.
                m_Playing = false;
                RunEvents(-1);
            }
        }

        private void RunEvents(int index)
        {
            if (!m_Fired.Add(index))
            {
                return;
            }
            foreach (KeyValuePair<int, UnityAction> animEvent in m_Events.ToArray())
            {
                if (animEvent.Key == index)
                {
                    animEvent.Value();
                }
            }
        }
    }
}
