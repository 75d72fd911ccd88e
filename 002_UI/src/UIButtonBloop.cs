using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Bounces its button when pressed, while it and the button it takes its interactability from are
/// enabled.
/// </summary>
public class UIButtonBloop : MonoBehaviour, IPointerDownHandler
{
    public Selectable m_InheritInteractableFrom;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (enabled && (m_InheritInteractableFrom == null || m_InheritInteractableFrom.enabled))
        {
            BloopAnimation.StartBloop(gameObject);
        }
    }
}
