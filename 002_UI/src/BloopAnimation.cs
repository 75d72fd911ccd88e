using UnityEngine;

/// <summary>
/// A short bounce: the object swells to m_Scale times its size and settles back over m_Duration
/// seconds of unscaled time.
/// </summary>
public class BloopAnimation : MonoBehaviour
{
    public float m_Duration = 0.3f;
    public float m_Scale = 1.2f;

    private Vector3 m_BaseScale;
    private float m_Time = -1f;

    public static void StartBloop(GameObject obj)
    {
        BloopAnimation bloop = obj.GetComponent<BloopAnimation>();
        if (bloop == null)
        {
            bloop = obj.AddComponent<BloopAnimation>();
        }
        bloop.Bloop();
    }

    private void Bloop()
    {
        if (m_Time < 0f)
        {
            m_BaseScale = transform.localScale;
        }
        m_Time = 0f;
    }

    private void Update()
    {
        if (m_Time < 0f)
        {
            return;
        }

        m_Time += Time.unscaledDeltaTime;
        float t = Mathf.Clamp01(m_Time / m_Duration);
        // Up in the first half, back down in the second.
        float swell = 1f + (m_Scale - 1f) * (1f - Mathf.Abs(2f * t - 1f));
        transform.localScale = m_BaseScale * swell;
        if (t >= 1f)
        {
            m_Time = -1f;
        }
    }
}
