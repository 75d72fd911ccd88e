/*
 * Raises the UnityEvent set in the inspector as soon as a pointer presses down on this object,
 * without waiting for release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class OnButtonDown : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
  [SerializeField]
  private UnityEvent m_Event = new UnityEvent();

  public OnButtonDown()
  {
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    this.m_Event.Invoke();
  }
}
