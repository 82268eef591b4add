// Stand-in for Unity's UnityEngine.Physics, RaycastHit and LayerMask (not Unity's code): queries answered from the
// live colliders' world shapes (box, sphere, capsule), honoring layer masks; rigidbodies move in the fixed step.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }

        // The hit rigidbody's transform if there is one, else the collider's.
        public Transform transform
        {
            get
            {
                if (m_Collider == null)
                {
                    return null;
                }
                Rigidbody body = m_Collider.attachedRigidbody;
                return body != null ? body.transform : m_Collider.transform;
            }
        }
    }

    [System.Serializable]
    public struct LayerMask
    {
        private static readonly string[] DefaultNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        [SerializeField] private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        /// <summary>
        /// Only the five built-in names in DefaultNames resolve, so any layer name a project
        /// defines gives -1 here, where Unity would look it up in the project's layer settings. The
        /// empty slot at index 3 is skipped, so an empty name gives -1 as well.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < DefaultNames.Length; i++)
            {
                if (DefaultNames[i].Length > 0 && DefaultNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
        private static readonly List<KeyValuePair<Collider, Collider>> _ignoredPairs = new List<KeyValuePair<Collider, Collider>>();

        public static Vector3 gravity { get; set; } = DefaultGravity;

        // Hooked when the assembly loads, so bodies move in every fixed step from the first one.
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Hook()
        {
            EngineHost.PhysicsStep += Rigidbody.SimulateAll;
            EngineHost.Resetting += Reset;
        }

        private static void Reset()
        {
            gravity = DefaultGravity;
            _ignoredPairs.Clear();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(origin, direction, 0f, maxDistance, layerMask, false), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Hits come back sorted nearest first because Cast sorts them; Unity does not promise
            // any order for RaycastAll results.
            return Cast(origin, direction, 0f, maxDistance, layerMask, false).ToArray();
        }

        // Colliders the sphere already touches at the start are hit at distance 0.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, true).ToArray();
        }

        // The capsule is swept as a row of spheres along point1-point2 (spaced a quarter radius apart);
        // each collider is hit where the first of them meets it.
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            float length = (point2 - point1).magnitude;
            // The step count is capped at 1000, so a capsule longer than 250 radii gets spheres
            // spaced more than a quarter radius apart. For example, length 10 with radius 0.01
            // wants 4000 steps but gets 1000 steps 0.01 apart, a full radius, leaving gaps that a
            // real capsule sweep would not have.
            int steps = radius > 0f ? Mathf.Min(1000, Mathf.CeilToInt(length / (radius * 0.25f))) : 0;
            Dictionary<Collider, RaycastHit> best = new Dictionary<Collider, RaycastHit>();
            List<Collider> order = new List<Collider>();
            for (int i = 0; i <= steps; i++)
            {
                Vector3 origin = steps == 0 ? point1 : Vector3.LerpUnclamped(point1, point2, (float)i / steps);
                foreach (RaycastHit hit in Cast(origin, direction, radius, maxDistance, layerMask, true))
                {
                    RaycastHit old;
                    if (!best.TryGetValue(hit.collider, out old))
                    {
                        order.Add(hit.collider);
                        best[hit.collider] = hit;
                    }
                    else if (hit.distance < old.distance)
                    {
                        best[hit.collider] = hit;
                    }
                }
            }
            RaycastHit[] result = new RaycastHit[order.Count];
            for (int i = 0; i < order.Count; i++)
            {
                result[i] = best[order[i]];
            }
            return result;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in LiveColliders(layerMask))
            {
                if (c.GetWorldShape().Distance(position) <= radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            return OverlapBox(center, halfExtents, Quaternion.identity, AllLayers);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            WorldShape box = WorldShape.Box(center, orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward, halfExtents);
            List<Collider> result = new List<Collider>();
            foreach (Collider c in LiveColliders(layerMask))
            {
                if (c.GetWorldShape().OverlapsBox(box))
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // Recorded only: there is no collision response to skip.
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            _ignoredPairs.RemoveAll(p => (p.Key == collider1 && p.Value == collider2) || (p.Key == collider2 && p.Value == collider1));
            if (ignore)
            {
                _ignoredPairs.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
            }
        }

        private static List<Collider> LiveColliders(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        // One hit per collider, sorted by distance. A raycast starting inside a collider does not hit it;
        // a sphere cast starting in touch hits it at distance 0 when includeStartOverlaps.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool includeStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude < 0.5f)
            {
                return hits;
            }
            foreach (Collider c in LiveColliders(layerMask))
            {
                WorldShape shape = c.GetWorldShape();
                float t;
                Vector3 normal;
                bool startsInside;
                if (shape.Cast(origin, dir, radius, maxDistance, out t, out normal, out startsInside))
                {
                    hits.Add(new RaycastHit(c, origin + dir * t - normal * radius, normal, t));
                }
                else if (startsInside && includeStartOverlaps)
                {
                    // A collider already touched at the start gets the closest point on its shape
                    // as the hit point here. Unity reports the zero vector as the point for such
                    // start overlaps, with the same reversed-direction normal and zero distance.
                    hits.Add(new RaycastHit(c, shape.ClosestPoint(origin), -dir, 0f));
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        private static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
    }
}
