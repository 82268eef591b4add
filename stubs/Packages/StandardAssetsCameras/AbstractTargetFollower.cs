// Stand-in for Unity Standard Assets' camera base AbstractTargetFollower (not its code), written
// from AutoCamWithTargetGetter: it keeps a target (m_Target, targetRigidbody), finds the object
// tagged "Player" when asked to, and calls FollowTarget in the fixed step or after Update.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class AbstractTargetFollower : MonoBehaviour
    {
        /// <summary>
        /// Unlike the Standard Assets class, whose UpdateType also offers ManualUpdate with a
        /// ManualUpdate method to call, this stub has only these two, so FollowTarget runs only
        /// from FixedUpdate or LateUpdate.
        /// </summary>
        public enum UpdateType
        {
            FixedUpdate,
            LateUpdate,
        }

        [SerializeField] protected Transform m_Target;
        [SerializeField] private bool m_AutoTargetPlayer = true;
        [SerializeField] private UpdateType m_UpdateType;

        protected Rigidbody targetRigidbody;

        protected abstract void FollowTarget(float deltaTime);

        protected virtual void Start()
        {
            if (m_AutoTargetPlayer)
            {
                FindAndTargetPlayer();
            }
            if (m_Target == null)
            {
                return;
            }
            targetRigidbody = m_Target.GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            RetargetIfLost();
            if (m_UpdateType == UpdateType.FixedUpdate)
            {
                FollowTarget(Time.fixedDeltaTime);
            }
        }

        private void LateUpdate()
        {
            RetargetIfLost();
            if (m_UpdateType == UpdateType.LateUpdate)
            {
                FollowTarget(Time.deltaTime);
            }
        }

        private void RetargetIfLost()
        {
            if (m_AutoTargetPlayer && (m_Target == null || !m_Target.gameObject.activeSelf))
            {
                FindAndTargetPlayer();
            }
        }

        public void FindAndTargetPlayer()
        {
            foreach (Transform t in FindObjectsOfType<Transform>())
            {
                if (t.gameObject.tag == "Player")
                {
                    SetTarget(t);
                    return;
                }
            }
        }

        public virtual void SetTarget(Transform newTransform)
        {
            m_Target = newTransform;
            targetRigidbody = newTransform == null ? null : newTransform.GetComponent<Rigidbody>();
        }
    }
}
