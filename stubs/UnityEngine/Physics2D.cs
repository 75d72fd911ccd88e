// Stand-in for Unity's 2D physics (Box2D inside the engine, which is not on this machine): bodies
// keep the state the game sets, move by their velocity and by MovePosition in the fixed step, and
// raycasts and point queries test the colliders that exist (circle, box, capsule). Contacts are not
// solved: the test or example standing for the physics engine sends the collision and trigger
// messages through PhysicsHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1,
    }

    public enum CapsuleDirection2D
    {
        Vertical = 0,
        Horizontal = 1,
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] CollisionDetectionMode2D m_CollisionDetection;
        [SerializeField] PhysicsMaterial2D m_Material;
        Vector2 m_Velocity;
        float m_AngularVelocity;
        Vector2 m_Force;
        Vector2? m_MoveTarget;

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    m_Velocity = Vector2.zero;
                    m_AngularVelocity = 0f;
                }
            }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        /// <summary>The body's angle in degrees, about z.</summary>
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        /// <summary>Kept as set; gravity is not applied, as no contact would ever stop a falling body here.</summary>
        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        public CollisionDetectionMode2D collisionDetectionMode
        {
            get { return m_CollisionDetection; }
            set { m_CollisionDetection = value; }
        }

        public PhysicsMaterial2D sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        /// <summary>A continuous force, applied to the velocity in the next fixed step (ForceMode2D.Force).</summary>
        public void AddForce(Vector2 force)
        {
            m_Force += force;
        }

        /// <summary>Moves the body to the position in the next fixed step.</summary>
        public void MovePosition(Vector2 position)
        {
            m_MoveTarget = position;
        }

        internal void Simulate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static)
            {
                m_Force = Vector2.zero;
                m_MoveTarget = null;
                return;
            }
            if (m_BodyType == RigidbodyType2D.Dynamic && m_Mass > 0f)
                m_Velocity += m_Force / m_Mass * dt;
            m_Force = Vector2.zero;
            Vector3 p = transform.position;
            if (m_MoveTarget.HasValue)
            {
                transform.position = new Vector3(m_MoveTarget.Value.x, m_MoveTarget.Value.y, p.z);
                m_MoveTarget = null;
            }
            else if (m_Velocity != Vector2.zero)
            {
                transform.position = p + (Vector3)(m_Velocity * dt);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset;

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        /// <summary>The Rigidbody2D on this object or its nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        /// <summary>Whether a point in the collider's local space lies inside its shape.</summary>
        internal virtual bool LocalContains(Vector2 p)
        {
            return false;
        }

        /// <summary>The ray parameter where a local ray (origin outside) first enters the shape, or infinity.</summary>
        internal virtual float LocalRay(Vector2 o, Vector2 d)
        {
            return float.PositiveInfinity;
        }

        Vector2 ToLocal(Vector2 p)
        {
            return transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z));
        }

        internal bool Contains(Vector2 point)
        {
            return LocalContains(ToLocal(point));
        }

        /// <summary>The distance along a unit world direction to the shape: 0 from inside, infinity on a miss.</summary>
        internal float Raycast(Vector2 origin, Vector2 direction)
        {
            Vector2 o = ToLocal(origin);
            if (LocalContains(o))
                return 0f;
            Vector2 d = ToLocal(origin + direction) - o;
            if (d.sqrMagnitude == 0f)
                return float.PositiveInfinity;
            return LocalRay(o, d);
        }

        internal static bool CircleContains(Vector2 p, Vector2 c, float r)
        {
            return (p - c).sqrMagnitude <= r * r;
        }

        internal static bool BoxContains(Vector2 p, Vector2 c, Vector2 half)
        {
            return Math.Abs(p.x - c.x) <= half.x && Math.Abs(p.y - c.y) <= half.y;
        }

        internal static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 oc = o - c;
            float a = Vector2.Dot(d, d);
            float b = 2f * Vector2.Dot(oc, d);
            float cc = Vector2.Dot(oc, oc) - r * r;
            float disc = b * b - 4f * a * cc;
            if (disc < 0f)
                return float.PositiveInfinity;
            float t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        /// <summary>Where a ray enters a box (its first two axes, or all three), along the ray; infinity for a miss.</summary>
        internal static float RayBox(Vector3 o, Vector3 d, Vector3 c, Vector3 half, int axes = 2)
        {
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            for (int i = 0; i < axes; i++)
            {
                float min = c[i] - half[i], max = c[i] + half[i];
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min || o[i] > max)
                        return float.PositiveInfinity;
                    continue;
                }
                float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            return tMax >= Math.Max(tMin, 0f) && tMin >= 0f ? tMin : float.PositiveInfinity;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override bool LocalContains(Vector2 p)
        {
            return CircleContains(p, offset, m_Radius);
        }

        internal override float LocalRay(Vector2 o, Vector2 d)
        {
            return RayCircle(o, d, offset, m_Radius);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override bool LocalContains(Vector2 p)
        {
            return BoxContains(p, offset, m_Size * 0.5f);
        }

        internal override float LocalRay(Vector2 o, Vector2 d)
        {
            return RayBox(o, d, offset, m_Size * 0.5f);
        }
    }

    /// <summary>A box along the capsule's direction with a half circle at each end.</summary>
    public sealed class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(0.5f, 1f);
        [SerializeField] CapsuleDirection2D m_Direction;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public CapsuleDirection2D direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        void Parts(out Vector2 a, out Vector2 b, out float r, out Vector2 boxHalf)
        {
            bool horizontal = m_Direction == CapsuleDirection2D.Horizontal;
            r = (horizontal ? m_Size.y : m_Size.x) * 0.5f;
            float half = Math.Max(0f, (horizontal ? m_Size.x : m_Size.y) * 0.5f - r);
            Vector2 axis = horizontal ? new Vector2(half, 0f) : new Vector2(0f, half);
            a = offset - axis;
            b = offset + axis;
            boxHalf = horizontal ? new Vector2(half, r) : new Vector2(r, half);
        }

        internal override bool LocalContains(Vector2 p)
        {
            Parts(out Vector2 a, out Vector2 b, out float r, out Vector2 boxHalf);
            return CircleContains(p, a, r) || CircleContains(p, b, r) || BoxContains(p, offset, boxHalf);
        }

        internal override float LocalRay(Vector2 o, Vector2 d)
        {
            Parts(out Vector2 a, out Vector2 b, out float r, out Vector2 boxHalf);
            return Math.Min(RayBox(o, d, offset, boxHalf), Math.Min(RayCircle(o, d, a, r), RayCircle(o, d, b, r)));
        }
    }

    /// <summary>A contact as its receiver sees it: collider and rigidbody are the other side's.</summary>
    public class Collision2D
    {
        readonly Collider2D m_Collider;
        readonly Vector2 m_RelativeVelocity;

        internal Collision2D(Collider2D other, Vector2 relativeVelocity)
        {
            m_Collider = other;
            m_RelativeVelocity = relativeVelocity;
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Rigidbody2D rigidbody
        {
            get { return m_Collider.attachedRigidbody; }
        }

        /// <summary>The other body's object, or the other collider's when it has no body, as in Unity.</summary>
        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : m_Collider.gameObject; }
        }

        public Vector2 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }
    }

    public struct RaycastHit2D
    {
        Collider2D m_Collider;
        Vector2 m_Point;

        internal RaycastHit2D(Collider2D collider, Vector2 point)
        {
            m_Collider = collider;
            m_Point = point;
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Vector2 point
        {
            get { return m_Point; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public static class Physics2D
    {
        /// <summary>Every layer but Ignore Raycast, Unity's default query mask.</summary>
        const int k_DefaultRaycastLayers = ~(1 << 2);

        static IEnumerable<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                float z = c.transform.position.z;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && z >= minDepth && z <= maxDepth)
                    yield return c;
            }
        }

        /// <summary>
        /// The nearest collider along the ray; one holding the origin is hit at the origin, so a zero
        /// direction finds a collider under the point, as in Unity.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = k_DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in Candidates(layerMask, minDepth, maxDepth))
            {
                float t = c.Raycast(origin, dir);
                if (t <= distance && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D(c, origin + dir * t);
                }
            }
            return best;
        }

        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = k_DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            int count = 0;
            foreach (Collider2D c in Candidates(layerMask, minDepth, maxDepth))
            {
                if (count >= results.Length)
                    break;
                if (c.Contains(point))
                    results[count++] = c;
            }
            return count;
        }
    }

    /// <summary>
    /// The host's part of the 2D physics stand-in: the test or example standing for the physics
    /// engine reports contacts here, and each side's behaviours (on the collider's object and on its
    /// body's object) get OnCollision*2D or OnTrigger*2D, disabled ones too, as in Unity.
    /// </summary>
    public static class PhysicsHost
    {
        public enum Phase
        {
            Enter,
            Stay,
            Exit,
        }

        /// <summary>Sends OnCollisionEnter2D/Stay2D/Exit2D to both sides; the relative velocity defaults to the bodies' difference.</summary>
        public static void Collision(Collider2D a, Collider2D b, Phase phase = Phase.Enter, Vector2? relativeVelocity = null)
        {
            Vector2 rel = relativeVelocity ?? Velocity(b) - Velocity(a);
            string message = "OnCollision" + phase + "2D";
            Send(a, message, new Collision2D(b, rel));
            Send(b, message, new Collision2D(a, -rel));
        }

        /// <summary>Sends OnTriggerEnter2D/Stay2D/Exit2D to both sides, each with the other's collider.</summary>
        public static void Trigger(Collider2D a, Collider2D b, Phase phase = Phase.Enter)
        {
            string message = "OnTrigger" + phase + "2D";
            Send(a, message, b);
            Send(b, message, a);
        }

        static Vector2 Velocity(Collider2D c)
        {
            Rigidbody2D body = c.attachedRigidbody;
            return body != null ? body.velocity : Vector2.zero;
        }

        static void Send(Collider2D receiver, string message, object arg)
        {
            if (!receiver || !receiver.gameObject.activeInHierarchy)
                return;
            List<GameObject> targets = new List<GameObject> { receiver.gameObject };
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject)
                targets.Add(body.gameObject);
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                        Messages.Send(mb, message, arg);
                }
            }
        }

        /// <summary>The physics part of a fixed step: every body in an active object moves.</summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                body.Simulate(dt);
        }
    }
}
