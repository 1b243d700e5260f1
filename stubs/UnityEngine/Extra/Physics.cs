// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// Colliders, collision data, meshes and a ray test against mesh colliders; no physics simulation
// (collision and trigger messages are sent with SendMessage by whoever simulates).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        /// <summary>
        /// These are stored without checks here, whereas Unity logs an error and rejects a triangle
        /// array whose indices point past the vertices or whose length is not a multiple of three.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
    }

    // A Behaviour here (a Component in Unity) so the engine's OnEnable/OnDisable reach it.
    public class Collider : Behaviour
    {
    }

    /// <summary>
    /// Box colliders are never hit by Physics.RaycastAll in this stub, unlike Unity, where its ray
    /// tests reach every collider type.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        internal static readonly List<MeshCollider> Enabled = new List<MeshCollider>();

        static MeshCollider()
        {
            StandIn.OnReset += () => Enabled.Clear();
        }

        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// This is only stored here, and the ray test uses the mesh's triangles either way, whereas
        /// Unity tests a convex mesh collider against its convex hull.
        /// </summary>
        public bool convex { get; set; }

        void OnEnable()
        {
            if (!Enabled.Contains(this))
                Enabled.Add(this);
        }

        void OnDisable()
        {
            Enabled.Remove(this);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class Collision
    {
        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider ? collider.gameObject : null;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider ? collider.gameObject : null;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Vector2 textureCoord { get; set; }
    }

    public static class Physics
    {
        // The nearest hit of the ray on each enabled, active mesh collider's front faces, nearest
        // collider first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = ray.direction.normalized;
            foreach (MeshCollider c in Active())
            {
                Mesh mesh = c.sharedMesh;
                if (mesh == null)
                    continue;
                Vector3[] v = mesh.vertices;
                int[] t = mesh.triangles;
                Vector2[] uv = mesh.uv;
                Vector3[] w = new Vector3[v.Length];
                for (int i = 0; i < v.Length; i++)
                    w[i] = c.transform.TransformPoint(v[i]);
                var best = new RaycastHit { distance = float.PositiveInfinity };
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int a = t[i], b = t[i + 1], d = t[i + 2];
                    if (!HitTriangle(ray.origin, dir, w[a], w[b], w[d], out float dist, out float u, out float s))
                        continue;
                    if (dist > maxDistance || dist >= best.distance)
                        continue;
                    best = new RaycastHit { point = ray.origin + dir * dist, distance = dist, collider = c };
                    if (uv.Length == v.Length)
                        best.textureCoord = uv[a] * (1 - u - s) + uv[b] * u + uv[d] * s;
                }
                if (best.collider != null)
                    hits.Add(best);
            }
            // The hits are sorted by distance here, whereas Unity's RaycastAll promises no order
            // for its results.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        static List<MeshCollider> Active()
        {
            MeshCollider.Enabled.RemoveAll(c => c == null);
            return MeshCollider.Enabled.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
        }

        // Möller–Trumbore; back faces (normal along the ray) are not hit, as Unity's default.
        static bool HitTriangle(Vector3 o, Vector3 dir, Vector3 p0, Vector3 p1, Vector3 p2,
            out float dist, out float u, out float v)
        {
            dist = u = v = 0;
            Vector3 e1 = p1 - p0, e2 = p2 - p0;
            if (Vector3.Dot(Vector3.Cross(e1, e2), dir) >= 0)
                return false;
            Vector3 p = Vector3.Cross(dir, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f)
                return false;
            float inv = 1f / det;
            Vector3 s = o - p0;
            u = Vector3.Dot(s, p) * inv;
            if (u < 0 || u > 1)
                return false;
            Vector3 q = Vector3.Cross(s, e1);
            v = Vector3.Dot(dir, q) * inv;
            if (v < 0 || u + v > 1)
                return false;
            dist = Vector3.Dot(e2, q) * inv;
            return dist >= 0;
        }
    }
}
