// Stand-in for Unity's renderers, render textures, shader globals, gizmos and quality settings (the
// engine is not on this machine): nothing is drawn; each object keeps the state the game sets and
// reads (materials, colours, sorting, line points, global shader values, the quality level).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>The world-space box around what the renderer draws; a point at the object by default.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    /// <summary>A line through its positions; a new one holds Unity's two default points.</summary>
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.forward };

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        /// <summary>Whether the positions are in world space rather than the object's local space.</summary>
        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }

        /// <summary>Growing adds points at the origin; shrinking drops the last ones.</summary>
        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count < value)
                    m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value)
                    m_Positions.RemoveRange(Math.Max(value, 0), m_Positions.Count - Math.Max(value, 0));
            }
        }

        /// <summary>Copies the first points into the array; returns how many were copied.</summary>
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Count);
            m_Positions.CopyTo(0, positions, 0, n);
            return n;
        }

        /// <summary>Sets the first points from the array; positionCount is not changed, as in Unity.</summary>
        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++)
                m_Positions[i] = positions[i];
        }

        /// <summary>The world box around the points, widened by half the line width.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Positions.Count == 0)
                    return base.bounds;
                Bounds b = new Bounds(WorldPoint(0), Vector3.zero);
                for (int i = 1; i < m_Positions.Count; i++)
                    b.Encapsulate(WorldPoint(i));
                float w = Math.Max(m_StartWidth, m_EndWidth);
                b.size += new Vector3(w, w, w);
                return b;
            }
        }

        Vector3 WorldPoint(int i)
        {
            return m_UseWorldSpace ? m_Positions[i] : transform.TransformPoint(m_Positions[i]);
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }

    public class RenderTexture : Texture
    {
        readonly int m_Depth;
        readonly RenderTextureFormat m_Format;
        bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            m_Depth = depth;
            m_Format = format;
        }

        public int depth
        {
            get { return m_Depth; }
        }

        public RenderTextureFormat format
        {
            get { return m_Format; }
        }

        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public void Release()
        {
            m_Created = false;
        }

        public bool IsCreated()
        {
            return m_Created;
        }
    }

    /// <summary>Shaders are not compiled here; the global values the game pushes are kept and can be read back.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Texture> s_Textures = new Dictionary<string, Texture>();
        static readonly Dictionary<string, Vector4> s_Vectors = new Dictionary<string, Vector4>();
        static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();

        public static void SetGlobalTexture(string name, Texture value)
        {
            s_Textures[name] = value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_Vectors[name] = value;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_Floats[name] = value;
        }

        public static Texture GetGlobalTexture(string name)
        {
            return s_Textures.TryGetValue(name, out Texture t) ? t : null;
        }

        public static Vector4 GetGlobalVector(string name)
        {
            return s_Vectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero;
        }

        public static float GetGlobalFloat(string name)
        {
            return s_Floats.TryGetValue(name, out float f) ? f : 0f;
        }

        internal static void Reset()
        {
            s_Textures.Clear();
            s_Vectors.Clear();
            s_Floats.Clear();
        }
    }

    /// <summary>Editor drawing; nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class QualitySettings
    {
        static int s_Level;

        public static void SetQualityLevel(int index)
        {
            s_Level = index;
        }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        internal static void Reset()
        {
            s_Level = 0;
        }
    }
}
