/*
 * Turns the assigned canvas's sorting override off once, in the first LateUpdate after Start, and
 * does nothing afterwards.
 */
using UnityEngine;

public class CanvasOrderChanger : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;

    private bool m_PostStartUpdate;

    // Start is called before the first frame update
    void Start()
    {
        m_PostStartUpdate = true;
    }

    private void LateUpdate()
    {
        if (m_PostStartUpdate)
        {
            m_Canvas.overrideSorting = false;
            m_PostStartUpdate = false;
        }
    }
}
