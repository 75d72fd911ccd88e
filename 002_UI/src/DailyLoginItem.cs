/*
 * Holds the widgets of one daily-login day cell for other code to fill in. Disabling the object
 * switches its background tint component off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyLoginItem : MonoBehaviour
{
    public Image m_Icon;
    public Text m_Count;
    public GameObject m_Checkmark;
    public GameObject m_CollectedObj;
    public GameObject m_CurrentObject;
    public UITintable m_BackgroundTint;
    public Image m_Border;
    public Text m_Day;

    [HideInInspector]
    public bool m_Collected = false;

    void OnDisable()
    {
        m_BackgroundTint.enabled = false;
    }
}
