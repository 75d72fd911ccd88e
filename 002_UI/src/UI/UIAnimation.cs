namespace UI
{
    using UnityEngine;

    /// <summary>
    /// An animation asset that a UIBaseAnimationHandler plays on its object: Apply sets the object's
    /// look at t, from 0 to 1 over m_Duration seconds.
    /// </summary>
    public abstract class UIAnimation : ScriptableObject
    {
        public float m_Duration = 0.3f;

        public abstract void Apply(GameObject target, float t);
    }
}
