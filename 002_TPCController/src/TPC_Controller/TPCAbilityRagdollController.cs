/*
 * Switches the character between ragdoll death and standing through a PuppetMaster found under its
 * parent. One action is registered at a time, ragdollToDead while alive and ragdollToStand while
 * dead, and each switch replaces it with the opposite one. Death disables the interaction and
 * full-body IK components at once; standing re-enables them after a 2 second countdown in
 * FixedUpdate.
 */
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using UnityEngine;

namespace TPC_Controller
{
    public class TPCAbilityRagdollController : TPCAbstractAbility
    {
        public TPCAbilityRagdollController(DataTPC data) : base(data)
        {
            // Found once in the constructor; the character transform needs a parent here.
            _puppetMaster = _tpcData.TransformTPC.parent.GetComponentInChildren<PuppetMaster>();
        }

        public override int Codition()
        {
            return 1;
        }

        protected override void Start()
        {
            CreateNewAction();
        }

        protected override void FixedUpdate(float deltaTime)
        {
            // Counts down only while positive; reaching zero enables both components once.
            if (_dalayToEnableIK > 0.0f)
            {
                _dalayToEnableIK -= deltaTime;

                if (_dalayToEnableIK <= 0.0f)
                {
                    _tpcData.TransformTPC.GetComponent<InteractionSystem>().enabled = true;
                    _tpcData.TransformTPC.GetComponent<FullBodyBipedIK>().enabled = true;
                }
            }
        }

        private void SetRagdollToDead()
        {
            _tpcData.CurrentRagdollState = DataTPC.RagdollState.dead;
            _puppetMaster.state = PuppetMaster.State.Dead;
            _tpcData.TransformTPC.GetComponent<InteractionSystem>().enabled = false;
            _tpcData.TransformTPC.GetComponent<FullBodyBipedIK>().enabled = false;
            _tpcData.CurrentAnimationType = TPC_Animator.AnimationType.death;

            CreateNewAction();
            // -1 cancels any pending re-enable, so IK stays off while dead.
            _dalayToEnableIK = -1;
        }

        private void SetRagdollToStand()
        {
            _tpcData.CurrentRagdollState = DataTPC.RagdollState.standable;
            _puppetMaster.state = PuppetMaster.State.Alive;

            CreateNewAction();


            _dalayToEnableIK = 2;
        }

        /// <summary>
        /// Removes the previous action before adding the next, so one stays registered; the choice
        /// reads CurrentRagdollState, which both callers set first.
        /// </summary>
        private void CreateNewAction()
        {
            //remove old
            if (_action != null)
                RemoveTPCAction(_action);

            //create new
            if (_tpcData.CurrentRagdollState == DataTPC.RagdollState.dead)
                _action = new TPCActionOnStartUniversal(SetRagdollToStand, TPCActionTypes.ragdollToStand);
            else
                _action = new TPCActionOnStartUniversal(SetRagdollToDead, TPCActionTypes.ragdollToDead);

            AddTPCAction(_action);
        }

		PuppetMaster _puppetMaster;
		TPCAbstractAction _action;
		private float _dalayToEnableIK = -1;
    }


}
