// Stand-in for the Unity engine (UnityEngine, UnityEngine.AI): plain axis-aligned box colliders,
// raycasts, trigger messages, rigidbodies and nav agents that walk straight to their destination.
// No real physics: no collisions, only what the project's scripts rely on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 p) => Math.Abs(p.x - center.x) < extents.x && Math.Abs(p.y - center.y) < extents.y && Math.Abs(p.z - center.z) < extents.z;

        public bool Intersects(Bounds b) => Math.Abs(center.x - b.center.x) <= extents.x + b.extents.x
            && Math.Abs(center.y - b.center.y) <= extents.y + b.extents.y && Math.Abs(center.z - b.center.z) <= extents.z + b.extents.z;

        /// <summary>Slab test; distance is where the ray enters the box along the normalized direction.</summary>
        public bool IntersectRay(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 d = direction.normalized;
            float near = 0, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, v = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(v[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0; return false; }
                    continue;
                }
                float a = (lo[i] - o[i]) / v[i], b = (hi[i] - o[i]) / v[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            distance = near;
            return near <= far;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal abstract Vector3 Size { get; }
        internal abstract Vector3 Center { get; }

        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(Size, transform.lossyScale) / 2;
                return new Bounds { center = transform.position + transform.TransformVector(Center), extents = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) };
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 Size => size;
        internal override Vector3 Center => center;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        public Vector3 center;
        internal override Vector3 Size => new Vector3(radius * 2, height, radius * 2);
        internal override Vector3 Center => center;
        /// <summary>Moves with no collision, but not below the ground, a flat plane at y 0.</summary>
        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            transform.position = new Vector3(p.x, Mathf.Max(p.y, 0), p.z);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, torque;
        public bool isKinematic, useGravity = true;
        public float mass = 1;
        [NonSerialized] internal Vector3 previous;
        /// <summary>
        /// The velocity changes at once by one 0.02 s step of force, whereas Unity applies a force
        /// in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force / mass * 0.02f;
        /// <summary>
        /// Torque is only summed here and never turns the body, unlike Unity, where it changes the
        /// angular velocity.
        /// </summary>
        public void AddTorque(Vector3 t) => torque += t;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        internal static HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<T> Live<T>() => Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();
        static IEnumerable<Collider> Colliders() => Live<Collider>().Where(c => c.enabled);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            float best = maxDistance;
            // Each collider is tested by its axis-aligned bounds, so a rotated box is hit anywhere
            // in the box that encloses it, unlike Unity, which tests the collider's own shape.
            foreach (Collider c in Colliders().Where(c => !c.isTrigger && (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Bounds b = c.bounds;
                if (!b.Contains(origin) && b.IntersectRay(origin, direction, out float d) && d <= best)
                {
                    best = d;
                    hit = new RaycastHit { point = origin + direction.normalized * d, collider = c };
                }
            }
            return hit.collider != null;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Live<Rigidbody>())
            {
                rb.previous = rb.transform.position;
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += Vector3.down * 9.81f * dt;
                rb.transform.position += rb.velocity * dt;
            }
            foreach (NavMeshAgent agent in Live<NavMeshAgent>().Where(a => a.enabled)) agent.Step(dt);

            List<Collider> colliders = Colliders().ToList();
            touching.RemoveWhere(p => !colliders.Contains(p.trigger) || !colliders.Contains(p.other));
            // Any trigger and any solid collider on another object get messages here, with or
            // without a Rigidbody, and only enter and exit are sent. Unity needs a Rigidbody on
            // one of the pair and also sends OnTriggerStay.
            foreach (Collider t in colliders.Where(c => c.isTrigger))
                foreach (Collider s in colliders.Where(c => !c.isTrigger && c.gameObject != t.gameObject))
                {
                    bool now = t.bounds.Intersects(s.bounds) || Swept(t, s) || Swept(s, t);
                    if (now && touching.Add((t, s))) { Message(t, s, "OnTriggerEnter"); Message(s, t, "OnTriggerEnter"); }
                    else if (!now && touching.Remove((t, s))) { Message(t, s, "OnTriggerExit"); Message(s, t, "OnTriggerExit"); }
                }
        }

        static void Message(Collider to, Collider other, string method)
        {
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed) Host.Send(b, method, other);
        }

        /// <summary>Whether a moving body's straight path this frame passed through the other box.</summary>
        static bool Swept(Collider mover, Collider other)
        {
            Rigidbody rb = mover.GetComponent<Rigidbody>();
            if (rb == null || rb.isKinematic) return false;
            Vector3 path = rb.transform.position - rb.previous;
            Bounds b = other.bounds, m = mover.bounds;
            b.extents += m.extents;
            return path.magnitude > 0 && b.IntersectRay(m.center - path, path, out float d) && d <= path.magnitude;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance, baseOffset, angularSpeed = 120, radius = 0.5f, height = 2;
        public bool isStopped;
        [NonSerialized] bool hasPath;
        [NonSerialized] Vector3 target, moving;

        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0;
        public Vector3 velocity => moving;

        public bool SetDestination(Vector3 point)
        {
            target = point;
            hasPath = true;
            return true;
        }

        /// <summary>
        /// The agent never turns to face its path and reaches full speed at once, unlike Unity's
        /// agent with its default angular speed and acceleration.
        /// </summary>
        internal void Step(float dt)
        {
            Vector3 to = target - transform.position;
            if (!hasPath || isStopped || to.magnitude <= Mathf.Max(stoppingDistance, 0.001f)) { moving = Vector3.zero; return; }
            moving = to.normalized * speed;
            transform.position += to.magnitude <= speed * dt ? to : moving * dt;
        }
    }
}
