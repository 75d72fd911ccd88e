/*
 * Serializable value field. When an SOValue asset is assigned, it returns that asset's value;
 * otherwise it returns its own inline value, which the constructor initialises from defaultValue.
 */
using System;
using UnityEngine;

[Serializable]
public class SOValueRefBase
{
}

[Serializable]
public class SOValueRef<T, V> : SOValueRefBase where T : SOValue<V>
{
    [SerializeField]
    [SOPicker] private T m_Reference;

    [SerializeField] private V m_Value = default(V);

    public SOValueRef(V defaultValue = default(V))
    {
        m_Value = defaultValue;
    }

    public V Value
    {
        get
        {
            return m_Reference != null ? m_Reference.Value : m_Value;
        }

    }
}
