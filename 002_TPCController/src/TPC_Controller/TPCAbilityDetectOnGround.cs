/*
 * Sets isFootsOnGround each physics step by casting a ray along gravity on the Default layer,
 * starting one unit above the character. Codition always returns 7.
 */
using UnityEngine;

namespace TPC_Controller
{
    public class TPCAbilityDetectOnGround : TPCAbstractAbility
    {
        public TPCAbilityDetectOnGround(DataTPC data) : base(data) { }

        public override int Codition()
        {
            return 7;
        }

        protected override void FixedUpdate(float deltaTime)
        {
            CheckGroundState(GlobalGravity.GetGravity(_tpcData.TransformTPC.position));
        }

        private void CheckGroundState(Vector3 gravitation)
        {
            RaycastHit checkedHit = new RaycastHit();
            int checkedLayerMask = LayerMask.GetMask("Default");

            // Grounded uses a probe of 1; airborne, the probe is this step's travel clamped to
            // 0.2..100, e.g. 10 per second at a 0.02 step gives 0.2.
            float rayDistance = 1;
            if (!_tpcData.isFootsOnGround)
                rayDistance = Mathf.Clamp(_tpcData.RigidbodyTPC.velocity.magnitude * Time.fixedDeltaTime, 0.2f, 100.0f);

            // Faster than 4 with velocity more than 110 degrees from gravity, that is mostly
            // moving against it, skips the ray and forces airborne.
            if (_tpcData.RigidbodyTPC.velocity.magnitude > 4 && Vector3.Angle(_tpcData.RigidbodyTPC.velocity, gravitation) > 110)//с большой высоты не должны считать проверку
            {
                if (_tpcData.isFootsOnGround)
                    _tpcData.isFootsOnGround = false;

                return;
            }


            float distanceToSurface = 0;

            // The ray starts one unit above, so 1 is subtracted from the hit distance; a miss sets
            // the distance to rayDistance, which fails the strict less-than test.
            if (Physics.Raycast(_tpcData.TransformTPC.position - gravitation.normalized, gravitation.normalized, out checkedHit, 1 + rayDistance, checkedLayerMask))
            {
                distanceToSurface = checkedHit.distance - 1;
            }
            else
            {
                distanceToSurface = rayDistance;
            }

            if (distanceToSurface < rayDistance)
                _tpcData.isFootsOnGround = true;
            else
                _tpcData.isFootsOnGround = false;
        }
    }
}
