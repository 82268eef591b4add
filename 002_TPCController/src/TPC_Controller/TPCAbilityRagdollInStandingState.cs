/*
 * Returns 1 while the ragdoll state is standable and -1 otherwise, with empty Start and
 * FixedUpdate, so it adds no behaviour while active.
 */
using UnityEngine;
using RootMotion.Dynamics;
using RootMotion.FinalIK;



namespace TPC_Controller
{
    public class TPCAbilityRagdollInStandingState : TPCAbstractAbility
    {
		

		public TPCAbilityRagdollInStandingState(DataTPC data) : base(data)
        {
        }

        public override int Codition()
        {
            if (_tpcData.CurrentRagdollState == DataTPC.RagdollState.standable)
                return 1;
            else
                return -1;
        }

        protected override void Start()
        {
            
        }

        protected override void FixedUpdate(float deltaTime)
        {

        }
    }

}
