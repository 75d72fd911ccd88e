// Stand-in for Unity's 3D physics (PhysX inside the engine, which is not on this machine): the game
// only raycasts its drawing surface, so Physics.Raycast tests the box colliders that exist; a scene
// (test or example) puts a BoxCollider where the surface is. Contacts are not simulated.

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Vector3 point
        {
            get { return m_Point; }
        }
    }

    public class Collision
    {
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>The ray parameter where a local ray enters the shape, or infinity (also from inside, as PhysX does not hit a collider from within).</summary>
        internal virtual float LocalRay(Vector3 o, Vector3 d)
        {
            return float.PositiveInfinity;
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override float LocalRay(Vector3 o, Vector3 d)
        {
            return Collider2D.RayBox(o, d, m_Center, m_Size * 0.5f, 3);
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Vector3 o = c.transform.InverseTransformPoint(ray.origin);
                float t = c.LocalRay(o, c.transform.InverseTransformPoint(ray.origin + ray.direction) - o);
                if (t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo.m_Collider = c;
                    hitInfo.m_Point = ray.origin + ray.direction * t;
                }
            }
            return hitInfo.m_Collider != null;
        }
    }
}
