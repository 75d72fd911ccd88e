using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While enabled, tints the colour of its object's graphic by m_Tint; disabling gives the colour
/// back.
/// </summary>
public class UITintable : MonoBehaviour
{
    public Color m_Tint = new Color(0.6f, 0.6f, 0.6f, 1f);

    private Graphic m_Graphic;
    private Color m_Color;

    private void OnEnable()
    {
        m_Graphic = GetComponent<Graphic>();
        if (m_Graphic != null)
        {
            m_Color = m_Graphic.color;
            m_Graphic.color = m_Color * m_Tint;
        }
    }

    private void OnDisable()
    {
        if (m_Graphic != null)
        {
            m_Graphic.color = m_Color;
            m_Graphic = null;
        }
    }
}
