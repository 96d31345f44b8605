// Stand-in for the Unity engine's physics: colliders as world boxes, raycasts against them
// (nearest first) and rigidbodies that integrate forces, gravity and drag once a frame; a body on
// a hinge joint swings round its anchor.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity physics without collisions. Colliders are world-space axis-aligned boxes,
    /// raycasts sort their hits nearest first, and Step integrates each active rigidbody, turning
    /// hinged bodies about their anchor.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collider : Component
    {
        public bool enabled = true;
        protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
        /// <summary>
        /// These world bounds are the axis-aligned box around the rotated local box, so raycasts
        /// hit that box rather than the oriented box or true shape that Unity uses.
        /// </summary>
        public Bounds bounds { get { return Physics.TransformBounds(transform.localToWorldMatrix, LocalBounds); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
        protected override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        /// <summary>
        /// In this stub a sphere is tested as its enclosing cube, while Unity raycasts against the
        /// sphere itself.
        /// </summary>
        protected override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        private Vector3 force;

        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }

        internal void Step(float dt)
        {
            if (isKinematic) { force = Vector3.zero; return; }
            Vector3 accel = force + (useGravity ? Physics.gravity : Vector3.zero);
            force = Vector3.zero;
            HingeJoint hinge = GetComponent<HingeJoint>();
            if (hinge != null) { Swing(hinge, accel, dt); return; }
            velocity = (velocity + accel * dt) * Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 1e-12f)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
        }

        // A body hung on a hinge swings round the anchor like a pendulum whose mass sits at the
        // collider's centre: forces turn it, the anchor stays where it is.
        private void Swing(HingeJoint hinge, Vector3 accel, float dt)
        {
            Vector3 pivot = transform.TransformPoint(hinge.anchor);
            Vector3 axis = transform.TransformDirection(hinge.axis).normalized;
            Collider c = GetComponent<Collider>();
            Vector3 r = (c != null ? c.bounds.center : transform.position) - pivot;
            r -= axis * Vector3.Dot(r, axis);
            if (r.sqrMagnitude > 1e-8f) angularVelocity += Vector3.Cross(r, accel) / r.sqrMagnitude * dt;
            angularVelocity = axis * Vector3.Dot(angularVelocity, axis) * Mathf.Clamp01(1f - (drag + angularDrag) * dt);
            velocity = Vector3.Cross(angularVelocity, r);
            transform.RotateAround(pivot, axis, Vector3.Dot(angularVelocity, axis) * dt * Mathf.Rad2Deg);
        }
    }

    /// <summary>Holds its rigidbody at a point (local anchor) so that it can only turn round the axis.</summary>
    public class HingeJoint : Component
    {
        public Vector3 anchor;
        public Vector3 axis = Vector3.forward;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static Bounds TransformBounds(Matrix4x4 m, Bounds local)
        {
            Bounds b = new Bounds(m.MultiplyPoint3x4(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++) b.Encapsulate(m.MultiplyPoint3x4(local.Corner(i)));
            return b;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) r.Step(dt);
        }

        /// <summary>
        /// The default mask of -1 includes every layer, whereas Unity's default leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, -1); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, -1); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                if (c.bounds.IntersectRay(ray, out d) && d <= distance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.collider = c;
                    hit.distance = d;
                    hit.point = ray.GetPoint(d);
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hit = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
    }
}
