// Stand-in for UnityEngine's 2D physics: Physics2D, RaycastHit2D, Collider2D, BoxCollider2D, Rigidbody2D, LayerMask (Unity engine, not available here): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct LayerMask
    {
        private int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    /// <summary>
    /// This stub's Collider2D has no members, and the queries below look only at BoxCollider2D
    /// objects, whereas Unity's raycasts and overlaps also hit circle, polygon and other collider
    /// shapes.
    /// </summary>
    public class Collider2D : Behaviour
    {
    }

    // A box centred on the transform plus offset (rotated and scaled with it), size scaled by the lossy scale.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        public Bounds bounds
        {
            get
            {
                Frame(out Vector2 c, out Vector2 u, out Vector2 v, out float hx, out float hy);
                Vector3 extents = new Vector3(Math.Abs(u.x) * hx + Math.Abs(v.x) * hy, Math.Abs(u.y) * hx + Math.Abs(v.y) * hy, 0);
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), extents * 2);
            }
        }

        private void Frame(out Vector2 c, out Vector2 u, out Vector2 v, out float hx, out float hy)
        {
            Transform t = transform;
            c = t.TransformPoint(offset);
            u = Axis(t.rotation, Vector3.right);
            v = Axis(t.rotation, Vector3.up);
            Vector3 s = t.lossyScale;
            hx = Math.Abs(size.x * s.x) / 2;
            hy = Math.Abs(size.y * s.y) / 2;
        }

        private static Vector2 Axis(Quaternion q, Vector3 a)
        {
            Vector3 r = Transform.Rotate(q, a);
            float l = (float)Math.Sqrt(r.x * r.x + r.y * r.y);
            return l < 1e-6f ? (Vector2)a : new Vector2(r.x / l, r.y / l);
        }

        // Point p and direction d in the box's own axes: p[i], d[i] along u (i = 0) and v (i = 1), half sizes e[i].
        private void Local(Vector2 o, Vector2 dir, out float[] p, out float[] d, out float[] e, out Vector2 u, out Vector2 v)
        {
            Frame(out Vector2 c, out u, out v, out float hx, out float hy);
            float ox = o.x - c.x, oy = o.y - c.y;
            p = new[] { ox * u.x + oy * u.y, ox * v.x + oy * v.y };
            d = new[] { dir.x * u.x + dir.y * u.y, dir.x * v.x + dir.y * v.y };
            e = new[] { hx, hy };
        }

        // Ray against the box (slab test); a ray starting inside hits at distance 0 with normal -dir.
        internal bool Cast(Vector2 o, Vector2 dir, float max, out float dist, out Vector2 normal)
        {
            Local(o, dir, out float[] p, out float[] d, out float[] e, out Vector2 u, out Vector2 v);
            dist = 0;
            normal = -dir;
            if (Math.Abs(p[0]) <= e[0] && Math.Abs(p[1]) <= e[1]) return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(p[i]) > e[i]) return false;
                    continue;
                }
                float t1 = (-e[i] - p[i]) / d[i], t2 = (e[i] - p[i]) / d[i];
                if (Math.Min(t1, t2) > tmin)
                {
                    tmin = Math.Min(t1, t2);
                    normal = (i == 0 ? u : v) * -Math.Sign(d[i]);
                }
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            dist = tmin;
            return tmin <= tmax && tmin >= 0 && tmin <= max;
        }

        internal bool Touches(Vector2 point, float radius)
        {
            Local(point, Vector2.zero, out float[] p, out float[] d, out float[] e, out Vector2 u, out Vector2 v);
            float dx = Math.Max(Math.Abs(p[0]) - e[0], 0), dy = Math.Max(Math.Abs(p[1]) - e[1], 0);
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    // Moves its object by velocity each physics step (no gravity: no script or prefab relies on it).
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>
        /// Unlike Unity, where a dynamic body falls under gravity and is stopped by colliders, this
        /// stub only adds velocity times the fixed step to the position, so velocity never changes
        /// and bodies pass through boxes.
        /// </summary>
        static Rigidbody2D() { Host.PhysicsStep += Step; }

        private static void Step()
        {
            foreach (Rigidbody2D body in Host.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody2D>().ToList())
                if (!body.isDestroyed) body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.fixedDeltaTime);
        }
    }

    public static class Physics2D
    {
        private static int[] matrix;
        private static string matrixPath;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = default(RaycastHit2D);
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (len == 0) return best;
            Vector2 dir = direction * (1 / len);
            foreach (BoxCollider2D box in Colliders(layerMask))
                if (box.Cast(origin, dir, distance, out float t, out Vector2 n) && (!best || t < best.distance))
                    best = new RaycastHit2D { collider = box, distance = t, normal = n, point = origin + dir * t };
            return best;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(b => b.Touches(point, radius)).ToArray();
        }

        // The layers that collide with layer, from ProjectSettings/Physics2DSettings.json (all, unless a pair is ignored).
        public static int GetLayerCollisionMask(int layer)
        {
            string path = Path.Combine(Host.DataPath, "ProjectSettings", "Physics2DSettings.json");
            if (matrix == null || matrixPath != path)
            {
                matrix = Enumerable.Repeat(-1, 32).ToArray();
                matrixPath = path;
                if (File.Exists(path))
                    foreach (JsonElement pair in JsonDocument.Parse(File.ReadAllText(path)).RootElement.GetProperty("ignoredLayerPairs").EnumerateArray())
                    {
                        int a = pair[0].GetInt32(), b = pair[1].GetInt32();
                        matrix[a] &= ~(1 << b);
                        matrix[b] &= ~(1 << a);
                    }
            }
            return matrix[layer];
        }

        private static IEnumerable<BoxCollider2D> Colliders(int layerMask)
        {
            return Host.LiveObjects().Where(g => (layerMask & (1 << g.layer)) != 0 && g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<BoxCollider2D>().Where(b => b.enabled && !b.isDestroyed);
        }
    }
}
