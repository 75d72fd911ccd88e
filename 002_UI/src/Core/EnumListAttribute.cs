using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Marks a serialized list whose entries stand one for each value of an enum, for the inspector.
    /// </summary>
    public class EnumListAttribute : PropertyAttribute
    {
        public EnumListAttribute(Type enumType)
        {
        }
    }
}
