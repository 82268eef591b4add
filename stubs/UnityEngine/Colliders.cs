// Stand-in for Unity's UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and PhysicMaterial
// (not Unity's code): shapes placed by their transform's position, rotation and scale, answered by Physics queries.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;

        public PhysicMaterial()
        {
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private PhysicMaterial m_Material;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public PhysicMaterial material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // Takes part in physics queries: not destroyed, enabled and its object active in the hierarchy.
        internal bool IsLive
        {
            get { return this != null && m_Enabled && gameObject.activeInHierarchy; }
        }

        internal abstract WorldShape GetWorldShape();

        // The transform's scale along local axis i, and that axis's world direction.
        internal float AxisScale(int i, out Vector3 worldAxis)
        {
            Vector3 local = Vector3.zero;
            local[i] = 1f;
            Vector3 v = transform.TransformVector(local);
            float s = v.magnitude;
            worldAxis = s > 1e-9f ? v / s : transform.rotation * local;
            return s;
        }
    }

    /// <summary>
    /// Unity's BoxCollider also exposes its center as a property; this stub offers only size.
    /// </summary>
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override WorldShape GetWorldShape()
        {
            Vector3 u0;
            Vector3 u1;
            Vector3 u2;
            float s0 = AxisScale(0, out u0);
            float s1 = AxisScale(1, out u1);
            float s2 = AxisScale(2, out u2);
            Vector3 half = new Vector3(m_Size.x * s0, m_Size.y * s1, m_Size.z * s2) * 0.5f;
            half = new Vector3(System.Math.Abs(half.x), System.Math.Abs(half.y), System.Math.Abs(half.z));
            return WorldShape.Box(transform.TransformPoint(m_Center), u0, u1, u2, half);
        }
    }

    /// <summary>
    /// Unity's SphereCollider exposes center and radius as properties; this stub has neither.
    /// </summary>
    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        // The radius grows with the largest axis scale.
        internal override WorldShape GetWorldShape()
        {
            Vector3 u;
            float s = Mathf.Max(AxisScale(0, out u), AxisScale(1, out u), AxisScale(2, out u));
            return WorldShape.Sphere(transform.TransformPoint(m_Center), System.Math.Abs(m_Radius) * s);
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1; // axis: 0 = X, 1 = Y, 2 = Z

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        // The height scales with the axis, the radius with the largest of the two other axes.
        internal override WorldShape GetWorldShape()
        {
            Vector3 axis;
            Vector3 other;
            int d = Mathf.Clamp(m_Direction, 0, 2);
            float sAxis = AxisScale(d, out axis);
            float sSide = Mathf.Max(AxisScale((d + 1) % 3, out other), AxisScale((d + 2) % 3, out other));
            float r = System.Math.Abs(m_Radius) * sSide;
            float halfSegment = Mathf.Max(0f, System.Math.Abs(m_Height) * sAxis * 0.5f - r);
            Vector3 c = transform.TransformPoint(m_Center);
            return WorldShape.Capsule(c - axis * halfSegment, c + axis * halfSegment, r);
        }
    }
}
