using UnityEngine;
using System;
using Core;
using Core.UI;

/// <summary>
/// Base for level pieces. LevelManager has each piece record its transform when the level starts
/// (pieces such as Mug declare their own Start), so Reset can put the piece back.
/// </summary>
public class LevelObject : MonoBehaviour
{
    /* component management */
    [SerializeField] private int m_Index;
    [SerializeField] private Transform m_Trans;
    [SerializeField] private Rigidbody2D m_Rigidbody;

    /* TRANSFORM VARIABLE CACHING */
    Vector3 m_Scale;
    Vector3 m_Rot;
    Vector3 m_Pos;

    public void CacheTransform()
    {
        if (m_Trans == null)
        {
            m_Trans = gameObject.GetComponent<Transform>();
        }

        /* cache the original values for a reset */
        m_Scale = m_Trans.localScale;
        // Rotation is cached in world space, while position and scale are cached locally.
        m_Rot = m_Trans.eulerAngles;
        m_Pos = m_Trans.localPosition;
    }

    public int Index
    {
        get { return m_Index; }
    }

    public virtual void Reset()
    {
        if (m_Trans == null)
        {
            return;
        }

        /* apply the original values */
        m_Trans.eulerAngles = m_Rot;
        m_Trans.localScale = m_Scale;
        m_Trans.localPosition = m_Pos;

        // Restoring the body's rotation and zeroing its angular velocity stops a physics body from
        // spinning on after the transform is restored.
        if (m_Rigidbody != null)
        {
            m_Rigidbody.rotation = m_Rot.z;
            m_Rigidbody.angularVelocity = 0.0f;
        }
    }
}
