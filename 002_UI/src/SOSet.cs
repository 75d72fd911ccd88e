/*
 * Serialized list of ScriptableObjects with fast membership tests. On first access, a hash set of
 * instance IDs is built lazily from the list and then reused. Get returns the list itself, and
 * ToString assembles its text through Core.Str.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SOSetBase
{

}

[Serializable]
public class SOSet<T> : SOSetBase where T : ScriptableObject
{
    [SerializeField] private List<T> m_Set = new List<T>();

    /// <summary>
    /// Built on first access and never rebuilt, so it reflects the list as it was then; null
    /// entries are left out.
    /// </summary>
    private HashSet<int> m_Hash = null;

    private void Initialize()
    {
        if (m_Hash == null)
        {
            m_Hash = new HashSet<int>();
            foreach (var instance in m_Set)
            {
                if (instance != null)
                {
                    m_Hash.Add(instance.GetInstanceID());
                }
            }
        }
    }

    public int Count
    {
        get
        {
            Initialize();
            return m_Set.Count;
        }
    }

    public IEnumerable<T> Get
    {
        get
        {
            Initialize();
            return m_Set;
        }
    }

    /// <summary>
    /// Compares by instance ID, so item must not be null.
    /// </summary>
    public bool Contains(T item)
    {
        Initialize();
        return m_Hash.Contains(item.GetInstanceID());
    }

    /// <summary>
    /// Every name, including the last, is followed by ", " before the closing parenthesis; null
    /// entries print as "null".
    /// </summary>
    public override string ToString()
    {
        Core.Str.Add(GetType().ToString(), "(");
        foreach (var s in m_Set)
        {
            Core.Str.Add(s == null ? "null" : s.name, ", ");
        }
        Core.Str.Add(")");
        return Core.Str.Finish();
    }
}
