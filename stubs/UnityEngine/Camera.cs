// Stand-in for Unity's UnityEngine.Camera (the engine is not on this machine): nothing is drawn, but
// the projection maths is real, for a perspective or an orthographic camera looking along its
// transform's forward (+z when unrotated), over the screen or its target texture.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float k_NearClipPlane = 0.3f;

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_Depth;
        [SerializeField] RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera tagged "MainCamera" in an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        /// <summary>The vertical view angle in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        /// <summary>Half the view height in world units, for an orthographic camera.</summary>
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        float PixelWidth
        {
            get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
        }

        float PixelHeight
        {
            get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
        }

        /// <summary>Half the view's width and height at the given distance in front of the camera.</summary>
        Vector2 HalfExtents(float distance)
        {
            float halfHeight = m_Orthographic ? m_OrthographicSize : distance * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * PixelWidth / PixelHeight, halfHeight);
        }

        /// <summary>A screen point in pixels, with z the distance in front of the camera, to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((2f * position.x / PixelWidth - 1f) * half.x, (2f * position.y / PixelHeight - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world point to screen pixels, with z its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3((local.x / half.x + 1f) * 0.5f * PixelWidth, (local.y / half.y + 1f) * 0.5f * PixelHeight, local.z);
        }

        /// <summary>The ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, k_NearClipPlane));
            return new Ray(origin, m_Orthographic ? transform.forward : origin - transform.position);
        }

        /// <summary>As ScreenPointToRay, with the point given in 0..1 of the view.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            return ScreenPointToRay(new Vector3(position.x * PixelWidth, position.y * PixelHeight, position.z));
        }
    }
}
