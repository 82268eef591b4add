/*
 * Drives melee-weapon attacks while the character may melee attack. From interaction events it
 * tracks the held melee weapons and the current block, attack, preparation and falling-damage
 * interactions. Each fixed step either clears everything while the character takes falling damage,
 * or reshapes the offered attack actions in `GenerateAttackAction`: alternating left/right combo
 * swings, a forward swing once a heavy-attack preparation is ready, and start/stop-preparation
 * actions. Choosing an action starts or breaks the matching interaction; the resulting events feed
 * back into the tracked fields.
 */
namespace TPC_Controller
{  

    public class TPCAbilityStandAttackByMeeleRightHand : TPCAbstractAbility
    {
        /// <summary>
        /// The single offered swing slot; its `AttackType` is `toLeft`, `toRigth` or `toForward`.
        /// </summary>
        TPCActionAttack _attackAction;
        TPCActionAttack _startPreperingAction;
        TPCActionAttack _stopPreperingAction;

        /// <summary>
        /// The most recently held melee weapon with `AttackPower` above 0.
        /// </summary>
        DZInteractiveObject.MeleeWeapon _weaponForAttack;
        /// <summary>
        /// The held melee weapon with the largest `MaxBlockPower`; on a tie the earlier one is
        /// kept.
        /// </summary>
        DZInteractiveObject.MeleeWeapon _weaponForBlock;
        DZInteractiveObject.AttackInteraction _currentAttackInteraction;
        DZInteractiveObject.BlockInteraction _currentBlockInteraction;
        DZInteractiveObject.AttackPreperingInteraction _currentPreperingAttackInter;
        DZInteractiveObject.DamageInteraction _currentDamageInteraction;

        /// <summary>
        /// Subscribes at construction and never unsubscribes, so weapon tracking continues while
        /// the ability is inactive; `Start` also replays the current interactions.
        /// </summary>
        public TPCAbilityStandAttackByMeeleRightHand(DataTPC data)
            : base(data)
        {
            _tpcData.HumanInteractiveObject.OnAddActiveInteraction += OnAddInteraction;
            _tpcData.HumanInteractiveObject.OnRemoveActiveInteraction += OnRemoveInteraction;
        }

        void OnAddInteraction(DZInteractiveObject.Interaction intr)
        {
            if (intr is DZInteractiveObject.HoldInteraction)
            {
                // Only holds in both hands, the right hand or the left hand count as wielding.
                if ((intr as DZInteractiveObject.HoldInteraction).TakingType == DZInteractiveObject.TakingTypes.inBothHands || (intr as DZInteractiveObject.HoldInteraction).TakingType == DZInteractiveObject.TakingTypes.inRightHand || (intr as DZInteractiveObject.HoldInteraction).TakingType == DZInteractiveObject.TakingTypes.inLeftHand)
                {
                    if (intr.SubmessiveObject is DZInteractiveObject.MeleeWeapon)
                    {
                        if ((intr.SubmessiveObject as DZInteractiveObject.MeleeWeapon).AttackPower > 0)
                        {
                            _weaponForAttack = intr.SubmessiveObject as DZInteractiveObject.MeleeWeapon;
                        }
                        // Example: holding A with block power 2, then B with 3, switches to B;
                        // then taking C with 3 keeps B, because the comparison is strict.
                        if (_weaponForBlock == null)
                        {
                            _weaponForBlock = intr.SubmessiveObject as DZInteractiveObject.MeleeWeapon;
                        }
                        else if ((intr.SubmessiveObject as DZInteractiveObject.MeleeWeapon).MaxBlockPower > _weaponForBlock.MaxBlockPower)
                        {
                            _weaponForBlock = intr.SubmessiveObject as DZInteractiveObject.MeleeWeapon;
                        }
                    }
                }
            }

            // Weapons are updated first, so a block interaction arriving in the same call can
            // match the new block weapon.
            if (_weaponForBlock != null && intr is DZInteractiveObject.BlockInteraction && (intr as DZInteractiveObject.BlockInteraction).MeleeWeapon == _weaponForBlock)
            {
                _currentBlockInteraction = intr as DZInteractiveObject.BlockInteraction;
            }

            if (_weaponForAttack != null && intr is DZInteractiveObject.AttackInteraction && (intr as DZInteractiveObject.AttackInteraction).MeleeWeapon == _weaponForAttack)
            {
                _currentAttackInteraction = intr as DZInteractiveObject.AttackInteraction;
            }

            if (intr is DZInteractiveObject.AttackPreperingInteraction)
            {
                _currentPreperingAttackInter = intr as DZInteractiveObject.AttackPreperingInteraction;
                // When preparation begins, any offered swing other than a forward one is
                // withdrawn.
                if (_attackAction != null && _attackAction.AttackType != TPCActionAttack.AttackTypes.toForward)
                {
                    RemoveTPCAction(_attackAction);
                    _attackAction = null;
                }
            }

            if (intr is DZInteractiveObject.DamageInteraction && (intr as DZInteractiveObject.DamageInteraction).SubmessiveObject as DZInteractiveObject.Human == _tpcData.HumanInteractiveObject && (intr as DZInteractiveObject.DamageInteraction).InFalling)
            {
                _currentDamageInteraction = intr as DZInteractiveObject.DamageInteraction;
            }
        }

