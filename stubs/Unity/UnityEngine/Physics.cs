// Stand-in for the Unity engine (not Unity's code): 3D physics (Rigidbody, colliders, ConstantForce, trigger and collision
// messages), written from Unity's documented behaviour. Bodies integrate forces, gravity and drag in each fixed step;
// colliders are tested by their world bounds (spheres as spheres); there is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step applies the enabled ConstantForces, then steps every Rigidbody on an active
    /// object by simple Euler integration, then compares this step's touching pairs with the last
    /// step's to raise Enter, Stay and Exit messages. The pairs found are kept in touching for the
    /// next step. Unity runs its PhysX solver instead, so motion and contacts here can differ from
    /// Unity's in detail.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Unity's default maxAngularVelocity is 7 radians per second and can be changed through
        /// that property. Here the cap is a fixed constant with no property to change it.
        /// </summary>
        const float MaxAngularVelocity = 7f;
        [SerializeField] float m_Mass = 1f, m_Drag, m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true, m_IsKinematic;
        Vector3 acceleration, velocityChange, angularAcceleration, angularVelocityChange, movePosition;
        Quaternion moveRotation;
        bool moving, rotating;

        public Rigidbody() => Physics.Hook();

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 1e-7f); }
        public float drag { get => m_Drag; set => m_Drag = Mathf.Max(value, 0f); }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = Mathf.Max(value, 0f); }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyConstraints constraints { get; set; }
        // Solver settings: held, the stand-in's step does not use them.
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public int solverIterations { get; set; } = 6;
        public int solverVelocityIterations { get; set; } = 1;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // Both moves take effect in the next fixed step (a dynamic body is placed there, as by setting position).
        public void MovePosition(Vector3 position) { movePosition = position; moving = true; }
        public void MoveRotation(Quaternion rot) { moveRotation = rot; rotating = true; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: acceleration += force / m_Mass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: velocityChange += force / m_Mass; break;
                default: velocityChange += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        // The inertia tensor is taken as the mass (a unit sphere's, roughly): a torque turns as a force moves.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: angularAcceleration += torque / m_Mass; break;
                case ForceMode.Acceleration: angularAcceleration += torque; break;
                case ForceMode.Impulse: angularVelocityChange += torque / m_Mass; break;
                default: angularVelocityChange += torque; break;
            }
        }

        static Vector3 Frozen(Vector3 v, int axes) => new Vector3((axes & 1) != 0 ? 0f : v.x, (axes & 2) != 0 ? 0f : v.y, (axes & 4) != 0 ? 0f : v.z);

        internal void Step(float dt)
        {
            if (moving) transform.position = movePosition;
            if (rotating) transform.rotation = moveRotation;
            moving = rotating = false;
            Vector3 a = acceleration, dv = velocityChange, angularA = angularAcceleration, angularDv = angularVelocityChange;
            acceleration = velocityChange = angularAcceleration = angularVelocityChange = Vector3.zero;
            if (m_IsKinematic) return;
            angularVelocity += angularDv + angularA * dt;
            velocity = (velocity + dv + (a + (m_UseGravity ? Physics.gravity : Vector3.zero)) * dt) * Mathf.Clamp01(1f - m_Drag * dt);
            angularVelocity = Vector3.ClampMagnitude(angularVelocity * Mathf.Clamp01(1f - m_AngularDrag * dt), MaxAngularVelocity);
            // Frozen axes keep no motion.
            velocity = Frozen(velocity, (int)constraints >> 1);
            angularVelocity = Frozen(angularVelocity, (int)constraints >> 4);
            if (velocity != Vector3.zero) transform.position += velocity * dt;
            float turn = angularVelocity.magnitude;
            if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn * dt * Mathf.Rad2Deg, angularVelocity / turn) * transform.rotation;
        }
    }

    public struct JointMotor
    {
        public float targetVelocity { get; set; }
        public float force { get; set; }
    }

    // Joints hold their values; no joint is solved.
    [RequireComponent(typeof(Rigidbody))]
    public class HingeJoint : Component
    {
        public JointMotor motor { get; set; }
        public bool useMotor { get; set; }
    }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }
    public enum JointProjectionMode { None = 0, PositionAndRotation = 1 }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public ConfigurableJointMotion xMotion { get; set; }
        public ConfigurableJointMotion yMotion { get; set; }
        public ConfigurableJointMotion zMotion { get; set; }
        public ConfigurableJointMotion angularXMotion { get; set; }
        public ConfigurableJointMotion angularYMotion { get; set; }
        public ConfigurableJointMotion angularZMotion { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public SoftJointLimit linearLimit { get; set; }
        public JointProjectionMode projectionMode { get; set; }
        public float projectionDistance { get; set; } = 0.1f;
        public float projectionAngle { get; set; } = 180f;
        public bool enableCollision { get; set; }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class ConstantForce : Behaviour
    {
        [SerializeField] Vector3 m_Force, m_RelativeForce;

        public Vector3 force { get => m_Force; set => m_Force = value; }
        public Vector3 relativeForce { get => m_RelativeForce; set => m_RelativeForce = value; }

        internal void Apply()
        {
            var body = GetComponent<Rigidbody>();
            // Unity's ConstantForce also applies torque and relativeTorque each step. This stub
            // has only the two linear forces.
            if (body == null) return;
            body.AddForce(m_Force);
            body.AddRelativeForce(m_RelativeForce);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true, m_IsTrigger;

        public Collider() => Physics.Hook();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // The nearest Rigidbody on this object or its parents.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // World axis-aligned box; empty when the collider is disabled or its object inactive.
        public Bounds bounds => m_Enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds();

        /// <summary>
        /// A collider type without its own override gets zero-size bounds at its transform's
        /// position, so queries and overlaps treat it as a point. In Unity, its bounds follow its
        /// shape.
        /// </summary>
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        internal static Bounds Enclose(IEnumerable<Vector3> points)
        {
            var list = points.ToList();
            var b = new Bounds(list[0], Vector3.zero);
            foreach (var p in list) b.Encapsulate(p);
            return b;
        }

        internal static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center, m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override Bounds WorldBounds()
        {
            Vector3 e = m_Size * 0.5f;
            return Enclose(from sx in new[] { -1f, 1f } from sy in new[] { -1f, 1f } from sz in new[] { -1f, 1f }
                           select transform.TransformPoint(m_Center + new Vector3(e.x * sx, e.y * sy, e.z * sz)));
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal Vector3 WorldCenter => transform.TransformPoint(m_Center);

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z); }
        }

        internal override Bounds WorldBounds() => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f, m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }

        // The bounds of the two end spheres: the radius scales with the larger of the two cross axes.
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale, axis = Vector3.zero;
            axis[m_Direction] = 1f;
            float r = m_Radius * MaxAbs(s[(m_Direction + 1) % 3], s[(m_Direction + 2) % 3]);
            float half = Mathf.Max(m_Height * Mathf.Abs(s[m_Direction]) * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(m_Center), d = transform.rotation * axis * half;
            var b = new Bounds(c - d, Vector3.one * (2f * r));
            b.Encapsulate(new Bounds(c + d, Vector3.one * (2f * r)));
            return b;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        internal Collision(Collider self, Collider other, Rigidbody otherBody, Vector3 relativeVelocity)
        {
            collider = other; rigidbody = otherBody; this.relativeVelocity = relativeVelocity;
            // One contact: the point of the other's box nearest to this collider's centre.
            contacts = new[] { new ContactPoint { thisCollider = self, otherCollider = other, point = other.WorldBounds().ClosestPoint(self.WorldBounds().center) } };
        }

        public ContactPoint[] contacts { get; }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
    }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    // A set of layers by bit, as the inspector's layer mask field holds it.
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin => m_Origin;
        public Vector3 direction => m_Direction;
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        static readonly Dictionary<(int, int, bool), Contact<Collider, Rigidbody>> touching = new Dictionary<(int, int, bool), Contact<Collider, Rigidbody>>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static Physics() => EngineLoop.FixedStep += Simulate;

        internal static void Hook() { }

        // A fresh world: default gravity, no pairs touching.
        internal static void Reset()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            touching.Clear();
        }

        // The enabled colliders of active objects on the mask's layers; triggers count, as with Unity's default settings.
        static IEnumerable<Collider> Queried(int layerMask) => EngineLoop.LiveObjects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
            .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        /// <summary>A sphere swept along the ray: a ray against the colliders grown by the radius.</summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray, out hitInfo, maxDistance, layerMask, radius);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest collider the ray enters within maxDistance: spheres by their radius, other shapes by their world box.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray, out hitInfo, maxDistance, layerMask, 0f);
        /// <summary>
        /// Unity's overload without a mask uses DefaultRaycastLayers, which leaves out the Ignore
        /// Raycast layer. Here ~0 hits colliders on every layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, ~0, 0f);

        static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, float grow)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (var collider in Queried(layerMask))
            {
                if (!Intersect(ray, collider, grow, out float distance, out Vector3 normal) || distance > nearest) continue;
                nearest = distance;
                hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = collider };
            }
            return hitInfo.collider != null;
        }

        static bool Intersect(Ray ray, Collider collider, float grow, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (collider is SphereCollider sphere)
            {
                Vector3 toCenter = sphere.WorldCenter - ray.origin;
                float along = Vector3.Dot(toCenter, ray.direction), r = sphere.WorldRadius + grow;
                float d2 = toCenter.sqrMagnitude - along * along;
                if (d2 > r * r) return false;
                distance = along - Mathf.Sqrt(r * r - d2);
                if (distance < 0f) return false;
                normal = (ray.GetPoint(distance) - sphere.WorldCenter).normalized;
                return true;
            }
            // Boxes and capsules are hit on their world axis-aligned box, and the normal is that
            // box's face normal. A rotated box or a capsule can therefore be hit where Unity,
            // which tests the real shape, reports a miss or another point and normal.
            Bounds box = collider.WorldBounds();
            box.size += Vector3.one * (2f * grow);
            return EnterBox(ray.origin, ray.direction, box, 3, out distance, out normal) && normal != Vector3.zero; // not from inside
        }

        // Slabs of a box on its first axes: the ray enters at the largest entry distance, through that axis' face (the normal
        // is zero when the ray starts inside).
        internal static bool EnterBox(Vector3 origin, Vector3 direction, Bounds b, int axes, out float enter, out Vector3 normal)
        {
            enter = 0f;
            normal = Vector3.zero;
            float exit = float.MaxValue;
            for (int axis = 0; axis < axes; axis++)
            {
                float o = origin[axis], d = direction[axis], lo = b.min[axis], hi = b.max[axis];
                if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; normal = Vector3.zero; normal[axis] = d > 0 ? -1f : 1f; }
                exit = Mathf.Min(exit, t2);
                if (enter > exit) return false;
            }
            return true;
        }

        /// <summary>
        /// Non-sphere colliders count when their world axis-aligned box is within the radius. Unity
        /// tests the real shape, so a rotated box or a capsule can overlap here but not in Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Queried(layerMask).Where(c => c is SphereCollider s
                ? (s.WorldCenter - position).sqrMagnitude <= (s.WorldRadius + radius) * (s.WorldRadius + radius)
                : c.WorldBounds().SqrDistance(position) <= radius * radius).ToArray();

        static void Simulate()
        {
            var objects = EngineLoop.LiveObjects.Where(g => g.activeInHierarchy).ToList();
            foreach (var cf in objects.SelectMany(g => g.GetComponents<ConstantForce>()).Where(c => c.enabled).ToList()) cf.Apply();
            foreach (var body in objects.SelectMany(g => g.GetComponents<Rigidbody>()).ToList()) body.Step(Time.fixedDeltaTime);

            var colliders = objects.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled)
                .Select(c => (c, c.WorldBounds(), c.attachedRigidbody)).ToList();
            var now = Contact<Collider, Rigidbody>.Find(colliders, c => c.isTrigger, r => r != null && !r.isKinematic, Overlap);
            Contact<Collider, Rigidbody>.Raise(touching, now, "", (self, selfBody, other, otherBody) =>
                new Collision(self, other, otherBody, (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero)));
        }

        static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            if (!ba.Intersects(bb)) return false;
            var sa = a as SphereCollider;
            var sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (sa != null) return bb.SqrDistance(sa.WorldCenter) <= sa.WorldRadius * sa.WorldRadius;
            if (sb != null) return ba.SqrDistance(sb.WorldCenter) <= sb.WorldRadius * sb.WorldRadius;
            // Two non-sphere colliders touch as soon as their world axis-aligned boxes intersect.
            // Unity tests the real shapes, so rotated boxes and capsules can raise Enter messages
            // here earlier than in Unity, or where Unity raises none.
            return true;
        }
    }

    // A touching pair of colliders, and Unity's message rules for such pairs, shared by 3D and 2D physics: Enter on the first
    // step a pair touches, Stay on each step after, Exit when it no longer touches (also when a side was disabled; none when a
    // side was destroyed, as Unity registers no exit for a destroyed collider).
    // Each side gets the message on its collider's object and on its Rigidbody's object if that is another; disabled
    // MonoBehaviours get it too, as in Unity.
    internal sealed class Contact<TC, TB> where TC : Component where TB : Component
    {
        readonly TC a, b;
        readonly TB ra, rb;
        readonly bool trigger;

        internal Contact(TC a, TB ra, TC b, TB rb, bool trigger)
        {
            if (a.GetInstanceID() > b.GetInstanceID()) { (a, b) = (b, a); (ra, rb) = (rb, ra); }
            this.a = a; this.b = b; this.ra = ra; this.rb = rb; this.trigger = trigger;
        }

        (int, int, bool) Key => (a.GetInstanceID(), b.GetInstanceID(), trigger);

        // The pairs that touch now, swept along x: one side needs a body (not the same on both sides), a collision a non-kinematic one.
        internal static List<Contact<TC, TB>> Find(List<(TC, Bounds, TB)> colliders, Func<TC, bool> isTrigger, Func<TB, bool> dynamic,
            Func<TC, Bounds, TC, Bounds, bool> overlap)
        {
            colliders.Sort((x, y) => x.Item2.min.x.CompareTo(y.Item2.min.x));
            var now = new List<Contact<TC, TB>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count && colliders[j].Item2.min.x <= colliders[i].Item2.max.x; j++)
                {
                    var (a, ba, ra) = colliders[i];
                    var (b, bb, rb) = colliders[j];
                    if (ra == rb) continue;
                    bool trigger = isTrigger(a) || isTrigger(b);
                    if (!trigger && !dynamic(ra) && !dynamic(rb)) continue;
                    if (overlap(a, ba, b, bb)) now.Add(new Contact<TC, TB>(a, ra, b, rb, trigger));
                }
            return now;
        }

        internal static void Raise(Dictionary<(int, int, bool), Contact<TC, TB>> touching, List<Contact<TC, TB>> now, string suffix, Func<TC, TB, TC, TB, object> collision)
        {
            var last = new Dictionary<(int, int, bool), Contact<TC, TB>>(touching);
            touching.Clear();
            foreach (var c in now) touching[c.Key] = c;
            foreach (var c in now) c.Raise(last.ContainsKey(c.Key) ? "Stay" : "Enter", suffix, collision);
            foreach (var c in last.Values) if (!touching.ContainsKey(c.Key) && c.a && c.b) c.Raise("Exit", suffix, collision);
        }

        void Raise(string phase, string suffix, Func<TC, TB, TC, TB, object> collision)
        {
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + suffix;
            Send(a, ra, message, trigger ? b : collision(a, ra, b, rb));
            Send(b, rb, message, trigger ? a : collision(b, rb, a, ra));
        }

        static void Send(Component self, Component body, string message, object arg)
        {
            GameObject go = self.gameObjectField, bodyObject = body is null ? null : body.gameObjectField;
            SendTo(go, message, arg);
            if (bodyObject is not null && !ReferenceEquals(bodyObject, go)) SendTo(bodyObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (mb && go.activeInHierarchy) EngineLoop.Send(mb, message, arg);
        }
    }
}
