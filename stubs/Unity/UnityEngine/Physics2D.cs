// Stand-in for the Unity engine (not Unity's code): 2D physics (Rigidbody2D, 2D colliders, ConstantForce2D, 2D trigger and
// collision messages), written from Unity's documented behaviour. Bodies integrate forces, gravity and drag in the XY plane
// in each fixed step; colliders are tested by their world bounds (circles as circles); there is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        [SerializeField] float m_Mass = 1f, m_LinearDrag, m_AngularDrag = 0.05f, m_GravityScale = 1f;
        [SerializeField] bool m_IsKinematic;
        Vector2 acceleration, velocityChange, movePosition;
        float moveRotation;
        bool moving, rotating;

        public Rigidbody2D() => Physics2D.Hook();

        public Vector2 velocity { get; set; }
        // Degrees per second about the Z axis.
        public float angularVelocity { get; set; }
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 1e-4f); }
        public float drag { get => m_LinearDrag; set => m_LinearDrag = Mathf.Max(value, 0f); }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = Mathf.Max(value, 0f); }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        // Both moves take effect in the next fixed step.
        public void MovePosition(Vector2 position) { movePosition = position; moving = true; }
        public void MoveRotation(float angle) { moveRotation = angle; rotating = true; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_IsKinematic) return;
            if (mode == ForceMode2D.Force) acceleration += force / m_Mass;
            else velocityChange += force / m_Mass;
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.TransformDirection(relativeForce), mode);

        internal void Step(float dt)
        {
            if (moving) position = movePosition;
            if (rotating) transform.rotation = Quaternion.Euler(0f, 0f, moveRotation);
            moving = rotating = false;
            Vector2 a = acceleration, dv = velocityChange;
            acceleration = velocityChange = Vector2.zero;
            if (!m_IsKinematic) // a kinematic body still moves by its velocity, untouched by forces, gravity and drag
            {
                velocity = (velocity + dv + (a + Physics2D.gravity * m_GravityScale) * dt) * (1f / (1f + m_LinearDrag * dt));
                angularVelocity *= 1f / (1f + m_AngularDrag * dt);
            }
            if (velocity != Vector2.zero) position += velocity * dt;
            if (angularVelocity != 0f) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
        }
    }

    [RequireComponent(typeof(Rigidbody2D))]
    public class ConstantForce2D : Behaviour
    {
        [SerializeField] Vector2 m_Force, m_RelativeForce;

        public Vector2 force { get => m_Force; set => m_Force = value; }
        public Vector2 relativeForce { get => m_RelativeForce; set => m_RelativeForce = value; }

        /// <summary>
        /// Only force and relativeForce are applied. Unity's ConstantForce2D also has a torque,
        /// which this stub lacks.
        /// </summary>
        internal void Apply()
        {
            var body = GetComponent<Rigidbody2D>();
            if (body == null) return;
            body.AddForce(m_Force);
            body.AddRelativeForce(m_RelativeForce);
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public Collider2D() => Physics2D.Hook();

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        // The nearest Rigidbody2D on this object or its parents.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // World axis-aligned box at the object's depth; empty when the collider is disabled or its object inactive.
        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled) return new Bounds();
                var b = WorldBounds();
                b.center = new Vector3(b.center.x, b.center.y, transform.position.z);
                return b;
            }
        }

        // Flat (z = 0) so that only X and Y count in overlap tests.
        internal virtual Bounds WorldBounds() => new Bounds((Vector2)transform.position, Vector3.zero);

        internal Vector2 WorldPoint(Vector2 local) => transform.TransformPoint(local);
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Bounds WorldBounds()
        {
            Vector2 e = m_Size * 0.5f;
            var b = new Bounds(WorldPoint(offset - e), Vector3.zero);
            b.Encapsulate((Vector3)WorldPoint(offset + e));
            b.Encapsulate((Vector3)WorldPoint(offset + new Vector2(e.x, -e.y)));
            b.Encapsulate((Vector3)WorldPoint(offset + new Vector2(-e.x, e.y)));
            return b;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal Vector2 WorldCenter => WorldPoint(offset);

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }

        internal override Bounds WorldBounds() => new Bounds((Vector3)WorldCenter, new Vector3(2f * WorldRadius, 2f * WorldRadius, 0f));
    }

    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = (Vector2[])value.Clone(); }

        internal override Bounds WorldBounds()
        {
            var b = new Bounds(WorldPoint(offset + m_Points[0]), Vector3.zero);
            foreach (var p in m_Points) b.Encapsulate((Vector3)WorldPoint(offset + p));
            return b;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody)
        {
            // One contact: the point of the other's box nearest to this collider's centre.
            contacts = new[] { new ContactPoint2D { point = other.WorldBounds().ClosestPoint(self.WorldBounds().center) } };
            otherCollider = self; otherRigidbody = selfBody; collider = other; rigidbody = otherBody;
            relativeVelocity = (otherBody != null ? otherBody.velocity : Vector2.zero) - (selfBody != null ? selfBody.velocity : Vector2.zero);
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public ContactPoint2D[] contacts { get; }
        public Rigidbody2D rigidbody { get; }
        public Rigidbody2D otherRigidbody { get; }
        public Vector2 relativeVelocity { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static readonly Dictionary<(int, int, bool), Contact<Collider2D, Rigidbody2D>> touching = new Dictionary<(int, int, bool), Contact<Collider2D, Rigidbody2D>>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        static Physics2D() => EngineLoop.FixedStep += Simulate;

        internal static void Hook() { }

        // A fresh world: default gravity, no pairs touching.
        internal static void Reset()
        {
            gravity = new Vector2(0f, -9.81f);
            touching.Clear();
        }

        static IEnumerable<Collider2D> Queried(int layerMask) => EngineLoop.LiveObjects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
            .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);

        /// <summary>The nearest collider the ray meets within distance; one that holds the origin is met at distance 0 (Unity's default).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            float nearest = distance;
            foreach (var collider in Queried(layerMask))
            {
                if (!Intersect(origin, dir, collider, out float t, out Vector2 normal) || t > nearest) continue;
                nearest = t;
                best = new RaycastHit2D { point = origin + dir * t, normal = normal, distance = t, collider = collider };
            }
            return best;
        }

        static bool Intersect(Vector2 origin, Vector2 dir, Collider2D collider, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = -dir;
            if (collider is CircleCollider2D circle)
            {
                Vector2 toCenter = circle.WorldCenter - origin;
                float r = circle.WorldRadius;
                if (toCenter.sqrMagnitude <= r * r) return true;
                float along = Vector2.Dot(toCenter, dir), d2 = toCenter.sqrMagnitude - along * along;
                if (along < 0f || d2 > r * r) return false;
                distance = along - Mathf.Sqrt(r * r - d2);
                normal = (origin + dir * distance - circle.WorldCenter).normalized;
                return true;
            }
            // Any collider but a circle is tested against its world axis-aligned box. A ray can
            // therefore hit a rotated box, or the empty corner of a diagonal edge, where Unity
            // tests the true shape and misses.
            bool hit = Physics.EnterBox(origin, dir, collider.WorldBounds(), 2, out distance, out Vector3 face);
            normal = face == Vector3.zero ? -dir : (Vector2)face;
            return hit;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        /// <summary>
        /// Colliders other than circles are measured from their world axis-aligned box, not from
        /// their true shape as in Unity.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Queried(layerMask).Where(c => c is CircleCollider2D circle
                ? (circle.WorldCenter - point).sqrMagnitude <= (circle.WorldRadius + radius) * (circle.WorldRadius + radius)
                : c.WorldBounds().SqrDistance(point) <= radius * radius).ToArray();

        /// <summary>
        /// Bodies are never pushed apart here. Overlapping colliders only raise trigger and
        /// collision messages, while Unity's solver also separates dynamic bodies and changes their
        /// velocities.
        /// </summary>
        static void Simulate()
        {
            var objects = EngineLoop.LiveObjects.Where(g => g.activeInHierarchy).ToList();
            foreach (var cf in objects.SelectMany(g => g.GetComponents<ConstantForce2D>()).Where(c => c.enabled).ToList()) cf.Apply();
            foreach (var body in objects.SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList()) body.Step(Time.fixedDeltaTime);

            var colliders = objects.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled)
                .Select(c => (c, c.WorldBounds(), c.attachedRigidbody)).ToList();
            var now = Contact<Collider2D, Rigidbody2D>.Find(colliders, c => c.isTrigger, r => r != null && !r.isKinematic, Overlap);
            Contact<Collider2D, Rigidbody2D>.Raise(touching, now, "2D", (self, selfBody, other, otherBody) => new Collision2D(self, selfBody, other, otherBody));
        }

        static bool Overlap(Collider2D a, Bounds ba, Collider2D b, Bounds bb)
        {
            if (!ba.Intersects(bb)) return false;
            var ca = a as CircleCollider2D;
            var cb = b as CircleCollider2D;
            if (ca != null && cb != null)
            {
                float r = ca.WorldRadius + cb.WorldRadius;
                return (ca.WorldCenter - cb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (ca != null) return bb.SqrDistance(ca.WorldCenter) <= ca.WorldRadius * ca.WorldRadius;
            if (cb != null) return ba.SqrDistance(cb.WorldCenter) <= cb.WorldRadius * cb.WorldRadius;
            // Two colliders that are not circles touch whenever their world axis-aligned boxes
            // overlap. Rotated boxes and edges can therefore report contacts that Unity's exact
            // shape tests would not.
            return true;
        }
    }
}
