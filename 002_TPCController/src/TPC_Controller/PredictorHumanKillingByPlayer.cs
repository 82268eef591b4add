/*
 * Watches the player's attacks and, 0.1 s after each attack starts, predicts its damage once. If a
 * currently living victim would drop to 0 health or below, it asks CameraShowingInterestingEvents
 * to show the kill. Each FixedUpdate calls Work and then InitPlayer, which subscribes to
 * TPCStaticActionListner.TPCHuman the first time that is available. The event handlers set and
 * clear the tracked attack that Work times.
 */
namespace TPC_Controller
{
    using AdapterRPGtoTPC;
    using DZ_RPG_Engine;
    using TPC_Controller.DZInteractiveObject;
    using UnityEngine;

    public class PredictorHumanKillingByPlayer : MonoBehaviour
    {
        Human _player;
        AttackInteraction _attackIntr;

        float _timeFromBeginAttack;
        bool _predicationCompleted;



        public PredictorHumanKillingByPlayer()
        {
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
            if (_player == null)
            {
                return;
            }
            _player.OnAddActiveInteraction -= OnAddInteraction;
            _player.OnRemoveActiveInteraction -= OnRemoveInteraction;
        }

        /// <summary>
        /// Work runs before InitPlayer, so the subscription made on the first step that finds the
        /// player only takes effect from the next step on.
        /// </summary>
        private void FixedUpdate()
        {
            Work(Time.fixedDeltaTime);
            InitPlayer();
        }

        void InitPlayer()
        {
            if (_player != null)
            {
                return;
            }
            _player = TPCStaticActionListner.TPCHuman;
            if (_player == null)
            {
                return;
            }
            _player.OnAddActiveInteraction += OnAddInteraction;
            _player.OnRemoveActiveInteraction += OnRemoveInteraction;
        }

        void OnAddInteraction(Interaction intr)
        {
            AttackInteraction attackIntr = intr as AttackInteraction;
            if (attackIntr == null)
            {
                return;
            }
            _attackIntr = attackIntr;

            _timeFromBeginAttack = 0;
            _predicationCompleted = false;

        }

        void OnRemoveInteraction(Interaction intr)
        {
            if (_attackIntr == intr)
            {
                _attackIntr = null;
            }
        }

        /// <summary>
        /// The timer resets whenever no attack is tracked. A tracked attack triggers the prediction
        /// once, after 0.1 s.
        /// </summary>
        void Work(float deltaTime)
        {
            if (_attackIntr == null)
            {
                _timeFromBeginAttack = 0;
                _predicationCompleted = false;
                return;
            }
            _timeFromBeginAttack += deltaTime;
            if (_timeFromBeginAttack < 0.1f || _predicationCompleted)
            {
                return;
            }

            CalcChanse();
        }

        /// <summary>
        /// Returns 1 for a predicted kill and 0 otherwise; Work discards the value.
        /// </summary>
        float CalcChanse()
        {
            _predicationCompleted = true;

            Human predictHumanPersona;
            DamageParameters damagParam = _attackIntr.PredictDamageParams(out predictHumanPersona);

            if (damagParam == null)
            {
                return 0f;
            }

            HumanCharacter predictVictim = RPGGOTransformsManager.GetRPGGO(predictHumanPersona.ObjTransform) as HumanCharacter;

            // Example: health 8 and damage 10 give -2, which counts as a kill; a victim already at
            // 0 is skipped.
            if (predictVictim.CurrentHealth > 0 && predictVictim.CurrentHealth - damagParam.ValueDamag <= 0)
            {
                CameraShowingInterestingEvents.OnPredictHumanKilling(predictHumanPersona.ObjTransform, 0.03f);
                return 1f;
            }

            return 0f;
        }
    }
}
