using UnityEngine;

/// <summary>
/// A level piece that animates with the level's state: LevelManager plays the first-draw animation
/// when the first line starts the level and the victory or loss animation when the level ends. A
/// replay puts the animator back to idle.
/// </summary>
public class LevelStateAnimation : LevelObject
{
    [SerializeField] private Animator m_Animator;

    public void PlayFirstDrawAnim()
    {
        m_Animator.SetTrigger("firstDraw");
    }

    public void PlayVictoryAnim()
    {
        m_Animator.SetTrigger("victory");
    }

    public void PlayLossAnim()
    {
        m_Animator.SetTrigger("loss");
    }

    public override void Reset()
    {
        m_Animator.ResetTrigger("firstDraw");
        m_Animator.ResetTrigger("victory");
        m_Animator.ResetTrigger("loss");
        m_Animator.SetTrigger("idle");

        base.Reset();
    }
}
