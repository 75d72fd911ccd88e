/*
 * Places a nested Canvas above its parent menu's canvas by adding the root canvas's sorting order
 * to the order authored on this one, and logs an error and changes nothing when no GameMenu parent
 * supplies a canvas.
 */
using Core;
using UnityEngine;

[RequireComponent(typeof (Canvas))]
public class SortCanvas : MonoBehaviour
{
  private Canvas m_RootCanvas;
  private Canvas m_Canvas;
  private int m_SortOrder;

  public SortCanvas()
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
      this.m_Canvas = this.GetComponent<Canvas>();
      // The authored order is kept as an offset, e.g. an offset of 2 under a root at 10 gives 12.
      this.m_SortOrder = this.m_Canvas.sortingOrder;
      this.m_Canvas.sortingOrder = this.m_RootCanvas.sortingOrder + this.m_SortOrder;
    }
  }

  private void OnEnable()
  {
    if ((Object) this.m_RootCanvas == (Object) null)
      return;
    this.m_Canvas.sortingOrder = this.m_RootCanvas.sortingOrder + this.m_SortOrder;
  }
}
