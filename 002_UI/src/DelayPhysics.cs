/*
 * Holds the rigidbody Static from Awake until setBody restores the body type that was recorded on
 * the first Freeze. Reset freezes it again, but only in play mode.
 */
using UnityEngine;

public class DelayPhysics : LevelObject
{
    public RigidbodyType2D originalType;

    private bool m_Inited = false;

    void Awake()
    {
        Freeze();
    }

    public void Freeze()
    {
        Rigidbody2D rbody = GetComponent<Rigidbody2D>();

        if (rbody != null)
        {
            // Only the first Freeze records the type. A later Freeze would otherwise record Static
            // as the original.
            if (!m_Inited)
            {
                m_Inited = true;
                originalType = rbody.bodyType;
            }
            rbody.bodyType = RigidbodyType2D.Static;
        }
    }

    public void setBody()
    {
        Rigidbody2D rbody = GetComponent<Rigidbody2D>();

        if (rbody != null)
        {
            rbody.bodyType = originalType;
        }
    }

    public override void Reset()
    {
        if (Application.isPlaying)
        {
            Freeze();
            base.Reset();
        }
    }
}
