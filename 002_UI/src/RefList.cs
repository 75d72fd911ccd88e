/*
 * A list whose removals leave null slots instead of shifting, so the indices of other items stay
 * stable. Count includes null slots, and enumeration yields them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RefList<T> : IEnumerable<T> where T : class
{
    List<T> m_List;

    public RefList(int capacity)
    {
        m_List = new List<T>(capacity);
    }

    public T this[int index]
    {
        get { return m_List[index]; }
        set { m_List[index] = value; }
    }

    public int Count
    {
        get { return m_List.Count; }
    }

    /// <summary>
    /// Example: [a, null, c] plus Add(d) gives [a, d, c].
    /// </summary>
    public void Add(T item)
    {
        // 우선 null 이 있는지 찾는다.
        for (int i = 0; i < m_List.Count; i++)
        {
            if (m_List[i] == null)
            {
                m_List[i] = item;
                return;
            }
        }

        // null 이 없다면 추가한다.
        m_List.Add(item);
    }

    public void RemoveAt(int index)
    {
        // Out-of-range indices are ignored; a valid removal leaves Count unchanged.
        if (index < 0 || m_List.Count <= index)
            return;

        // 지우더라도 리스트 자체를 지우지는 않는다.
        m_List[index] = null;
    }

    /// <summary>
    /// Unlike RemoveAt, this empties the list and resets Count to zero.
    /// </summary>
    public void Clear()
    {
        m_List.Clear();
    }

    public T GetAt(int index)
    {
        // Returns null out of range, where the indexer would throw.
        if (index < 0 || m_List.Count <= index)
            return null;

        return m_List[index];
    }

    public IEnumerator<T> GetEnumerator()
    {
        return m_List.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_List.GetEnumerator();
    }
}
