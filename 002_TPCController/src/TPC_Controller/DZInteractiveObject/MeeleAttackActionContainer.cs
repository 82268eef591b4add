/*
 * Collects attack actions passed to AddTPCAction, with one slot per attack type plus an AnyAttack
 * slot. Only actions of type attack are stored, and each is cast to TPCActionAttack to read its
 * attack type. A later action of the same type replaces the earlier one in its typed slot. Removal
 * clears, by reference, every slot that holds the given action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TPC_Controller.DZInteractiveObject
{
    public class MeeleAttackActionContainer : ActionContainer
    {
        /// <summary>
        /// Holds the first eligible attack, which also sits in one of the typed slots below.
        /// </summary>
        private TPCAbstractAction _anyAttack;
        private TPCAbstractAction _attackToLeft;
        private TPCAbstractAction _attackToRight;
        private TPCAbstractAction _attackToForward;
        private TPCAbstractAction _attackKick;

        private TPCAbstractAction _block;
        private TPCAbstractAction _blockStop;

        /// <summary>
        /// Slots for the actions that start and stop preparing a heavy attack.
        /// </summary>
        private TPCAbstractAction _startPrepering;
        private TPCAbstractAction _stopPrepering;

        public MeeleAttackActionContainer(Transform tpcController) : base(tpcController)
        {

        }

        /// <summary>
        /// Each property returns null until a matching action has been added, and again after it is
        /// removed.
        /// </summary>
        public TPCAbstractAction AnyAttack
        {
            get { return _anyAttack; }
        }
        public TPCAbstractAction AttackToLeft
        {
            get { return _attackToLeft; }
        }
        public TPCAbstractAction AttackToRight
        {
            get { return _attackToRight; }
        }
        public TPCAbstractAction AttackToForward
        {
            get { return _attackToForward; }
        }
        public TPCAbstractAction AttackKick
        {
            get { return _attackKick; }
        }
        public TPCAbstractAction BlockStart
        {
            get { return _block; }
        }
        public TPCAbstractAction BlockStop
        {
            get { return _blockStop; }
        }
        public TPCAbstractAction StartPrepering
        {
            get { return _startPrepering; }
        }
        public TPCAbstractAction StopPrepering
        {
            get { return _stopPrepering; }
        }

        public override void AddTPCAction(TPCAbstractAction action)
        {
            if (action.ActionType == TPCActionTypes.attack)
            {
                // AnyAttack keeps only the first eligible attack. none, stopBlock, kick and the
                // two heavy-preparation types are excluded, so startBlock and the directional
                // attacks qualify. Example: adding toLeft and then toForward leaves AnyAttack on
                // toLeft until RemoveTPCAction clears it.
                if (_anyAttack == null && (action as TPCActionAttack).AttackType != TPCActionAttack.AttackTypes.none
                    && (action as TPCActionAttack).AttackType != TPCActionAttack.AttackTypes.stopBlock
                    && (action as TPCActionAttack).AttackType != TPCActionAttack.AttackTypes.startPreperingHeavyAttack
                    && (action as TPCActionAttack).AttackType != TPCActionAttack.AttackTypes.stopPreperingHeavyAttack
                    && (action as TPCActionAttack).AttackType != TPCActionAttack.AttackTypes.kick
                    )
                {
                    _anyAttack = action;
                }

                // Attack types without a case here, such as none, fill no typed slot.
                switch ((action as TPCActionAttack).AttackType)
                {
                    case TPCActionAttack.AttackTypes.startBlock:
                        _block = action;
                        break;
                    case TPCActionAttack.AttackTypes.stopBlock:
                        _blockStop = action;
                        break;
                    case TPCActionAttack.AttackTypes.toForward:
                        _attackToForward = action;
                        break;
                    case TPCActionAttack.AttackTypes.toLeft:
                        _attackToLeft = action;
                        break;
                    case TPCActionAttack.AttackTypes.toRigth:
                        _attackToRight = action;
                        break;
                    case TPCActionAttack.AttackTypes.kick:
                        _attackKick = action;
                        break;
                    case TPCActionAttack.AttackTypes.startPreperingHeavyAttack:
                        _startPrepering = action;
                        break;
                    case TPCActionAttack.AttackTypes.stopPreperingHeavyAttack:
                        _stopPrepering = action;
                        break;
                }
            }
        }

        /// <summary>
        /// Each slot is checked separately because one action can be both AnyAttack and a typed
        /// slot. Example: removing the first-added toLeft action clears both AttackToLeft and
        /// AnyAttack.
        /// </summary>
        public override void RemoveTPCAction(TPCAbstractAction action)
        {
            if (_anyAttack == action)
            {
                _anyAttack = null;
            }
            if (_block == action)
            {
                _block = null;
            }
            if (_blockStop == action)
            {
                _blockStop = null;
            }
            if (_attackToLeft == action)
            {
                _attackToLeft = null;
            }
            if (_attackToRight == action)
            {
                _attackToRight = null;
            }
            if (_attackToForward == action)
            {
                _attackToForward = null;
            }
            if (_attackKick == action)
            {
                _attackKick = null;
            }
            if (_startPrepering == action)
            {
                _startPrepering = null;
            }
            if (_stopPrepering == action)
            {
                _stopPrepering = null;
            }
        }
    }
}
