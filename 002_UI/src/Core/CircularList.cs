namespace Core
{
    /// <summary>
    /// A list of fixed capacity: index 0 is the oldest item and Count - 1 the newest. Add on a full
    /// list overwrites the oldest.
    /// </summary>
    public class CircularList<T>
    {
        private readonly T[] m_Items;
        private int m_Start;
        private int m_Count;

        public CircularList(int capacity)
        {
            m_Items = new T[capacity];
        }

        public int Count
        {
            get { return m_Count; }
        }

        public T this[int index]
        {
            get { return m_Items[(m_Start + index) % m_Items.Length]; }
            set { m_Items[(m_Start + index) % m_Items.Length] = value; }
        }

        public void Clear()
        {
            m_Start = 0;
            m_Count = 0;
        }

        public void Add(T item)
        {
            if (m_Count < m_Items.Length)
            {
                m_Items[(m_Start + m_Count) % m_Items.Length] = item;
                m_Count++;
            }
            else
            {
                m_Items[m_Start] = item;
                m_Start = (m_Start + 1) % m_Items.Length;
            }
        }
    }
}
