// Stand-in for the Unity engine: colliders (axis-aligned boxes), rigidbodies, joints, queries and the fixed-step simulation
// with trigger and collision messages. Not Unity; only the members this game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Simulates each collider as a world axis-aligned box and moves each non-kinematic body once
    /// per Step. A body's velocity comes from its queued forces, gravity and drag. The body then
    /// moves one axis at a time and stops at solid boxes. Those stops produce OnCollision messages,
    /// and a separate overlap pass produces OnTrigger messages. There is no rotation, restitution
    /// or physics material here, unlike Unity's solver.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Collider : Component
    {
        internal Bounds stepBounds;
        internal Rigidbody stepBody;

        internal Collider()
        {
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        public Bounds bounds => ComputeBounds();

        /// <summary>
        /// Any collider other than a BoxCollider is treated here as a box the size of its object's
        /// lossy scale, whereas Unity gives spheres, capsules and meshes their own shapes.
        /// </summary>
        internal virtual Bounds ComputeBounds() => Physics.BoxBounds(transform.position, transform.lossyScale * 0.5f, transform.rotation);

        internal bool Usable => !destroyed && enabled && gameObject.IsLive;

        internal override void OnAttach() => Physics.colliders.Add(this);
    }

    public class BoxCollider : Collider
    {
        internal BoxCollider()
        {
        }

        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        internal override Bounds ComputeBounds()
        {
            Transform t = transform;
            // Queries and contacts test only the axis-aligned box enclosing this rotated box, so a
            // rotated BoxCollider blocks and hits over a larger area than in Unity, which tests
            // the oriented box.
            return Physics.BoxBounds(t.TransformPoint(center), Vector3.Scale(size * 0.5f, t.lossyScale), t.rotation);
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3 accel;
        internal Vector3 deltaV;
        internal Vector3 torque;

        internal Rigidbody()
        {
        }

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;

        float InvMass => 1f / Math.Max(mass, 1e-7f);

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    accel += force * InvMass;
                    break;
                case ForceMode.Acceleration:
                    accel += force;
                    break;
                case ForceMode.Impulse:
                    deltaV += force * InvMass;
                    break;
                default:
                    deltaV += force;
                    break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);

        public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.rotation * force, mode);

        /// <summary>
        /// The position is ignored, so no torque results, whereas Unity adds the torque from the
        /// offset between the position and the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);

        // The game's one call passes a radius and no upwards modifier.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 center = transform.position;
            float dist = Vector3.Distance(center, explosionPosition);
            if (dist > explosionRadius)
            {
                return;
            }
            Vector3 dir = (center - explosionPosition).normalized;
            if (dir == Vector3.zero)
            {
                dir = Vector3.up;
            }
            AddForce(dir * (explosionForce * (1f - dist / explosionRadius)), mode);
        }

        /// <summary>
        /// The mode is ignored and Step never reads the stored torque, so bodies here never turn,
        /// unlike Unity.
        /// </summary>
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode)
        {
            torque += transform.rotation * new Vector3(x, y, z);
        }

        internal override void OnAttach() => Physics.bodies.Add(this);
    }

    /// <summary>
    /// Joints here carry no behaviour: bodies joined by a SpringJoint or HingeJoint move
    /// independently, and a hinge motor turns nothing, unlike in Unity.
    /// </summary>
    public class Joint : Component
    {
        internal Joint()
        {
        }
    }

    public class SpringJoint : Joint
    {
        internal SpringJoint()
        {
        }
    }

    public class HingeJoint : Joint
    {
        internal HingeJoint()
        {
        }

        public JointMotor motor { get; set; }
        public bool useMotor { get; set; }
    }

    public struct JointMotor
    {
        public float force { get; set; }
        public float targetVelocity { get; set; }
        public bool freeSpin { get; set; }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_Collider;

        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public class Collision
    {
        readonly Rigidbody m_Rigidbody;

        internal Collision(Collider collider, Rigidbody rigidbody)
        {
            this.collider = collider;
            m_Rigidbody = rigidbody;
        }

        public Collider collider { get; }
        public Transform transform => m_Rigidbody != null ? m_Rigidbody.transform : collider.transform;
    }

    public static class Physics
    {
        const float Skin = 1e-4f;
        const float Friction = 0.6f;

        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static Dictionary<long, Contact> triggerContacts = new Dictionary<long, Contact>();
        static Dictionary<long, Contact> collisionContacts = new Dictionary<long, Contact>();

        struct Contact
        {
            internal Collider a;
            internal Collider b;
            internal Rigidbody aBody;
            internal Rigidbody bBody;
        }

        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // World AABB of a box given by its centre, half extents and rotation.
        internal static Bounds BoxBounds(Vector3 center, Vector3 half, Quaternion rotation)
        {
            Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
            Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
            Vector3 az = rotation * new Vector3(0f, 0f, half.z);
            var e = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(center, e * 2f);
        }

        static bool Overlap(Bounds a, Bounds b, float tol)
        {
            Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
            return a0.x < b1.x - tol && a1.x > b0.x + tol && a0.y < b1.y - tol && a1.y > b0.y + tol && a0.z < b1.z - tol && a1.z > b0.z + tol;
        }

        static bool InMask(Collider c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        /// <summary>
        /// Trigger colliders are left out, so Raycast, CheckBox, CheckCapsule and BoxCast never
        /// report triggers, whereas Unity's default query settings let queries hit them.
        /// </summary>
        static IEnumerable<Collider> Solids(int layerMask)
        {
            foreach (Collider c in colliders.ToArray())
            {
                if (!c.isTrigger && c.Usable && InMask(c, layerMask))
                {
                    yield return c;
                }
            }
        }

        // Slab test; false when the origin is inside the box or the box is behind.
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
        {
            Vector3 lo = b.min, hi = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            t = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axis = i;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            if (axis < 0 || tmin < 0f)
            {
                return false;
            }
            t = tmin;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -5)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Solids(layerMask))
            {
                if (RayBox(origin, dir, c.bounds, out float t, out Vector3 n) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { m_Point = origin + dir * t, m_Normal = n, m_Collider = c };
                }
            }
            return found;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -5)
        {
            Bounds q = BoxBounds(center, halfExtents, orientation);
            foreach (Collider c in Solids(layerMask))
            {
                if (q.Intersects(c.bounds))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
        {
            foreach (Collider c in Solids(layerMask))
            {
                Bounds b = c.bounds;
                // Distance from a point on the segment to the box is convex along the segment.
                float lo = 0f, hi = 1f;
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    if (PointBoxDistance(Vector3.Lerp(start, end, m1), b) <= PointBoxDistance(Vector3.Lerp(start, end, m2), b))
                    {
                        hi = m2;
                    }
                    else
                    {
                        lo = m1;
                    }
                }
                if (PointBoxDistance(Vector3.Lerp(start, end, (lo + hi) * 0.5f), b) <= radius)
                {
                    return true;
                }
            }
            return false;
        }

        static Vector3 Closest(Vector3 p, Bounds b)
        {
            Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }

        static float PointBoxDistance(Vector3 p, Bounds b) => (p - Closest(p, b)).magnitude;

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation,
            float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            Vector3 size = BoxBounds(Vector3.zero, halfExtents, orientation).size;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Solids(layerMask))
            {
                Bounds b = c.bounds;
                var grown = new Bounds(b.center, b.size + size);
                if (RayBox(center, dir, grown, out float t, out Vector3 n) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { m_Point = Closest(center + dir * t, b), m_Normal = n, m_Collider = c };
                }
            }
            return found;
        }

        static long Key(Collider a, Collider b)
        {
            return a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
        }

        static Bounds Shift(Bounds b, int axis, float d)
        {
            Vector3 c = b.center;
            c[axis] += d;
            return new Bounds(c, b.size);
        }

        internal static void Step(float dt)
        {
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
            var active = new List<Collider>();
            var solids = new List<Collider>();
            var own = new Dictionary<Rigidbody, List<Collider>>();
            foreach (Collider c in colliders)
            {
                if (!c.Usable)
                {
                    continue;
                }
                c.stepBounds = c.bounds;
                c.stepBody = c.attachedRigidbody;
                active.Add(c);
                if (!c.isTrigger)
                {
                    solids.Add(c);
                }
                if (c.stepBody != null)
                {
                    if (!own.TryGetValue(c.stepBody, out List<Collider> list))
                    {
                        own[c.stepBody] = list = new List<Collider>();
                    }
                    list.Add(c);
                }
            }

            var collisions = new Dictionary<long, Contact>();
            foreach (Rigidbody rb in bodies.ToArray())
            {
                if (rb.destroyed || rb.isKinematic || !rb.gameObject.IsLive)
                {
                    rb.accel = rb.deltaV = Vector3.zero;
                    continue;
                }
                Vector3 v = rb.velocity + rb.deltaV + (rb.accel + (rb.useGravity ? gravity : Vector3.zero)) * dt;
                v *= Math.Max(0f, 1f - rb.drag * dt);
                rb.accel = rb.deltaV = Vector3.zero;
                own.TryGetValue(rb, out List<Collider> mine);
                mine = mine ?? new List<Collider>();
                var before = new HashSet<Collider>();
                foreach (Collider o in mine)
                {
                    if (o.isTrigger)
                    {
                        continue;
                    }
                    foreach (Collider s in solids)
                    {
                        if (s.stepBody != rb && Overlap(o.stepBounds, s.stepBounds, Skin))
                        {
                            // Moved into it by its transform: a contact, which does not block the way out.
                            before.Add(s);
                            collisions[Key(o, s)] = new Contact { a = o, b = s, aBody = rb, bBody = s.stepBody };
                        }
                    }
                }
                Vector3 removed = Vector3.zero;
                for (int axis = 0; axis < 3; axis++)
                {
                    float d = v[axis] * dt;
                    if (d == 0f)
                    {
                        continue;
                    }
                    float allowed = d;
                    var hits = new List<(Collider o, Collider s, float travel)>();
                    foreach (Collider o in mine)
                    {
                        if (o.isTrigger)
                        {
                            continue;
                        }
                        Bounds moved = Shift(o.stepBounds, axis, d);
                        foreach (Collider s in solids)
                        {
                            if (s.stepBody == rb || before.Contains(s) || !Overlap(moved, s.stepBounds, Skin))
                            {
                                continue;
                            }
                            float travel = d > 0f
                                ? Mathf.Clamp(s.stepBounds.min[axis] - o.stepBounds.max[axis], 0f, d)
                                : Mathf.Clamp(s.stepBounds.max[axis] - o.stepBounds.min[axis], d, 0f);
                            hits.Add((o, s, travel));
                            if (Math.Abs(travel) < Math.Abs(allowed))
                            {
                                allowed = travel;
                            }
                        }
                    }
                    // Hitting another dynamic body only zeroes this body's velocity on that axis
                    // and leaves the other body's velocity as it was. Unity would exchange
                    // momentum between the two by mass.
                    if (hits.Count > 0)
                    {
                        removed[axis] = v[axis];
                        v[axis] = 0f;
                        foreach (var h in hits)
                        {
                            if (Math.Abs(h.travel - allowed) < Skin)
                            {
                                collisions[Key(h.o, h.s)] = new Contact { a = h.o, b = h.s, aBody = rb, bBody = h.s.stepBody };
                            }
                        }
                    }
                    if (allowed != 0f)
                    {
                        Vector3 delta = Vector3.zero;
                        delta[axis] = allowed;
                        rb.transform.position += delta;
                        foreach (Collider o in mine)
                        {
                            o.stepBounds = Shift(o.stepBounds, axis, allowed);
                        }
                    }
                }
                // Sliding friction against the surfaces that stopped the body.
                for (int axis = 0; axis < 3; axis++)
                {
                    if (removed[axis] == 0f)
                    {
                        continue;
                    }
                    Vector3 tangent = v;
                    tangent[axis] = 0f;
                    float m = tangent.magnitude;
                    if (m > 0f)
                    {
                        float scale = Math.Max(0f, m - Friction * Math.Abs(removed[axis])) / m;
                        for (int i = 0; i < 3; i++)
                        {
                            if (i != axis)
                            {
                                v[i] *= scale;
                            }
                        }
                    }
                }
                rb.velocity = v;
            }

            foreach (var pair in collisions)
            {
                Msg msg = collisionContacts.ContainsKey(pair.Key) ? Msg.OnCollisionStay : Msg.OnCollisionEnter;
                Contact c = pair.Value;
                SendPair(msg, c.a, c.aBody, new Collision(c.b, c.bBody));
                SendPair(msg, c.b, c.bBody, new Collision(c.a, c.aBody));
            }
            // Pairs that stop touching get no OnCollisionExit message here, though Unity sends
            // one.
            collisionContacts = collisions;

            var touching = new Dictionary<long, Contact>();
            foreach (Collider t in active)
            {
                if (!t.isTrigger)
                {
                    continue;
                }
                foreach (Collider c in active)
                {
                    if (c == t || c.isTrigger && c.id < t.id)
                    {
                        continue;
                    }
                    if (t.stepBody == null && c.stepBody == null || t.stepBody != null && t.stepBody == c.stepBody)
                    {
                        continue;
                    }
                    if (Overlap(t.stepBounds, c.stepBounds, 0f))
                    {
                        touching[Key(t, c)] = new Contact { a = t, b = c, aBody = t.stepBody, bBody = c.stepBody };
                    }
                }
            }
            Dictionary<long, Contact> old = triggerContacts;
            triggerContacts = touching;
            foreach (var pair in old)
            {
                if (!touching.ContainsKey(pair.Key))
                {
                    Contact c = pair.Value;
                    SendPair(Msg.OnTriggerExit, c.a, c.aBody, c.b);
                    SendPair(Msg.OnTriggerExit, c.b, c.bBody, c.a);
                }
            }
            foreach (var pair in touching)
            {
                if (!old.ContainsKey(pair.Key))
                {
                    Contact c = pair.Value;
                    SendPair(Msg.OnTriggerEnter, c.a, c.aBody, c.b);
                    SendPair(Msg.OnTriggerEnter, c.b, c.bBody, c.a);
                }
            }
        }

        // To the scripts on the collider's object and on its rigidbody's object.
        static void SendPair(Msg msg, Collider self, Rigidbody body, object arg)
        {
            GameObject g = self.gameObject;
            Engine.SendToObject(g, msg, arg);
            if (body != null && body.gameObject != g)
            {
                Engine.SendToObject(body.gameObject, msg, arg);
            }
        }

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            triggerContacts.Clear();
            collisionContacts.Clear();
        }
    }
}
