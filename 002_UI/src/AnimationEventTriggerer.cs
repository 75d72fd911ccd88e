using UnityEngine;

/// <summary>
/// Sits on the animated object and passes its animation event on to the Triggerable that owns the
/// animation.
/// </summary>
public class AnimationEventTriggerer : MonoBehaviour
{
    public IAnimationTriggerable Triggerable { get; set; }

    /// <summary>
    /// Called by the animation event.
    /// </summary>
    public void TriggerEvent()
    {
        if (Triggerable != null)
        {
            Triggerable.TriggerEvent();
        }
    }
}
