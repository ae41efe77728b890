// Stand-in for the Unity engine (physics): instead of PhysX, a plain step per fixed update moves
// rigidbodies by their forces, gravity and velocity (or to their MovePosition target), lets a body that
// falls onto a static solid collider rest on its top, and sends OnTriggerEnter / OnCollisionEnter to
// both objects when two colliders start to overlap (a moving body is tested with its bounds swept over
// the step, so fast bullets do not pass through). Colliders are axis-aligned boxes and spheres;
// Raycast and OverlapSphere test those shapes on the masked layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Acceleration is not defined in this stub, unlike Unity's ForceMode, which also has it as a
    /// force over the step that ignores mass.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        /// <summary>
        /// Only the rotation freezes are defined here, unlike Unity, which also has None, the
        /// FreezePosition flags and the FreezeRotation and FreezeAll combinations, so position
        /// cannot be frozen in this stub.
        /// </summary>
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public float maxAngularVelocity = 7f;
        [NonSerialized] internal Vector3 vel, angVel, pendingDv, pendingAcc, pendingAngAcc, stepDelta;
        [NonSerialized] internal bool hasMove;
        [NonSerialized] internal Vector3 movePos;

        public Vector3 velocity { get => vel; set => vel = value; }
        public Vector3 angularVelocity { get => angVel; set => angVel = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        // The body goes there at the next step (a non-kinematic one then moves on by its velocity).
        public void MovePosition(Vector3 p) { movePos = p; hasMove = true; }

        // Applied at the next physics step, as Unity does: Force over the step, Impulse/VelocityChange at once.
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            float m = mass > 0 ? mass : 1;
            switch (mode)
            {
                case ForceMode.Force: pendingAcc += f / m; break;
                case ForceMode.Impulse: pendingDv += f / m; break;
                case ForceMode.VelocityChange: pendingDv += f; break;
            }
        }
        // Torque with a unit inertia tensor, applied over the next step.
        public void AddTorque(Vector3 t) => pendingAngAcc += t;

        internal void Integrate(float dt)
        {
            Transform tr = transform;
            Vector3 start = tr.position;
            if (isKinematic)
            {
                if (hasMove) tr.position = movePos;
            }
            else
            {
                vel += pendingDv + pendingAcc * dt;
                if (useGravity) vel += Physics.gravity * dt;
                angVel += pendingAngAcc * dt;
                if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angVel.x = 0;
                if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angVel.y = 0;
                if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angVel.z = 0;
                if (angVel.magnitude > maxAngularVelocity) angVel = angVel.normalized * maxAngularVelocity;
                tr.position = (hasMove ? movePos : start) + vel * dt;
                float w = angVel.magnitude;
                if (w > 0) tr.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angVel / w) * tr.rotation;
            }
            hasMove = false;
            pendingDv = pendingAcc = pendingAngAcc = Vector3.zero;
            stepDelta = tr.position - start;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public Vector3 center;

        // The body this collider moves with: a Rigidbody on its object or on a parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT)
                {
                    var rb = t.go.GetComponent(typeof(Rigidbody)) as Rigidbody;
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        public Bounds bounds => ComputeBounds();
        internal abstract Bounds ComputeBounds();
        internal abstract bool Raycast(Ray ray, float maxDistance, out float distance);
        internal virtual bool OverlapsSphere(Vector3 c, float r) => (bounds.ClosestPoint(c) - c).sqrMagnitude <= r * r;
        internal bool Live => enabledFlag && !destroyed && go != null && go.activeInHierarchy;
    }

    // A box: world bounds are those of its rotated, scaled corners.
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Bounds ComputeBounds()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 h = size * 0.5f;
            var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
            return b;
        }
        internal override bool Raycast(Ray ray, float maxDistance, out float distance) => Physics.RayBox(ray, ComputeBounds(), maxDistance, out distance);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal Vector3 WorldCenter => transform.localToWorldMatrix.MultiplyPoint3x4(center);
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Bounds ComputeBounds() => new Bounds(WorldCenter, Vector3.one * (2 * WorldRadius));
        internal override bool OverlapsSphere(Vector3 c, float r) => (WorldCenter - c).magnitude <= WorldRadius + r;
        internal override bool Raycast(Ray ray, float maxDistance, out float distance)
        {
            distance = 0;
            Vector3 oc = ray.origin - WorldCenter;
            float rr = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - rr * rr;
            if (c <= 0) return false;
            float disc = b * b - c;
            if (disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0 || t > maxDistance) return false;
            distance = t;
            return true;
        }
    }

    /// <summary>
    /// A Collision here carries only the other collider, unlike Unity's, which also gives contact
    /// points, relative velocity and impulse.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>
    /// This stub's hit has no normal, transform or rigidbody, all of which Unity's RaycastHit
    /// provides.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        const float Skin = 0.002f;
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void ResetState() { gravity = new Vector3(0, -9.81f, 0); contacts.Clear(); }

        static bool InMask(Collider c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        // Nearest hit on the masked layers; triggers count, as with Unity's default settings.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            foreach (Collider c in World.LiveComponents().OfType<Collider>())
            {
                if (!c.Live || !InMask(c, layerMask)) continue;
                if (c.Raycast(ray, maxDistance, out float d) && (!any || d < hitInfo.distance))
                {
                    any = true;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return any;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            World.LiveComponents().OfType<Collider>().Where(c => c.Live && InMask(c, layerMask) && c.OverlapsSphere(position, radius)).ToArray();

        // Slab test; a ray starting inside the box does not hit it, as in Unity.
        internal static bool RayBox(Ray ray, Bounds b, float maxDistance, out float distance)
        {
            distance = 0;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || tmin > maxDistance) return false;
            distance = tmin;
            return true;
        }

        static Bounds Swept(Bounds b, Vector3 delta)
        {
            if (delta == Vector3.zero) return b;
            Bounds s = b; s.Encapsulate(new Bounds(b.center - delta, b.size));
            return s;
        }

        internal static void Step(float dt)
        {
            var bodies = World.LiveComponents().OfType<Rigidbody>().Where(r => r.gameObject.activeInHierarchy).ToList();
            foreach (Rigidbody rb in bodies) rb.Integrate(dt);
            var colliders = World.LiveComponents().OfType<Collider>().Where(c => c.Live).ToList();
            var owner = colliders.ToDictionary(c => c, c => c.attachedRigidbody);

            // A dynamic body coming down onto a static (or kinematic) solid collider rests on its top.
            foreach (Collider a in colliders)
            {
                Rigidbody rb = owner[a];
                if (a.isTrigger || rb == null || rb.isKinematic) continue;
                foreach (Collider s in colliders)
                {
                    Rigidbody srb = owner[s];
                    if (s.isTrigger || s == a || (srb != null && !srb.isKinematic)) continue;
                    Bounds ab = a.bounds, sb = s.bounds;
                    if (ab.min.x >= sb.max.x || ab.max.x <= sb.min.x || ab.min.z >= sb.max.z || ab.max.z <= sb.min.z) continue;
                    float top = sb.max.y, bottom = ab.min.y;
                    if (bottom >= top || ab.max.y <= sb.min.y) continue;
                    if (bottom - rb.stepDelta.y < top - 0.01f && ab.center.y < top) continue;
                    // Penetration is resolved only by lifting the body straight up onto the
                    // collider's top, unlike PhysX, which separates bodies along any direction.
                    rb.transform.position += new Vector3(0, top - bottom, 0);
                    rb.stepDelta.y += top - bottom;
                    if (rb.vel.y < 0) rb.vel.y = 0;
                }
            }

            var events = new List<(Collider, Collider, bool)>();
            var seen = new HashSet<(Collider, Collider)>();
            var box = colliders.ToDictionary(c => c, c => { Bounds b = Swept(c.bounds, owner[c]?.stepDelta ?? Vector3.zero); b.Expand(Skin); return b; });
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = owner[a], rbb = owner[b];
                    if ((ra == null && rbb == null) || ra == rbb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ra == null || ra.isKinematic) && (rbb == null || rbb.isKinematic)) continue;
                    if (!box[a].Intersects(box[b]) || !Precise(a, b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    seen.Add(key);
                    if (!contacts.Contains(key)) events.Add((a, b, trigger));
                }
            contacts.Clear();
            contacts.UnionWith(seen);

            foreach (var (a, b, trigger) in events)
            {
                // Only enter messages are sent, with no Stay or Exit calls as Unity makes, though
                // contacts still records which pairs are touching.
                if (trigger) { Notify(a, "OnTriggerEnter", b); Notify(b, "OnTriggerEnter", a); }
                else { Notify(a, "OnCollisionEnter", new Collision { collider = b }); Notify(b, "OnCollisionEnter", new Collision { collider = a }); }
            }
        }

        // Spheres that did not move are tested exactly; everything else by (swept) bounds.
        static bool Precise(Collider a, Collider b)
        {
            bool still(Collider c) => (c.attachedRigidbody?.stepDelta ?? Vector3.zero) == Vector3.zero;
            if (a is SphereCollider sa && still(a) && still(b)) return b.OverlapsSphere(sa.WorldCenter, sa.WorldRadius + Skin);
            if (b is SphereCollider sb && still(a) && still(b)) return a.OverlapsSphere(sb.WorldCenter, sb.WorldRadius + Skin);
            return true;
        }

        // The message goes to the collider's object and, when the body sits on a parent, to the body's object too.
        static void Notify(Collider self, string message, object arg)
        {
            if (self.go == null || !self.go.activeInHierarchy) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject g in targets)
                foreach (Component c in g.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Messages.Send(mb, message, arg);
        }
    }
}
