// Stand-in for the engine's 2D physics: bodies under gravity, box colliders, enter messages, bounce on the axis of least penetration.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        internal virtual Vector2 LocalSize => Vector2.zero;
        internal Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                return new Bounds(p, new Vector3(Mathf.Abs(LocalSize.x * s.x), Mathf.Abs(LocalSize.y * s.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalSize => size;
    }

    internal struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    internal static class Physics2D
    {
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new();

        static bool Usable(Collider2D c) => c && c.enabled && c.gameObject.Live && c.gameObject.activeInHierarchy;

        /// <summary>One fixed step: integrate the bodies, then test each body's colliders against every other collider.</summary>
        internal static void Step(float dt)
        {
            var bodies = Engine.Objects.Where(g => g.Live && g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList();
            foreach (var rb in bodies)
            {
                if (!rb.isKinematic) rb.velocity += gravity * dt;
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }
            var colliders = Engine.Objects.Where(g => g.Live && g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(Usable).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var rb in bodies)
                foreach (var a in rb.GetComponents<Collider2D>().Where(Usable))
                    foreach (var b in colliders)
                    {
                        if (b.gameObject == a.gameObject || !Usable(a) || !Usable(b)) continue;
                        var key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                        if (now.Contains(key)) continue;
                        if (!Overlap(a.bounds, b.bounds, out var pen)) continue;
                        bool trigger = a.isTrigger || b.isTrigger, known = touching.Contains(key);
                        if (!trigger && rb.isKinematic) continue; // a kinematic body reports only triggers
                        now.Add(key);
                        if (!trigger) Bounce(rb, a.bounds, b.bounds, pen);
                        if (known) continue;
                        if (trigger)
                        {
                            Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                            Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                            continue;
                        }
                        // Only enter messages are sent; Unity also sends the Stay and Exit
                        // messages for collisions and triggers, and its Collision2D also carries
                        // contacts and relative velocity.
                        Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
            // pushed-out bodies stay in touch while they rest against each other
            touching = new HashSet<(Collider2D, Collider2D)>(now.Concat(touching.Where(k => Usable(k.Item1) && Usable(k.Item2) && Overlap(Grow(k.Item1.bounds), k.Item2.bounds, out _))));
        }

        static Bounds Grow(Bounds b) => new Bounds(b.center, b.size + new Vector3(0.002f, 0.002f, 0));

        static bool Overlap(Bounds a, Bounds b, out Vector2 penetration)
        {
            penetration = new Vector2(System.MathF.Min(a.max.x, b.max.x) - System.MathF.Max(a.min.x, b.min.x), System.MathF.Min(a.max.y, b.max.y) - System.MathF.Max(a.min.y, b.min.y));
            return penetration.x > 0 && penetration.y > 0;
        }

        // Reflects the velocity on the axis of least penetration and pushes the body out along it.
        static void Bounce(Rigidbody2D rb, Bounds a, Bounds b, Vector2 pen)
        {
            // Every solid contact fully reflects the velocity, as if bounciness were 1; Unity's
            // default material has no bounciness, so the body would stop on that axis instead.
            var v = rb.velocity;
            var p = rb.transform.position;
            if (pen.x < pen.y)
            {
                float side = a.center.x < b.center.x ? -1 : 1;
                p.x += side * pen.x;
                if (v.x * side < 0) v.x = -v.x;
            }
            else
            {
                float side = a.center.y < b.center.y ? -1 : 1;
                p.y += side * pen.y;
                if (v.y * side < 0) v.y = -v.y;
            }
            rb.transform.position = p; rb.velocity = v;
        }
    }
}
