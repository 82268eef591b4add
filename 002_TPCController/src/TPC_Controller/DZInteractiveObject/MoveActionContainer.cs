/*
 * Keeps the most recent move, jump and ragdoll actions passed to AddTPCAction, picking the slot by
 * action type, and clears a slot when that exact action is removed.
 */
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class MoveActionContainer : ActionContainer
    {
        private TPCActionMoveInput _move;
        private TPCActionOnStartUniversal _jump;
        private TPCActionOnStartUniversal _ragdollToDead;
        private TPCActionOnStartUniversal _ragdollToStand;

        public MoveActionContainer(Transform tpcController) : base(tpcController)
        {

        }

        /// <summary>
        /// These properties return null until a matching action is added, and again after it is
        /// removed.
        /// </summary>
        public TPCActionMoveInput Move
        {
            get { return _move; }
        }

        public TPCActionOnStartUniversal Jump
        {
            get { return _jump; }
        }
        public TPCActionOnStartUniversal RagdollToDead
        {
            get { return _ragdollToDead; }
        }
        public TPCActionOnStartUniversal RagdollToStand
        {
            get { return _ragdollToStand; }
        }

        public override void AddTPCAction(TPCAbstractAction action)
        {
            // The as cast yields null when an action has the matching type but a different class,
            // and that null is then stored in the slot.
            if (action.ActionType == TPCActionTypes.move)
            {
                _move = action as TPCActionMoveInput;
            }
            if (action.ActionType == TPCActionTypes.inputJump)
            {
                _jump = action as TPCActionOnStartUniversal;
            }
            if (action.ActionType == TPCActionTypes.ragdollToDead)
            {
                _ragdollToDead = action as TPCActionOnStartUniversal;
            }
            if (action.ActionType == TPCActionTypes.ragdollToStand)
            {
                _ragdollToStand = action as TPCActionOnStartUniversal;
            }
        }

        /// <summary>
        /// Slots are compared by reference, so an action that is not currently held changes
        /// nothing.
        /// </summary>
        public override void RemoveTPCAction(TPCAbstractAction action)
        {
            if (action == _move)
            {
                _move = null;
            }
            if (action == _jump)
            {
                _jump = null;
            }
            if (action == _ragdollToDead)
            {
                _ragdollToDead = null;
            }
            if (action == _ragdollToStand)
            {
                _ragdollToStand = null;
            }
        }
    }
}
