/*
 * Runs a particle system on unscaled time: Play restarts it at zero, and each Update adds the
 * frame's unscaled delta and simulates again from the start up to that total, so the effect keeps
 * moving while the game's time scale is slowed or zero.
 */
using UnityEngine;

[RequireComponent(typeof (ParticleSystem))]
public class RealtimeFX : MonoBehaviour
{
  private ParticleSystem m_ParticleSystem;
  private float m_Time;
  private bool m_Play;

  public RealtimeFX()
  {
  }

  private void Awake()
  {
    this.m_ParticleSystem = this.GetComponent<ParticleSystem>();
  }

  private void OnDisable()
  {
    this.m_Play = false;
  }

  public void Play()
  {
    this.m_Play = true;
    this.m_Time = 0.0f;
    this.m_ParticleSystem.Simulate(this.m_Time, true, true);
  }

  private void Update()
  {
    if (!this.m_Play)
      return;
    this.m_Time += Time.unscaledDeltaTime;
    this.m_ParticleSystem.Simulate(this.m_Time, true);
  }

  /// <summary>
  /// Uses the manual stepping when the system carries a RealtimeFX, and falls back to the system's
  /// own Play otherwise.
  /// </summary>
  public static void Play(ParticleSystem system)
  {
    RealtimeFX component = ((Component) system).GetComponent<RealtimeFX>();
    if ((Object) component == (Object) null)
      system.Play();
    else
      component.Play();
  }
}