        void OnRemoveInteraction(DZInteractiveObject.Interaction intr)
        {
            if (intr is DZInteractiveObject.HoldInteraction)
            {
                if ((intr as DZInteractiveObject.HoldInteraction).TakingType == DZInteractiveObject.TakingTypes.inBothHands || (intr as DZInteractiveObject.HoldInteraction).TakingType == DZInteractiveObject.TakingTypes.inRightHand || (intr as DZInteractiveObject.HoldInteraction).TakingType == DZInteractiveObject.TakingTypes.inLeftHand)
                {
                    // Releasing a weapon empties its slot without falling back to another weapon
                    // still held; the slot refills only on a new hold interaction.
                    if (_weaponForAttack == intr.SubmessiveObject) _weaponForAttack = null;
                    if (_weaponForBlock == intr.SubmessiveObject) _weaponForBlock = null;
                }
            }
            if (intr == _currentAttackInteraction) _currentAttackInteraction = null;
            if (intr == _currentBlockInteraction) _currentBlockInteraction = null;
            if (intr == _currentPreperingAttackInter)
            {
                _currentPreperingAttackInter = null;
                // Once the preparation ends there is nothing left to stop, so its action is
                // withdrawn.
                if (_stopPreperingAction != null)
                {
                    RemoveTPCAction(_stopPreperingAction);
                    _stopPreperingAction = null;
                }
            }
            if (intr == _currentDamageInteraction) _currentDamageInteraction = null;
        }

        public override int Codition()
        {
            if (_tpcData.AbilityActivData.CanMeleeAttack) return 8;
            else return 0;
        }

        /// <summary>
        /// The base `OnExit` has already withdrawn every published action, so the slots are only
        /// reset here. Replaying the interactions refreshes the tracked state.
        /// </summary>
        protected override void Start()
        {

            _attackAction = null;
            _startPreperingAction = null;
            _stopPreperingAction = null;
            foreach (var intr in _tpcData.HumanInteractiveObject.ActiveInteractions)
            {
                OnAddInteraction(intr);
            }
        }

        protected override void Exit()
        {
            if (_currentBlockInteraction != null)
            {
                _currentBlockInteraction.Break();
            }
        }

        protected override void FixedUpdate(float deltaTime)
        {
            // During falling damage, actions are withdrawn and interactions broken on every step,
            // and nothing new is offered.
            if (_currentDamageInteraction != null && _currentDamageInteraction.InFalling)
            {
                ClearAll();
                return;
            }
            GenerateAttackAction();
        }

        void ClearAll()
        {
            if (_attackAction != null)
            {
                RemoveTPCAction(_attackAction);
                _attackAction = null;
            }

            if (_startPreperingAction != null)
            {
                RemoveTPCAction(_startPreperingAction);
                _startPreperingAction = null;
            }

            if (_currentBlockInteraction != null)
            {
                _currentBlockInteraction.Break();
            }

            if (_currentPreperingAttackInter != null)
            {
                _currentPreperingAttackInter.Break();
            }
            if (_currentAttackInteraction != null)
            {
                _currentAttackInteraction.Break();
            }
        }

