/*
 * Offers an unarmed kick while the character may melee attack. `Start` subscribes to the
 * character's interaction events and replays the already active ones, tracking the current attack,
 * the attack preparation and any falling damage on this character. While none of these exist and
 * the cooldown has passed, `FixedUpdate` publishes a kick action; otherwise it withdraws the
 * action. Choosing the kick withdraws the action, sets a 3-second cooldown and starts an attack
 * interaction with a weapon object built on the spot.
 */
namespace TPC_Controller
{

    public class TPCAbilityFightingByHands : TPCAbstractAbility
    {
        TPCActionAttack _attackByKickAction;

        DZInteractiveObject.AttackInteraction _currentAttackInteraction;
        DZInteractiveObject.AttackPreperingInteraction _currentPreperingAttackInter;
        DZInteractiveObject.DamageInteraction _currentDamageInteraction;

        /// <summary>
        /// `Time.time` before which no kick is offered. It starts at 0, so the first kick is
        /// available at once.
        /// </summary>
        float _nextTimeActivate;

        public TPCAbilityFightingByHands(DataTPC data)
            : base(data)
        {

        }
        public override int Codition()
        {
            if (_tpcData.AbilityActivData.CanMeleeAttack) return 8;
            else return 0;
        }
        protected override void Start()
        {
            _tpcData.HumanInteractiveObject.OnAddActiveInteraction += OnAddActiveInteraction;
            _tpcData.HumanInteractiveObject.OnRemoveActiveInteraction += OnRemoveActiveInteraction;

            // Replays interactions that began before activation, since the events only report
            // later changes.
            foreach (var intr in _tpcData.HumanInteractiveObject.ActiveInteractions)
            {
                OnAddActiveInteraction(intr);
            }
        }

        /// <summary>
        /// Unsubscribing keeps the handlers from updating fields while the ability is inactive; the
        /// fields are reset so that a later `Start` begins clean.
        /// </summary>
        protected override void Exit()
        {
            _tpcData.HumanInteractiveObject.OnAddActiveInteraction -= OnAddActiveInteraction;
            _tpcData.HumanInteractiveObject.OnRemoveActiveInteraction -= OnRemoveActiveInteraction;

            if (_attackByKickAction != null)
            {
                RemoveTPCAction(_attackByKickAction);
            }
            _attackByKickAction = null;

            _currentAttackInteraction = null;
            _currentPreperingAttackInter = null;
            _currentDamageInteraction = null;
        }

        void OnAddActiveInteraction(DZInteractiveObject.Interaction intr)
        {

            if (intr is DZInteractiveObject.AttackInteraction)
            {
                _currentAttackInteraction = intr as DZInteractiveObject.AttackInteraction;
            }
            if (intr is DZInteractiveObject.AttackPreperingInteraction)
            {
                _currentPreperingAttackInter = intr as DZInteractiveObject.AttackPreperingInteraction;
            }

            // Only damage aimed at this character and flagged `InFalling` blocks kicking.
            if (intr is DZInteractiveObject.DamageInteraction && (intr as DZInteractiveObject.DamageInteraction).SubmessiveObject as DZInteractiveObject.Human == _tpcData.HumanInteractiveObject && (intr as DZInteractiveObject.DamageInteraction).InFalling)
            {
                _currentDamageInteraction = intr as DZInteractiveObject.DamageInteraction;
            }
        }

        void OnRemoveActiveInteraction(DZInteractiveObject.Interaction intr)
        {
            if (intr == _currentAttackInteraction) _currentAttackInteraction = null;
            if (intr == _currentPreperingAttackInter) _currentPreperingAttackInter = null;
            if (intr == _currentDamageInteraction) _currentDamageInteraction = null;
        }

        protected override void FixedUpdate(float deltaTime)
        {
            if (_currentAttackInteraction == null && _currentPreperingAttackInter == null && _currentDamageInteraction == null)
            {
                // Example: a kick chosen at time 10 sets the cooldown to 13, so the action
                // reappears on the first fixed step after 13.
                if (_attackByKickAction == null && _nextTimeActivate < UnityEngine.Time.time)
                {
                    _attackByKickAction = new TPCActionAttack(OnAttackKickInput, TPCActionAttack.AttackTypes.kick);
                    AddTPCAction(_attackByKickAction);
                }
            }
            else
            {
                if (_attackByKickAction != null)
                {
                    RemoveTPCAction(_attackByKickAction);
                    _attackByKickAction = null;
                }
            }
        }

        private void OnAttackKickInput()
        {
            if (_attackByKickAction != null)
            {
                RemoveTPCAction(_attackByKickAction);
                _attackByKickAction = null;
            }
            _nextTimeActivate = UnityEngine.Time.time + 3f;
            // If starting this interaction raises `OnAddActiveInteraction`, it becomes
            // `_currentAttackInteraction`, and `FixedUpdate` keeps the kick withheld until that
            // interaction is removed.
            new DZInteractiveObject.AttackInteraction(_tpcData.HumanInteractiveObject, new DZInteractiveObject.MeleeWeapon(1.5f, 0, 1, 0.5f, 0, 0, null, 1), TPCActionAttack.AttackTypes.kick).Start();
        }
    }

}
