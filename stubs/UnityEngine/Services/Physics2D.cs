// Stands in for the engine's 2D physics: layers, bodies, joints and colliders that hold their values,
// and casts that find colliders by their bounds. Nothing moves by itself; the host reports the hits of a
// body that it puts somewhere (enter reports only, no stay or exit).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0, ["UI"] = 5 };

        // The host's part: the project's layer names.
        public static void SetLayers(Dictionary<string, int> table)
        {
            layers.Clear();
            foreach (var p in table) layers[p.Key] = p.Value;
        }

        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        public static void IgnoreLayerCollision(int layer1, int layer2) { }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var half = new Vector2(radius, radius);
            return Cast(origin, half, direction.normalized * distance, layerMask, minDepth, maxDepth);
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            float c = Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad)), s = Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad));
            var half = new Vector2(c * size.x + s * size.y, s * size.x + c * size.y) * 0.5f;
            return Cast(origin, half, direction.normalized * distance, layerMask, minDepth, maxDepth);
        }

        // The colliders of active objects on the mask's layers, at a depth (z) in range, whose bounds meet
        // the box swept from origin to origin + move.
        static RaycastHit2D[] Cast(Vector2 origin, Vector2 half, Vector2 move, int layerMask, float minDepth, float maxDepth)
        {
            Vector2 end = origin + move;
            Vector2 min = new Vector2(Mathf.Min(origin.x, end.x), Mathf.Min(origin.y, end.y)) - half;
            Vector2 max = new Vector2(Mathf.Max(origin.x, end.x), Mathf.Max(origin.y, end.y)) + half;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                float z = c.transform.position.z;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || z < minDepth || z > maxDepth
                    || !c.WorldBox(out Vector2 cmin, out Vector2 cmax) || !Meet(cmin, cmax, min, max)) continue;
                var point = new Vector2(Mathf.Clamp(origin.x, cmin.x, cmax.x), Mathf.Clamp(origin.y, cmin.y, cmax.y));
                hits.Add(new RaycastHit2D { collider = c, point = point });
            }
            return hits.ToArray();
        }

        // The host's part, as the physics engine's: the body, put where it is now, hits each collider that
        // one of its own colliders overlaps (bounds that meet, as the casts judge); both objects' scripts hear
        // OnCollisionEnter2D with the other collider. A body that is not simulated, or not active, hits
        // nothing and is hit by nothing.
        public static void ReportHits(Rigidbody2D body)
        {
            var own = body.gameObject.GetComponentsInChildren<Collider2D>();
            foreach (var mine in own)
                foreach (var other in Object.FindObjectsOfType<Collider2D>())
                {
                    // a hit can stop either body (an exploded bomb is no longer simulated)
                    Rigidbody2D otherBody = BodyOf(other);
                    if (!body.simulated || !body.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy
                        || !mine.enabled || !other.enabled || System.Array.IndexOf(own, other) >= 0
                        || (otherBody != null && !otherBody.simulated) || !mine.WorldBox(out Vector2 amin, out Vector2 amax)
                        || !other.WorldBox(out Vector2 bmin, out Vector2 bmax) || !Meet(amin, amax, bmin, bmax)) continue;
                    var point = new Vector2(Mathf.Max(amin.x, bmin.x) + Mathf.Min(amax.x, bmax.x), Mathf.Max(amin.y, bmin.y) + Mathf.Min(amax.y, bmax.y)) * 0.5f;
                    Vector2 relative = body.velocity - (otherBody != null ? otherBody.velocity : Vector2.zero);
                    mine.gameObject.Send("OnCollisionEnter2D", new Collision2D(other, point, relative));
                    other.gameObject.Send("OnCollisionEnter2D", new Collision2D(mine, point, -relative));
                }
        }

        // whether two boxes (min and max corners) meet
        static bool Meet(Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax)
            => amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y;

        static Rigidbody2D BodyOf(Collider2D collider)
        {
            for (var t = collider.transform; t != null; t = t.parent)
            {
                var body = t.GetComponent<Rigidbody2D>();
                if (body != null) return body;
            }
            return null;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        // World bounds of the shape, placed by the transform (position, rotation about z, scale).
        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.position, Vector3.zero);
                if (WorldBox(out Vector2 min, out Vector2 max))
                    b.SetMinMax(new Vector3(min.x, min.y, b.center.z), new Vector3(max.x, max.y, b.center.z));
                return b;
            }
        }

        internal abstract bool WorldBox(out Vector2 min, out Vector2 max);

        protected bool Box(IEnumerable<Vector2> localPoints, out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = -min;
            bool any = false;
            foreach (var p in localPoints)
            {
                Vector2 w = transform.TransformPoint(p + offset);
                min = new Vector2(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y));
                max = new Vector2(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y));
                any = true;
            }
            return any;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] path = new Vector2[0];

        public Vector2[] points { get => (Vector2[])path.Clone(); set => path = (Vector2[])value.Clone(); }

        internal override bool WorldBox(out Vector2 min, out Vector2 max) => Box(path, out min, out max);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool WorldBox(out Vector2 min, out Vector2 max)
        {
            Vector2 h = size * 0.5f;
            return Box(new[] { -h, h, new Vector2(h.x, -h.y), new Vector2(-h.x, h.y) }, out min, out max);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool WorldBox(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            Vector2 center = transform.TransformPoint(offset);
            min = center - new Vector2(r, r);
            max = center + new Vector2(r, r);
            return true;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;

        // An impulse changes the velocity by force / mass; a force does so over one fixed step.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!isKinematic) velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(force, mode);
        public void WakeUp() { }
    }

    public class HingeJoint2D : Behaviour
    {
        public Vector2 connectedAnchor { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Vector2 point, Vector2 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint2D { point = point, relativeVelocity = relativeVelocity } };
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider?.gameObject;
        public ContactPoint2D[] contacts { get; }
        public Vector2 relativeVelocity { get; }
    }
}
