/*
 * Gives a particle renderer the same parent-menu sorting offset a nested canvas gets, so the
 * effect draws relative to its menu's canvas; a missing renderer is simply left alone.
 */
using Core;
using UnityEngine;

public class SortFX : MonoBehaviour
{
  private Canvas m_RootCanvas;
  private ParticleSystemRenderer m_Particles;
  private int m_SortOrder;

  public SortFX()
  {
  }

  private void Start()
  {
    GameMenu componentInParent = this.GetComponentInParent<GameMenu>();
    if ((Object) componentInParent != (Object) null)
      this.m_RootCanvas = componentInParent.Canvas;
    if ((Object) this.m_RootCanvas == (Object) null)
    {
      Debug.LogError((object) Str.Build("SortCanvas.Start() ", this.name, " could not find GameMenu in parent"));
    }
    else
    {
      this.m_Particles = this.GetComponent<ParticleSystemRenderer>();
      if ((Object) this.m_Particles != (Object) null)
      {
        this.m_SortOrder = ((Renderer) this.m_Particles).sortingOrder;
        ((Renderer) this.m_Particles).sortingOrder = this.m_RootCanvas.sortingOrder + this.m_SortOrder;
      }
    }
  }

  private void OnEnable()
  {
    // Reapplied on every enable once Start has found the root, and built from the saved offset, so
    // repeated enables never add the root order twice.
    if ((Object) this.m_RootCanvas == (Object) null)
      return;
    if ((Object) this.m_Particles != (Object) null)
      ((Renderer) this.m_Particles).sortingOrder = this.m_RootCanvas.sortingOrder + this.m_SortOrder;
  }
}
