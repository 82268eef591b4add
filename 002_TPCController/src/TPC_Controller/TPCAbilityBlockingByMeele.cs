/*
 * Lets the character block with a held melee weapon. Add and remove events on the character's
 * interactions keep track of the best blocking weapon, any falling damage and any attack. Each
 * physics step offers a start-block action, and a stop-block action while a block is under way.
 * Falling damage or an attack withdraws the start action and breaks any block.
 */
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller {
    public class TPCAbilityBlockingByMeele : TPCAbstractAbility
    {
        private TPCActionAttack _blockStartAction;
        private TPCActionAttack _blockStopAction;
        private MeleeWeapon _weaponForBlock;

        private BlockInteraction _currentBlockInteraction;
        private Interaction _currentDamageInteraction;
        private Interaction _currentAttackInteraction;

        public TPCAbilityBlockingByMeele(DataTPC data) : base(data)
        {
            // The handlers are subscribed once in the constructor, so they keep updating the
            // fields even while the ability is not running.
            _tpcData.HumanInteractiveObject.OnAddActiveInteraction += 
                (intr) => OnAddInteraction(intr);
            _tpcData.HumanInteractiveObject.OnRemoveActiveInteraction += 
                (intr) => OnRemoveInteraction(intr);
        }

        void OnAddInteraction(Interaction intr)
        {
            if (intr is HoldInteraction)
            {
                if (
                    (intr as HoldInteraction).TakingType ==  TakingTypes.inBothHands || 
                    (intr as HoldInteraction).TakingType == TakingTypes.inRightHand || 
                    (intr as HoldInteraction).TakingType == TakingTypes.inLeftHand
                    )
                {
                    if(intr.SubmessiveObject is MeleeWeapon)
                    {
                        // Among weapons held in one or both hands, the one with the highest
                        // MaxBlockPower wins; an equal one does not replace the current choice.
                        if (_weaponForBlock == null)
                            _weaponForBlock = intr.SubmessiveObject as MeleeWeapon;
                        else if ((intr.SubmessiveObject as MeleeWeapon).MaxBlockPower > _weaponForBlock.MaxBlockPower)
                            _weaponForBlock = intr.SubmessiveObject as MeleeWeapon;
                    }
                }
            }

            // Only damage that puts the character into a fall counts; other damage leaves blocking
            // available.
            if (intr is DamageInteraction && (intr as DamageInteraction).InFalling) _currentDamageInteraction = intr;

            if (intr is AttackInteraction || intr is AttackPreperingInteraction) _currentAttackInteraction = intr;
        }

        void OnRemoveInteraction(Interaction intr)
        {
            if (intr is HoldInteraction)
            {
                if (
                    (intr as HoldInteraction).TakingType == TakingTypes.inBothHands ||
                    (intr as HoldInteraction).TakingType == TakingTypes.inRightHand ||
                    (intr as HoldInteraction).TakingType == TakingTypes.inLeftHand
                    )
                {
                    // Dropping the chosen weapon clears it without choosing another held one; a
                    // later add event or a Start re-scan chooses again.
                    if (_weaponForBlock == intr.SubmessiveObject) _weaponForBlock = null;
                }
            }

            if (intr == _currentBlockInteraction) _currentBlockInteraction = null;

            if (intr == _currentAttackInteraction) _currentAttackInteraction = null;

            if (intr == _currentDamageInteraction) _currentDamageInteraction = null;
        }

        // Gets
        public override int Codition()
        {
            // A constant: this ability's condition value does not depend on any state.
            return 1;
        }

        // Refresh
        protected override void Start()
        {
            _blockStartAction = null;
            _blockStopAction = null;
            _currentDamageInteraction = null;
            _currentAttackInteraction = null;

            // Replaying the current interactions rebuilds the weapon, damage and attack fields
            // from the character's present state.
            foreach (Interaction iter in _tpcData.HumanInteractiveObject.ActiveInteractions) OnAddInteraction(iter);
        }

        protected override void Exit()
        {
            if(_currentBlockInteraction != null) _currentBlockInteraction.Break();
        }

        // Trigger
        protected override void FixedUpdate(float deltaTime)
        {
            // While falling damage or an attack is current, each step withdraws the start action
            // and breaks any block.
            if (_currentDamageInteraction != null || _currentAttackInteraction != null)
            {
                ClearAll();
                return;   
            }

            GenerateBlockAction();
        }

        private void ClearAll()
        {
            if (_blockStartAction != null)
            {
                RemoveTPCAction(_blockStartAction);
                _blockStartAction = null;
            }

            if (_currentBlockInteraction != null) _currentBlockInteraction.Break();
        }

        private void GenerateBlockAction()
        {
            // With a block under way the start action is withdrawn and a stop action is offered;
            // with none, any stop action is withdrawn.
            if(_currentBlockInteraction != null)
            {
                if(_blockStartAction != null)
                {
                    RemoveTPCAction(_blockStartAction);
                    _blockStartAction = null;
                }

                if(_blockStopAction == null)
                {
                    _blockStopAction = new TPCActionAttack(BlockStop, TPCActionAttack.AttackTypes.stopBlock);
                    AddTPCAction(_blockStopAction);
                }
            }
            else
            {
                if(_blockStopAction != null)
                {
                    RemoveTPCAction(_blockStopAction);
                    _blockStopAction = null;
                }
            }

            // A start action is created only when a weapon is chosen and no start action is
            // pending.
            if (_weaponForBlock != null && _blockStartAction == null)
            {
                _blockStartAction = new TPCActionAttack(BlockStart, TPCActionAttack.AttackTypes.startBlock);
                AddTPCAction(_blockStartAction);
            }
        }

        private void BlockStart()
        {
            // Refuses to begin while a block or an attack is current, so only one block
            // interaction is tracked at a time.
            if (_currentBlockInteraction != null || _currentAttackInteraction != null) return;

            // The block links the character to the chosen weapon and starts at once; the field is
            // cleared only when its removal reaches OnRemoveInteraction.
            _currentBlockInteraction = new BlockInteraction(_tpcData.HumanInteractiveObject, _weaponForBlock, true);
            _currentBlockInteraction.Start();
        }

        private void BlockStop()
        {
            if(_currentBlockInteraction != null) _currentBlockInteraction.Break();
        }
    }

}
