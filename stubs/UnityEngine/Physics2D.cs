// Stands in for Unity: 2D colliders and Physics2D; colliders hold their shape (axis-aligned, as the
// map's views stand), and the queries test points, circles, boxes and casts against the live,
// enabled colliders on the layers of the mask.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>
        /// This stub finds only a Rigidbody2D on the collider's own object. Unity also returns one
        /// found on a parent object, which the collider is attached to.
        /// </summary>
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        public Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(Center, Vector3.zero);
                foreach (Vector2 c in Corners()) b.Encapsulate(new Vector3(c.x, c.y, b.center.z));
                return b;
            }
        }
        public bool OverlapPoint(Vector2 point) => (ClosestPoint(point) - point).sqrMagnitude <= 0f;

        internal Vector3 Center => transform.TransformPoint((Vector3)offset);
        internal Vector2 Scale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
        internal virtual Vector2 ClosestPoint(Vector2 p) => Center;

        /// <summary>The corners of the shape's outline (the bounds for a circle).</summary>
        internal virtual Vector2[] Corners() => new Vector2[] { Center };

        /// <summary>Whether the shape touches the box min..max.</summary>
        internal virtual bool OverlapBox(Vector2 min, Vector2 max)
        {
            Vector2 c = new Vector2(Mathf.Clamp(Center.x, min.x, max.x), Mathf.Clamp(Center.y, min.y, max.y));
            return (ClosestPoint(c) - c).sqrMagnitude <= 0f;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        private Vector2 Half => Vector2.Scale(size, Scale) * 0.5f;

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = Center, h = Half;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        internal override Vector2[] Corners()
        {
            Vector2 c = Center, h = Half;
            return new[] { c - h, c + h };
        }

        internal override bool OverlapBox(Vector2 min, Vector2 max)
        {
            Vector2 c = Center, h = Half;
            return c.x - h.x <= max.x && c.x + h.x >= min.x && c.y - h.y <= max.y && c.y + h.y >= min.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        private float Radius => radius * Mathf.Max(Scale.x, Scale.y);

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = Center;
            Vector2 d = p - c;
            return d.magnitude <= Radius ? p : c + d.normalized * Radius;
        }

        internal override Vector2[] Corners()
        {
            Vector2 c = Center, r = new Vector2(Radius, Radius);
            return new[] { c - r, c + r };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        internal override Vector2[] Corners()
        {
            Vector2 c = Center;
            Vector2[] w = new Vector2[points.Length];
            for (int i = 0; i < w.Length; i++) w[i] = c + Vector2.Scale(points[i], Scale);
            return w;
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2[] w = Corners();
            if (w.Length == 0) return Center;
            bool inside = false;
            Vector2 best = w[0];
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
            {
                Vector2 a = w[j], b = w[i];
                if ((b.y > p.y) != (a.y > p.y) && p.x < (a.x - b.x) * (p.y - b.y) / (a.y - b.y) + b.x) inside = !inside;
                Vector2 ab = b - a;
                float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                Vector2 q = a + ab * t;
                if ((q - p).sqrMagnitude < (best - p).sqrMagnitude) best = q;
            }
            return inside ? p : best;
        }

        internal override bool OverlapBox(Vector2 min, Vector2 max)
        {
            Vector2[] w = Corners();
            foreach (Vector2 v in w)
                if (v.x >= min.x && v.x <= max.x && v.y >= min.y && v.y <= max.y) return true;
            Vector2[] box = { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };
            foreach (Vector2 v in box)
                if (OverlapPoint(v)) return true;
            // A thin polygon crossing the box with no corner inside: one of its edges passes nearer
            // to the box's centre than the box reaches.
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
                for (int k = 0; k < 4; k++)
                    if (Physics2D.Cross(w[j], w[i], box[k], box[(k + 1) % 4])) return true;
            return false;
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers { get; set; } = true;

        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, DefaultRaycastLayers);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => First(OverlapPointAll(point, layerMask));
        public static Collider2D[] OverlapPointAll(Vector2 point) => OverlapPointAll(point, DefaultRaycastLayers);
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) => OverlapCircleAll(point, 0f, layerMask);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => OverlapCircleAll(point, radius, DefaultRaycastLayers);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> r = new List<Collider2D>();
            foreach (Collider2D c in Live(layerMask))
                if ((c.ClosestPoint(point) - point).magnitude <= radius) r.Add(c);
            return r.ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius) => First(OverlapCircleAll(point, radius));
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) => OverlapAreaAll(pointA, pointB, DefaultRaycastLayers);

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
            List<Collider2D> r = new List<Collider2D>();
            foreach (Collider2D c in Live(layerMask))
                if (c.OverlapBox(min, max)) r.Add(c);
            return r.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, Mathf.Infinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => CircleCast(origin, 0f, direction, distance, layerMask);
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction) => CircleCast(origin, radius, direction, Mathf.Infinity);
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance) => CircleCast(origin, radius, direction, distance, DefaultRaycastLayers);

        /// <summary>Moves the circle along the ray by the free distance around it each step (sphere
        /// tracing), and returns the first collider it touches.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) => Cast(Live(layerMask), origin, radius, direction, distance);

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            // Each collider is cast alone, so that every one in the way is found, nearest first.
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live(DefaultRaycastLayers))
            {
                RaycastHit2D h = Cast(new List<Collider2D> { c }, origin, radius, direction, Mathf.Infinity);
                if (h) hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static RaycastHit2D Cast(List<Collider2D> live, Vector2 origin, float radius, Vector2 direction, float distance)
        {
            Vector2 dir = direction.normalized;
            float travelled = 0f;
            for (int step = 0; step < 512 && live.Count > 0 && dir != Vector2.zero; step++)
            {
                Vector2 p = origin + dir * travelled;
                Collider2D nearest = null;
                Vector2 contact = p;
                float free = float.MaxValue;
                foreach (Collider2D c in live)
                {
                    Vector2 q = c.ClosestPoint(p);
                    float d = (q - p).magnitude - radius;
                    if (d < free)
                    {
                        free = d;
                        nearest = c;
                        contact = q;
                    }
                }
                // In this stub, a cast that only passes within 1e-4 of a shape counts as a hit. A
                // cast that needs more than 512 steps to reach a shape reports none. Unity finds
                // the hit by computing it directly, with no step limit.
                if (free <= 1e-4f)
                {
                    Vector2 n = p - contact;
                    return new RaycastHit2D { collider = nearest, point = contact, normal = n == Vector2.zero ? -dir : n.normalized, distance = travelled };
                }
                travelled += free;
                if (travelled > distance) break;
            }
            return new RaycastHit2D();
        }

        /// <summary>The enabled colliders of active objects in the scenes whose layer is in the mask,
        /// nearest the camera (lowest z) first.</summary>
        private static List<Collider2D> Live(int layerMask)
        {
            List<Collider2D> r = new List<Collider2D>();
            foreach (Object o in UnityPlayer.AllObjectsOfType(typeof(Collider2D), false))
            {
                Collider2D c = (Collider2D)o;
                if (!c.isActiveAndEnabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                r.Add(c);
            }
            r.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return r;
        }

        private static Collider2D First(Collider2D[] all) => all.Length > 0 ? all[0] : null;

        /// <summary>Whether the segments a1-a2 and b1-b2 cross.</summary>
        internal static bool Cross(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            float d1 = Side(b1, b2, a1), d2 = Side(b1, b2, a2), d3 = Side(a1, a2, b1), d4 = Side(a1, a2, b2);
            return d1 * d2 < 0f && d3 * d4 < 0f;
        }

        private static float Side(Vector2 a, Vector2 b, Vector2 p) => (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
        /// <summary>
        /// Any non-empty list of names gives -1 here, so every layer is included. Unity sets only
        /// the bits of the named layers.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Length == 0 ? 0 : -1;
        /// <summary>
        /// Only "Default" is known to this stub, and every other name gives -1. Unity looks the
        /// name up among the project's layers and gives -1 only for a name that is not defined.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : -1;
    }
}
