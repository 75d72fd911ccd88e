using UnityEngine;

/// <summary>
/// Carries only the m_IsMain flag, set per object in the inspector.
/// </summary>
public class SceneAnchors : MonoBehaviour
{
    public bool m_IsMain;
    void Awake()
    {
    }
}
