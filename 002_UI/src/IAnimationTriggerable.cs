/// <summary>
/// Receives the animation event that an AnimationEventTriggerer passes on.
/// </summary>
public interface IAnimationTriggerable
{
    void TriggerEvent();
}
