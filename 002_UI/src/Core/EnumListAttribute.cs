using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Marks a serialized list whose entries are indexed by the values of an enum, for the inspector.
    /// </summary>
    public class EnumListAttribute : PropertyAttribute
    {
        public readonly Type m_EnumType;

        public EnumListAttribute(Type enumType)
        {
            m_EnumType = enumType;
        }
    }
}
