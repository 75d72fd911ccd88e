namespace UI
{
    using UnityEngine;

    /// <summary>
    /// Moves its object from where m_AnimateFrom is when the move starts (its own position without
    /// one) to m_AnimateTo, which it follows while it moves, over m_Duration.
    /// </summary>
    public class UITranslateToAnimationHandler : UIBaseAnimationHandler
    {
        [SerializeField] private RectTransform m_AnimateFrom;
        [SerializeField] private RectTransform m_AnimateTo;

        private Vector3 m_From;
        private bool m_Moving;

        public RectTransform GetAnimateFrom()
        {
            return m_AnimateFrom;
        }

        public void SetAnimateFrom(RectTransform animateFrom)
        {
            m_AnimateFrom = animateFrom;
        }

        public void SetAnimateTo(RectTransform animateTo)
        {
            m_AnimateTo = animateTo;
        }

        public void SetStartDelay(float delay)
        {
            m_StartDelay = delay;
        }

        protected override void OnPlay()
        {
            m_Moving = false;
        }

        protected override void Animate(float t)
        {
            if (!m_Moving)
            {
                m_From = m_AnimateFrom != null ? m_AnimateFrom.position : transform.position;
                m_Moving = true;
            }
            Vector3 to = m_AnimateTo != null ? m_AnimateTo.position : m_From;
            transform.position = Vector3.Lerp(m_From, to, t);
        }
    }
}
