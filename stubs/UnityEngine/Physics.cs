// Stand-in for the Unity engine (UnityEngine): plain physics. Gravity and forces on rigidbodies,
// box colliders as axis-aligned boxes, spheres as boxes except where a trigger asks whether they
// really touch, collision and trigger messages, raycasts.
// Not Unity's code and not PhysX: no rotation response, no friction, no bounce.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        internal Vector3 pendingAcceleration;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        /// <summary>
        /// Unlike Unity, which also adds torque when the point is off the centre of mass, this stub
        /// ignores the position and only applies the force.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            // Unlike Unity, where Acceleration mode ignores mass and torque is scaled by the
            // inertia tensor, this stub divides Force and Acceleration torque alike by mass.
            angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque / (mode == ForceMode.Impulse ? mass : 1) : torque / mass * Time.deltaTime;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        /// <summary>The world box the collider covers (rotation ignored, scale applied).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(LocalCenter), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
    }


    public class Collision
    {
        public GameObject gameObject { get { return collider.gameObject; } }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return collider.transform; } }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This stub always gives the collider's transform, whereas Unity gives the attached
        /// rigidbody's transform when there is one.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = -5;
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            touching.Clear();
        }

        private static List<Collider> Colliders()
        {
            return Host.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
        }

        private static bool Detects(Collider c)
        {
            Rigidbody body = c.attachedRigidbody;
            return body == null || body.detectCollisions;
        }

        /// <summary>One step: move the bodies, stop a moving body on a solid collider, send the messages.</summary>
        internal static void Simulate()
        {
            // As the engine's fixed step, no step while the time scale is 0.
            if (Time.timeScale == 0f) return;
            float dt = Time.deltaTime;
            List<Collider> colliders = Colliders();
            var bodies = Host.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList();
            foreach (Rigidbody body in bodies)
            {
                if (body.isKinematic) { body.pendingAcceleration = Vector3.zero; continue; }
                Vector3 acceleration = body.pendingAcceleration + (body.useGravity ? gravity : Vector3.zero);
                body.pendingAcceleration = Vector3.zero;
                body.velocity = (body.velocity + acceleration * dt) * Math.Max(0f, 1f - body.drag * dt);
                Vector3 start = body.transform.position;
                Vector3 move = body.velocity * dt;
                if (move == Vector3.zero && body.angularVelocity == Vector3.zero) continue;
                body.transform.position = start + move;
                if (body.angularVelocity != Vector3.zero)
                {
                    Vector3 w = body.angularVelocity;
                    body.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * body.transform.rotation;
                }
                if (!body.detectCollisions) continue;
                var own = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body).ToList();
                foreach (Collider mine in own)
                {
                    foreach (Collider other in colliders)
                    {
                        if (other.isTrigger || other.attachedRigidbody == body || !Detects(other)) continue;
                        // Only static colliders and kinematic bodies stop a moving body; two bodies
                        // the engine would push apart do not stop each other dead.
                        if (other.attachedRigidbody != null && !other.attachedRigidbody.isKinematic) continue;
                        Bounds a = mine.bounds, b = other.bounds;
                        if (!a.Intersects(b)) continue;
                        // Push back along the axis of least penetration and stop the motion on it.
                        Vector3 push = Separation(a, b, move);
                        body.transform.position += push;
                        Vector3 v = body.velocity;
                        if (push.x != 0) v.x = 0;
                        if (push.y != 0) v.y = 0;
                        if (push.z != 0) v.z = 0;
                        body.velocity = v;
                    }
                }
            }
            SendContacts(colliders);
        }

        private static Vector3 Separation(Bounds a, Bounds b, Vector3 move)
        {
            float dx = move.x > 0 ? b.min.x - a.max.x : move.x < 0 ? b.max.x - a.min.x : float.MaxValue;
            float dy = move.y > 0 ? b.min.y - a.max.y : move.y < 0 ? b.max.y - a.min.y : float.MaxValue;
            float dz = move.z > 0 ? b.min.z - a.max.z : move.z < 0 ? b.max.z - a.min.z : float.MaxValue;
            float ax = Math.Abs(dx), ay = Math.Abs(dy), az = Math.Abs(dz);
            if (ay <= ax && ay <= az && dy != float.MaxValue) return new Vector3(0, dy, 0);
            if (ax <= az && dx != float.MaxValue) return new Vector3(dx, 0, 0);
            if (dz != float.MaxValue) return new Vector3(0, 0, dz);
            return Vector3.zero;
        }

        private static void SendContacts(List<Collider> colliders)
        {
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    if (!Detects(a) || !Detects(b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // As in Unity, a solid pair needs a body that is not kinematic.
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    // Solid pairs touch when their faces meet; triggers need overlap, a sphere by its radius.
                    Bounds grown = ba;
                    if (!trigger) grown.extents += Vector3.one * 0.001f;
                    if (trigger ? Overlap(a, b) : grown.Intersects(bb)) now.Add((a, b));
                }
            }
            foreach (var pair in now)
            {
                bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
                bool stay = touching.Contains(pair);
                if (trigger)
                {
                    // Unity also sends OnTriggerStay on each step while a trigger pair keeps
                    // overlapping; this stub sends only enter and exit for triggers.
                    if (!stay) Notify(pair.Item1, pair.Item2, "OnTriggerEnter", true);
                }
                else if (stay) Notify(pair.Item1, pair.Item2, "OnCollisionStay", false);
                else Notify(pair.Item1, pair.Item2, "OnCollisionEnter", false);
            }
            foreach (var pair in touching)
            {
                if (now.Contains(pair) || Object.IsNull(pair.Item1) || Object.IsNull(pair.Item2)) continue;
                bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
                Notify(pair.Item1, pair.Item2, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>Whether two colliders overlap: boxes by their bounds, a sphere by its distance to the other shape.</summary>
        private static bool Overlap(Collider a, Collider b)
        {
            if (!(a is SphereCollider)) { Collider swap = a; a = b; b = swap; }
            if (!(a is SphereCollider)) return a.bounds.Intersects(b.bounds);
            Vector3 centre = a.bounds.center;
            float radius = Radius(a);
            if (b is SphereCollider) return (b.bounds.center - centre).magnitude <= radius + Radius(b);
            Bounds box = b.bounds;
            var closest = new Vector3(Mathf.Clamp(centre.x, box.min.x, box.max.x), Mathf.Clamp(centre.y, box.min.y, box.max.y), Mathf.Clamp(centre.z, box.min.z, box.max.z));
            return (closest - centre).magnitude <= radius;
        }

        /// <summary>A sphere's radius in the world: scaled by the largest of its scale's axes, as Unity does.</summary>
        private static float Radius(Collider sphere)
        {
            Vector3 e = sphere.bounds.extents;
            return Math.Max(e.x, Math.Max(e.y, e.z));
        }

        private static void Notify(Collider a, Collider b, string message, bool trigger)
        {
            Send(a, b, message, trigger);
            Send(b, a, message, trigger);
        }

        private static void Send(Collider self, Collider other, string message, bool trigger)
        {
            if (Object.IsNull(self) || Object.IsNull(other)) return;
            object arg = trigger ? other : (object)new Collision
            {
                collider = other,
                relativeVelocity = (other.attachedRigidbody?.velocity ?? Vector3.zero) - (self.attachedRigidbody?.velocity ?? Vector3.zero)
            };
            GameObject target = self.attachedRigidbody != null ? self.attachedRigidbody.gameObject : self.gameObject;
            var receivers = new List<GameObject> { self.gameObject };
            if (target != self.gameObject) receivers.Add(target);
            foreach (GameObject go in receivers)
            {
                foreach (Component c in go.components.ToArray())
                {
                    // Disabled behaviours are skipped here, whereas Unity also delivers collision
                    // and trigger messages to disabled MonoBehaviours.
                    if (c is MonoBehaviour mb && mb.enabled) Messages.Send(c, message, arg);
                }
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                // Unity raycasts hit trigger colliders by default; this stub always skips them.
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // A ray that starts inside a collider does not hit it.
                if (c.bounds.Contains(origin)) continue;
                if (RayBox(origin, dir, c.bounds, out float distance) && distance <= best)
                {
                    best = distance;
                    found = true;
                    // The normal is always the reversed ray direction here, not the normal of the
                    // face that was hit as in Unity.
                    hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, collider = c, normal = -dir };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        private static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float distance)
        {
            float tMin = 0, tMax = float.PositiveInfinity;
            distance = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = o[axis], dir = d[axis], lo = b.min[axis], hi = b.max[axis];
                if (Math.Abs(dir) < 1e-8f)
                {
                    if (origin < lo || origin > hi) return false;
                    continue;
                }
                float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }
}
