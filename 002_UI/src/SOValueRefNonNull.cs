/*
 * Serializable reference to an SOValue asset, tagged with SOPickerNonNull, that holds no inline
 * value. When no asset is set, Name and Value fall back to the overridable NullName and NullValue.
 * Equality, hashing and ToString all follow the referenced asset: two unset references are equal,
 * hash to 0 and print NullName.
 */
using System;
using UnityEngine;

[Serializable]
public class SOValueRefNonNullBase
{
}

[Serializable]
public class SOValueRefNonNull<T, V> : SOValueRefNonNullBase where T : SOValue<V>
{
    [SerializeField]
    [SOPickerNonNull] private T m_Reference;

    /// <summary>
    /// Overridable name reported by Name and ToString while the reference is unset.
    /// </summary>
    public virtual string NullName
    {
        get
        {
            return "NULL";
        }
    }

    /// <summary>
    /// Overridable value reported by Value while the reference is unset; the base returns
    /// default(V).
    /// </summary>
    public virtual V NullValue
    {
        get
        {
            return default(V);
        }
    }

    public string Name
    {
        get
        {
            return m_Reference != null ? m_Reference.name : NullName;
        }
    }

    public V Value
    {
        get
        {
            return m_Reference != null ? m_Reference.Value : NullValue;
        }
    }

    public bool IsNull
    {
        get
        {
            return m_Reference == null;
        }
    }

    public override bool Equals(object obj)
    {
        var otherRef = obj as SOValueRefNonNull<T, V>;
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

    public override int GetHashCode()
    {
        return m_Reference == null ? 0 : m_Reference.GetInstanceID();
    }

    public override string ToString()
    {
        return Name;
    }
}
