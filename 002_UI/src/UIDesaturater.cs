/*
 * Greys every graphic under the object, inactive ones included, and restores them later; m_Colors
 * holds each original colour between the calls, so greying twice never saves a grey over a real
 * colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Greys the graphics under it (the disabled look) and gives them back their colours.
/// </summary>
public class UIDesaturater : MonoBehaviour
{
    private readonly Dictionary<Graphic, Color> m_Colors = new Dictionary<Graphic, Color>();

    public void SetGreyscaled(bool greyscaled)
    {
        if (greyscaled)
        {
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            {
                if (!m_Colors.ContainsKey(graphic))
                {
                    Color color = graphic.color;
                    m_Colors[graphic] = color;
                    // Weighted brightness, alpha kept: pure red (1,0,0,a) becomes grey 0.299.
                    float grey = color.r * 0.299f + color.g * 0.587f + color.b * 0.114f;
                    graphic.color = new Color(grey, grey, grey, color.a);
                }
            }
        }
        else
        {
            foreach (KeyValuePair<Graphic, Color> pair in m_Colors)
            {
                // Graphics destroyed since greying compare equal to null and are skipped.
                if (pair.Key != null)
                {
                    pair.Key.color = pair.Value;
                }
            }
            m_Colors.Clear();
        }
    }
}
