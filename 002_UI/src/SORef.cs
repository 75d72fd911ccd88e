/*
 * Wraps a serialized ScriptableObject reference. When the reference is unset, Instance returns a
 * shared default object of type T instead of null; that default is created on first use and named
 * "None". Equality and hashing compare the referenced objects by instance ID, and two unset
 * references are equal.
 */
using System;
using UnityEngine;

[Serializable]
public class SORefBase
{

}

[Serializable]
public class SORef<T> : SORefBase where T : ScriptableObject
{
    /// <summary>
    /// Static per closed generic type, so every SORef with the same T shares this one default.
    /// </summary>
    static private T s_Default = null;

    [SerializeField]
    [SOPicker] private T m_Reference;

    public T Instance
    {
        get
        {
            if (m_Reference == null)
            {
                if (s_Default == null)
                {
                    s_Default = ScriptableObject.CreateInstance<T>();
                    s_Default.name = "None";
                    InitializeDefaultInstance(s_Default);
                }

                return s_Default;
            }

            return m_Reference;
        }
    }

    /// <summary>
    /// Called only when the shared default is first created, on whichever SORef triggered it;
    /// overrides can set up its fields.
    /// </summary>
    public virtual void InitializeDefaultInstance(T defaultInstance)
    {

    }

    public override bool Equals(object obj)
    {
        var otherRef = obj as SORef<T>;
        if (otherRef == null)
        {
            return false;
        }
        if (otherRef.m_Reference == null || m_Reference == null)
        {
            return (otherRef.m_Reference == null && m_Reference == null);
        }
        return m_Reference.GetInstanceID() == otherRef.m_Reference.GetInstanceID();
    }

    /// <summary>
    /// Unset references hash to 0, consistent with Equals treating them as equal.
    /// </summary>
    public override int GetHashCode()
    {
        return m_Reference == null ? 0 : m_Reference.GetInstanceID();
    }

    public override string ToString()
    {
        return Instance.ToString();
    }
}
