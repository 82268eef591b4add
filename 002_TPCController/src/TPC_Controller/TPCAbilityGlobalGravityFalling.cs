/*
 * While airborne, applies global gravity as an acceleration each physics step and, if the body
 * stays almost still, nudges its position at random.
 */
using UnityEngine;

namespace TPC_Controller
{
    public class TPCAbilityGlobalGravityFalling : TPCAbstractAbility
    {
        public TPCAbilityGlobalGravityFalling(DataTPC data) : base(data) { }



        public override int Codition()
        {
            if (!_tpcData.isFootsOnGround)
                return 5;
            else
                return 0;
        }

        protected override void FixedUpdate(float deltaTime)
        {
            Vector3 gravitation = GlobalGravity.GetGravity(_tpcData.TransformTPC.position);
            _tpcData.RigidbodyTPC.AddForce(gravitation, ForceMode.Acceleration);

            // Squared speed under 0.001 counts as stuck: the first nudge comes after 1 second,
            // later ones every 0.5 second, and any motion resets the wait to 1.
            if (_tpcData.RigidbodyTPC.velocity.sqrMagnitude < 0.001f)
            {
                _resetTime -= deltaTime;

                if (_resetTime < 0)
                {
                    _resetTime = 0.5f;
                    // Random offset of up to 0.1 on each axis.
                    _tpcData.TransformTPC.position += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f));
                }
            }
            else
                _resetTime = 1.0f;
        }

		private float _resetTime = 1.0f;
    }
}
