using UnityEngine;

/// <summary>
/// Zooms its object in from nothing (show, activating it) or out to nothing (hide, then
/// deactivating it at its own size) over m_Duration seconds of unscaled time.
/// </summary>
public class ZoopAnimation : MonoBehaviour
{
    public float m_Duration = 0.25f;

    private Vector3 m_FullScale;
    private bool m_Show;
    private float m_Time = -1f;

    public static void StartZoop(GameObject obj, bool show)
    {
        ZoopAnimation zoop = obj.GetComponent<ZoopAnimation>();
        if (zoop == null)
        {
            zoop = obj.AddComponent<ZoopAnimation>();
        }
        zoop.ZoopEvent(show);
    }

    public void ZoopEvent(bool show)
    {
        if (!show && !gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }

        // The size is kept from before the first zoop; a zoop in progress keeps it.
        if (m_Time < 0f)
        {
            m_FullScale = transform.localScale;
        }
        m_Show = show;
        m_Time = 0f;
        if (show)
        {
            transform.localScale = Vector3.zero;
            gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        if (m_Time < 0f)
        {
            return;
        }

        m_Time += Time.unscaledDeltaTime;
        float t = Mathf.Clamp01(m_Time / m_Duration);
        transform.localScale = m_FullScale * (m_Show ? t : 1f - t);
        if (t >= 1f)
        {
            m_Time = -1f;
            if (!m_Show)
            {
                transform.localScale = m_FullScale;
                gameObject.SetActive(false);
            }
        }
    }
}
