namespace UI
{
    using UnityEngine;

    /// <summary>
    /// Scales the object along one curve per axis; the curves keep the scale at 1 until set.
    /// </summary>
    public class UIScaleAnimation : UIAnimation
    {
        public AnimationCurve m_XScaleCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        public AnimationCurve m_YScaleCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        public AnimationCurve m_ZScaleCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

        public override void Apply(GameObject target, float t)
        {
            target.transform.localScale = new Vector3(m_XScaleCurve.Evaluate(t), m_YScaleCurve.Evaluate(t), m_ZScaleCurve.Evaluate(t));
        }
    }
}
