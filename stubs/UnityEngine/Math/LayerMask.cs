// Stand-in for Unity's UnityEngine.LayerMask (the engine is not on this machine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A bit mask of layers. Layer names come from a static table holding Unity's built-in
    /// layers and the game's "Line" (17); a name not yet known is given the next free index from 8 (up to 31).
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        static readonly object s_Lock = new object();
        static readonly string[] s_Names = CreateBuiltInNames();

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The index of the named layer, assigning a new one if the name is unknown; -1 for an empty name or a full table.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Lock)
            {
                for (int i = 0; i < s_Names.Length; i++)
                {
                    if (s_Names[i] == layerName)
                    {
                        return i;
                    }
                }
                for (int i = 8; i < s_Names.Length; i++)
                {
                    if (s_Names[i] == null)
                    {
                        s_Names[i] = layerName;
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>The name of the layer, or an empty string when it has none.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32)
            {
                return string.Empty;
            }
            lock (s_Lock)
            {
                return s_Names[layer] ?? string.Empty;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException("layerNames");
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        static string[] CreateBuiltInNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            // The game's own layer: LineDrawer puts its line colliders on 17 and Mug reads it as "Line".
            names[17] = "Line";
            return names;
        }
    }
}
