using UnityEngine;

namespace Extensions
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Normalizes the vector in place and returns its length (see Core.Util.Normalize).
        /// </summary>
        public static float Normalize(this ref Vector3 v, bool checkZero)
        {
            return Core.Util.Normalize(ref v, checkZero);
        }
    }
}
