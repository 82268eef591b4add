// Stand-in helper for Unity's physics queries (not Unity's code): world-space sphere, capsule and oriented box
// shapes with ray, swept-sphere, distance and box-overlap tests. Internal; Physics and the colliders use it.
using System;

namespace UnityEngine
{
    internal enum ShapeKind
    {
        Sphere,
        Capsule,
        Box
    }

    internal struct WorldShape
    {
        public ShapeKind kind;
        public Vector3 center;   // sphere and box centre
        public Vector3 a;        // capsule segment ends
        public Vector3 b;
        public float radius;     // sphere and capsule
        public Vector3 axis0;    // box unit axes
        public Vector3 axis1;
        public Vector3 axis2;
        public Vector3 half;     // box half extents along its axes

        public static WorldShape Sphere(Vector3 c, float r)
        {
            return new WorldShape { kind = ShapeKind.Sphere, center = c, radius = r };
        }

        public static WorldShape Capsule(Vector3 a, Vector3 b, float r)
        {
            return new WorldShape { kind = ShapeKind.Capsule, a = a, b = b, radius = r, center = (a + b) * 0.5f };
        }

        public static WorldShape Box(Vector3 c, Vector3 axis0, Vector3 axis1, Vector3 axis2, Vector3 half)
        {
            return new WorldShape { kind = ShapeKind.Box, center = c, axis0 = axis0, axis1 = axis1, axis2 = axis2, half = half };
        }

        public Vector3 Axis(int i)
        {
            return i == 0 ? axis0 : i == 1 ? axis1 : axis2;
        }

        // Closest point of the solid shape to p (p itself when inside).
        public Vector3 ClosestPoint(Vector3 p)
        {
            switch (kind)
            {
                case ShapeKind.Sphere:
                    return ClosestOnSphere(center, radius, p);
                case ShapeKind.Capsule:
                    return ClosestOnSphere(ShapeMath.ClosestOnSegment(a, b, p), radius, p);
                default:
                    Vector3 d = p - center;
                    Vector3 q = center;
                    for (int i = 0; i < 3; i++)
                    {
                        Vector3 u = Axis(i);
                        q += u * Mathf.Clamp(Vector3.Dot(d, u), -half[i], half[i]);
                    }
                    return q;
            }
        }

        private static Vector3 ClosestOnSphere(Vector3 c, float r, Vector3 p)
        {
            Vector3 d = p - c;
            float m = d.magnitude;
            return m <= r ? p : c + d / m * r;
        }

        public float Distance(Vector3 p)
        {
            return (p - ClosestPoint(p)).magnitude;
        }

        // Ray (unit direction) against the shape grown by inflate. Returns false when the origin starts inside
        // (startsInside tells) or nothing is hit within maxDistance.
        public bool Cast(Vector3 origin, Vector3 dir, float inflate, float maxDistance, out float t, out Vector3 normal, out bool startsInside)
        {
            t = 0f;
            normal = Vector3.zero;
            startsInside = inflate > 0f ? Distance(origin) < inflate : Inside(origin);
            if (startsInside)
            {
                return false;
            }
            bool found;
            switch (kind)
            {
                case ShapeKind.Sphere:
                    found = ShapeMath.RaySphere(origin, dir, center, radius + inflate, out t, out normal);
                    break;
                case ShapeKind.Capsule:
                    found = ShapeMath.RayCapsule(origin, dir, a, b, radius + inflate, out t, out normal);
                    break;
                default:
                    found = RayRoundedBox(origin, dir, inflate, out t, out normal);
                    break;
            }
            return found && t <= maxDistance;
        }

        // Strictly inside the solid shape.
        private bool Inside(Vector3 p)
        {
            switch (kind)
            {
                case ShapeKind.Sphere:
                    return (p - center).magnitude < radius;
                case ShapeKind.Capsule:
                    return (p - ShapeMath.ClosestOnSegment(a, b, p)).magnitude < radius;
                default:
                    Vector3 d = p - center;
                    for (int i = 0; i < 3; i++)
                    {
                        if (Math.Abs(Vector3.Dot(d, Axis(i))) >= half[i])
                        {
                            return false;
                        }
                    }
                    return true;
            }
        }

        // Box grown by r: three boxes grown along one axis each, plus the twelve edges as capsules of radius r.
        private bool RayRoundedBox(Vector3 origin, Vector3 dir, float r, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            bool found = false;
            for (int i = 0; i < 3; i++)
            {
                Vector3 h = half;
                h[i] += r;
                float ti;
                Vector3 ni;
                if ((r > 0f || i == 0) && RayBox(origin, dir, h, out ti, out ni) && ti < t)
                {
                    t = ti;
                    normal = ni;
                    found = true;
                }
            }
            if (r <= 0f)
            {
                return found;
            }
            for (int i = 0; i < 3; i++)
            {
                int j = (i + 1) % 3;
                int k = (i + 2) % 3;
                for (int sj = -1; sj <= 1; sj += 2)
                {
                    for (int sk = -1; sk <= 1; sk += 2)
                    {
                        Vector3 mid = center + Axis(j) * (half[j] * sj) + Axis(k) * (half[k] * sk);
                        Vector3 e = Axis(i) * half[i];
                        float ti;
                        Vector3 ni;
                        if (ShapeMath.RayCapsule(origin, dir, mid - e, mid + e, r, out ti, out ni) && ti < t)
                        {
                            t = ti;
                            normal = ni;
                            found = true;
                        }
                    }
                }
            }
            return found;
        }

