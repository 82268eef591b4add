// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints (not Unity's code): in each fixed
// step a live, non-kinematic body takes its forces, gravity and drag into its velocity and moves its transform.
// No collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        /// <summary>
        /// Unity also defines FreezePosition (14) and FreezeAll (126). This stub has only this
        /// combined member, so code using those two names will not compile against it.
        /// </summary>
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        [SerializeField] private Vector3 m_Velocity;
        [SerializeField] private Vector3 m_AngularVelocity;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private RigidbodyConstraints m_Constraints;
        private Vector3 _pendingAcceleration;
        private Vector3 _pendingVelocityChange;

        // Forces added are applied in the next fixed step, so velocity reads unchanged until then.
        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        // Radians per second about the world axis.
        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            // Unity clamps angular velocity to maxAngularVelocity (7 rad/s by default) and slows
            // it by angularDrag (0.05 by default). This stub has neither, so a spin that is set
            // stays unchanged from step to step; only the frozen axes are left out when it is
            // applied.
            set { m_AngularVelocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(1e-7f, value); }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    _pendingAcceleration += force / m_Mass;
                    break;
                case ForceMode.Acceleration:
                    _pendingAcceleration += force;
                    break;
                case ForceMode.Impulse:
                    _pendingVelocityChange += force / m_Mass;
                    break;
                default:
                    _pendingVelocityChange += force;
                    break;
            }
        }

        // One fixed step for every live body. New world positions are worked out first and set parents first,
        // so a moving body under another moving body still ends where its own velocity takes it; a body at
        // rest is left alone (it follows its parent).
        internal static void SimulateAll()
        {
            float dt = Time.fixedDeltaTime;
            List<KeyValuePair<Rigidbody, Vector3>> moves = new List<KeyValuePair<Rigidbody, Vector3>>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body != null && body.gameObject.activeInHierarchy)
                {
                    Vector3 target;
                    if (body.Integrate(dt, out target))
                    {
                        moves.Add(new KeyValuePair<Rigidbody, Vector3>(body, target));
                    }
                }
            }
            moves.Sort((x, y) => Depth(x.Key.transform).CompareTo(Depth(y.Key.transform)));
            foreach (KeyValuePair<Rigidbody, Vector3> move in moves)
            {
                move.Key.transform.position = move.Value;
                Vector3 w = move.Key.FreeAngularVelocity();
                if (w.sqrMagnitude > 0f)
                {
                    move.Key.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * move.Key.transform.rotation;
                }
            }
        }

        private bool Integrate(float dt, out Vector3 target)
        {
            target = Vector3.zero;
            Vector3 acceleration = _pendingAcceleration;
            Vector3 velocityChange = _pendingVelocityChange;
            _pendingAcceleration = Vector3.zero;
            _pendingVelocityChange = Vector3.zero;
            if (m_IsKinematic)
            {
                return false;
            }
            if (m_UseGravity)
            {
                acceleration += Physics.gravity;
            }
            Vector3 v = m_Velocity + velocityChange + acceleration * dt;
            v *= 1f / (1f + m_Drag * dt);
            if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0)
            {
                v.x = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0)
            {
                v.y = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                v.z = 0f;
            }
            m_Velocity = v;
            if (v == Vector3.zero && FreeAngularVelocity() == Vector3.zero)
            {
                return false;
            }
            target = transform.position + v * dt;
            return true;
        }

        // Angular velocity without the frozen rotation axes (taken as world axes).
        private Vector3 FreeAngularVelocity()
        {
            Vector3 w = m_AngularVelocity;
            if ((m_Constraints & RigidbodyConstraints.FreezeRotationX) != 0)
            {
                w.x = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezeRotationY) != 0)
            {
                w.y = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints.FreezeRotationZ) != 0)
            {
                w.z = 0f;
            }
            return w;
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                depth++;
            }
            return depth;
        }
    }
}
