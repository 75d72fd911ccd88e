using UnityEngine;

/// <summary>
/// The 3D globe behind the level select. It turns to face the current world and plays the world's
/// leave and enter triggers when the world changes.
/// </summary>
public class Globe : MonoBehaviour
{
    [SerializeField]
    Animator m_Animator;

    /// <summary>
    /// Degrees per second while turning to a new world.
    /// </summary>
    [SerializeField]
    float m_TurnSpeed = 180f;

    WorldData m_World;
    Quaternion m_TargetRotation = Quaternion.identity;

    /// <summary>
    /// The globe shows no world until the next ChangeWorld.
    /// </summary>
    public void OnSetup()
    {
        m_World = null;
    }

    /// <summary>
    /// jump sets the world's rotation at once; otherwise the globe turns to it over the next
    /// frames.
    /// </summary>
    public void ChangeWorld(WorldData world, bool jump)
    {
        if (m_World == world)
        {
            return;
        }

        if (m_World != null)
        {
            m_Animator.SetTrigger(m_World.LeaveTriggerName);
        }
        m_Animator.SetTrigger(world.EnterTriggerName);
        m_World = world;

        m_TargetRotation = Quaternion.Euler(world.WorldRotationVector);
        if (jump)
        {
            transform.localRotation = m_TargetRotation;
        }
    }

    void Update()
    {
        transform.localRotation = Quaternion.RotateTowards(transform.localRotation, m_TargetRotation, m_TurnSpeed * Time.deltaTime);
    }
}