        /// <summary>
        /// Returns false while an attack interaction is running and true otherwise; `FixedUpdate`
        /// ignores the result.
        /// </summary>
        bool GenerateAttackAction()
        {
            if (_currentAttackInteraction != null)
            {
                if (_currentAttackInteraction.DamageReciveComplited)
                {
                    // Combo trace: a running `toLeft` attack completes its damage; its own swing
                    // was withdrawn earlier, so the slot is empty and `toRigth` is offered. On the
                    // next step the slot holds `toRigth`, which differs from `toLeft`, so it is
                    // kept.
                    if (_attackAction == null || _attackAction.AttackType == _currentAttackInteraction.AttackType)
                    {
                        if (_attackAction != null) RemoveTPCAction(_attackAction);
                        if (_currentAttackInteraction.AttackType == TPCActionAttack.AttackTypes.toLeft)
                        {
                            _attackAction = new TPCActionAttack(OnAttackToRightInput, TPCActionAttack.AttackTypes.toRigth);
                            AddTPCAction(_attackAction);
                        }
                        else
                        {
                            _attackAction = new TPCActionAttack(OnAttackToLeftInput, TPCActionAttack.AttackTypes.toLeft);
                            AddTPCAction(_attackAction);
                        }
                    }                    
                }
                else
                {
                    // Before the damage phase completes, no swing is offered, which stops another
                    // swing from starting mid-attack.
                    if (_attackAction != null)
                    {
                        RemoveTPCAction(_attackAction);
                        _attackAction = null;
                    }
                }
                // While an attack runs, the weapon and preparation logic below is skipped.
                return false;
            }
            else
            {
                // With no attack running, a leftover right swing becomes a left one, so a broken
                // combo restarts from the left.
                if (_attackAction != null && _attackAction.AttackType==TPCActionAttack.AttackTypes.toRigth)
                {
                    RemoveTPCAction(_attackAction);
                    _attackAction = new TPCActionAttack(OnAttackToLeftInput, TPCActionAttack.AttackTypes.toLeft);
                    AddTPCAction(_attackAction);
                }
            }

            // Without an attack weapon only the combo reset above runs, and no preparation actions
            // appear.
            if (_weaponForAttack != null)
            {
                // Trace: a left swing is offered and the preparation becomes ready. This step
                // removes the left swing, and the next step fills the empty slot with `toForward`.
                if (_currentPreperingAttackInter != null && _currentPreperingAttackInter.IsReady)
                {
                    if (_attackAction == null)
                    {
                        _attackAction = new TPCActionAttack(OnAttackToForwardInput, TPCActionAttack.AttackTypes.toForward);
                        AddTPCAction(_attackAction);
                    }
                    else if (_attackAction.AttackType != TPCActionAttack.AttackTypes.toForward)
                    {
                        RemoveTPCAction(_attackAction);
                        _attackAction = null;
                    }
                }
                else
                {
                    // This also runs while a preparation is still charging, so a left swing is
                    // offered then too.
                    if (_attackAction == null)
                    {
                        _attackAction = new TPCActionAttack(OnAttackToLeftInput, TPCActionAttack.AttackTypes.toLeft);
                        AddTPCAction(_attackAction);
                    }
                }

                // The stop action is published once while any preparation exists;
                // `OnRemoveInteraction` withdraws it.
                if (_stopPreperingAction == null && _currentPreperingAttackInter != null)
                {
                    _stopPreperingAction = new TPCActionAttack(StopPreperingHeavyAttack, TPCActionAttack.AttackTypes.stopPreperingHeavyAttack);
                    AddTPCAction(_stopPreperingAction);
                }

                if (_attackAction != null)
                {
                    // Starting a preparation is offered only alongside a swing and when no
                    // preparation or attack is in progress. It is withdrawn once the swing slot
                    // empties.
                    if (_startPreperingAction == null && _currentPreperingAttackInter == null && _currentAttackInteraction == null)
                    {
                        _startPreperingAction = new TPCActionAttack(StartPreperingHeavyAttack, TPCActionAttack.AttackTypes.startPreperingHeavyAttack);
                        AddTPCAction(_startPreperingAction);
                    }
                }
                else if (_startPreperingAction != null)
                {
                    RemoveTPCAction(_startPreperingAction);
                    _startPreperingAction = null;
                }

            }
            return true;
        }

        void OnAttackToLeftInput()
        {
            StartAttack(TPCActionAttack.AttackTypes.toLeft);
        }

        void OnAttackToRightInput()
        {
            StartAttack(TPCActionAttack.AttackTypes.toRigth);
        }

        void OnAttackToForwardInput()
        {
            StartAttack(TPCActionAttack.AttackTypes.toForward);
        }

        /// <summary>
        /// Breaks any block and preparation and withdraws the start-preparation action before
        /// attacking. The chosen swing action stays in its slot until `GenerateAttackAction`
        /// removes or replaces it.
        /// </summary>
        void StartAttack(TPCActionAttack.AttackTypes attackType)
        {
            if (_currentBlockInteraction != null)
            {
                _currentBlockInteraction.Break();
            }
            if (_currentPreperingAttackInter != null) _currentPreperingAttackInter.Break();

            if (_startPreperingAction != null)
            {
                RemoveTPCAction(_startPreperingAction);
                _startPreperingAction = null;
            }

            if (_weaponForAttack != null)
            {
                new DZInteractiveObject.AttackInteraction(_tpcData.HumanInteractiveObject, _weaponForAttack, attackType).Start();
            }

        }

        void StartPreperingHeavyAttack()
        {
            // Guard against starting a second preparation while one is tracked.
            if (_currentPreperingAttackInter != null) return;

            new DZInteractiveObject.AttackPreperingInteraction(_tpcData.HumanInteractiveObject, _weaponForAttack).Start();
        }

        void StopPreperingHeavyAttack()
        {

            // Only breaks the interaction; the stop action is cleaned up in `OnRemoveInteraction`
            // when the removal event arrives.
            if (_currentPreperingAttackInter != null) _currentPreperingAttackInter.Break();
        }
    }


}
