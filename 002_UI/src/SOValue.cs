/*
 * Asset holding one serialized value of type T, exposed read-only.
 */
using UnityEngine;

public class SOValue<T> : SOBase
{
    [SerializeField] private T m_Value = default(T);

    public T Value
    {
        get
        {
            return m_Value;
        }
    }
}