        private bool RayBox(Vector3 origin, Vector3 dir, Vector3 h, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            Vector3 d = origin - center;
            for (int i = 0; i < 3; i++)
            {
                Vector3 u = Axis(i);
                float lo = Vector3.Dot(d, u);
                float ld = Vector3.Dot(dir, u);
                if (Math.Abs(ld) < 1e-9f)
                {
                    if (Math.Abs(lo) > h[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h[i] - lo) / ld;
                float t2 = (h[i] - lo) / ld;
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = ld > 0f ? -u : u;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            if (tmin < 0f)
            {
                return false;
            }
            t = tmin;
            return true;
        }

        // Does the solid shape touch the oriented box q?
        public bool OverlapsBox(WorldShape q)
        {
            switch (kind)
            {
                case ShapeKind.Sphere:
                    return q.Distance(center) <= radius;
                case ShapeKind.Capsule:
                    return ShapeMath.SegmentDistance(q, a, b) <= radius;
                default:
                    return ShapeMath.BoxesOverlap(this, q);
            }
        }
    }

    internal static class ShapeMath
    {
        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float dd = ab.sqrMagnitude;
            if (dd < 1e-12f)
            {
                return a;
            }
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / dd);
        }

        public static bool RaySphere(Vector3 o, Vector3 dir, Vector3 c, float r, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 m = o - c;
            float bq = Vector3.Dot(m, dir);
            float cq = m.sqrMagnitude - r * r;
            float disc = bq * bq - cq;
            if (disc < 0f)
            {
                return false;
            }
            t = -bq - (float)Math.Sqrt(disc);
            if (t < 0f)
            {
                return false;
            }
            normal = (o + dir * t - c).normalized;
            return true;
        }

        // Ray against a capsule: the two end spheres and the cylinder between them.
        public static bool RayCapsule(Vector3 o, Vector3 dir, Vector3 a, Vector3 b, float r, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            bool found = false;
            float ts;
            Vector3 ns;
            if (RaySphere(o, dir, a, r, out ts, out ns) && ts < t)
            {
                t = ts;
                normal = ns;
                found = true;
            }
            if (RaySphere(o, dir, b, r, out ts, out ns) && ts < t)
            {
                t = ts;
                normal = ns;
                found = true;
            }
            Vector3 d = b - a;
            Vector3 m = o - a;
            float dd = Vector3.Dot(d, d);
            float md = Vector3.Dot(m, d);
            float nd = Vector3.Dot(dir, d);
            float mn = Vector3.Dot(m, dir);
            float qa = dd - nd * nd;
            float qb = dd * mn - nd * md;
            float qc = dd * (m.sqrMagnitude - r * r) - md * md;
            if (dd > 1e-12f && qa > 1e-9f)
            {
                float disc = qb * qb - qa * qc;
                if (disc >= 0f)
                {
                    float tc = (-qb - (float)Math.Sqrt(disc)) / qa;
                    float along = md + tc * nd;
                    if (tc >= 0f && along >= 0f && along <= dd && tc < t)
                    {
                        t = tc;
                        Vector3 p = o + dir * tc;
                        normal = (p - (a + d * (along / dd))).normalized;
                        found = true;
                    }
                }
            }
            return found;
        }

        // Distance from a segment to an oriented box; the distance along the segment is convex, so a
        // ternary search finds its minimum.
        public static float SegmentDistance(WorldShape box, Vector3 a, Vector3 b)
        {
            float lo = 0f;
            float hi = 1f;
            for (int i = 0; i < 60; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (box.Distance(Vector3.LerpUnclamped(a, b, m1)) <= box.Distance(Vector3.LerpUnclamped(a, b, m2)))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return box.Distance(Vector3.LerpUnclamped(a, b, (lo + hi) * 0.5f));
        }

        // Separating-axis test of two oriented boxes (face axes and edge cross products).
        public static bool BoxesOverlap(WorldShape p, WorldShape q)
        {
            Vector3 d = q.center - p.center;
            for (int i = 0; i < 3; i++)
            {
                if (Separated(p, q, d, p.Axis(i)) || Separated(p, q, d, q.Axis(i)))
                {
                    return false;
                }
                for (int j = 0; j < 3; j++)
                {
                    Vector3 axis = Vector3.Cross(p.Axis(i), q.Axis(j));
                    if (axis.sqrMagnitude > 1e-10f && Separated(p, q, d, axis.normalized))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool Separated(WorldShape p, WorldShape q, Vector3 d, Vector3 axis)
        {
            float rp = 0f;
            float rq = 0f;
            for (int i = 0; i < 3; i++)
            {
                rp += Math.Abs(Vector3.Dot(p.Axis(i), axis)) * p.half[i];
                rq += Math.Abs(Vector3.Dot(q.Axis(i), axis)) * q.half[i];
            }
            return Math.Abs(Vector3.Dot(d, axis)) > rp + rq;
        }
    }
}
