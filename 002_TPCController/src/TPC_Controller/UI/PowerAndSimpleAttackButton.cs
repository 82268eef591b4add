/*
 * One button for both attack kinds, told apart by how long it is held. A release within 0.2 s
 * fires AnyAttack as a simple attack. A longer hold starts StartPrepering on each frame, and the
 * later release fires AnyAttack only if an AttackPreperingInteraction is active. The button's
 * interactable flag follows whether an attack is offered. Each attack kind sends its analytics
 * event once, guarded by a PlayerPrefs flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.UI
{
    public class PowerAndSimpleAttackButton : BaseBtnLogic
    {
        /// <summary>
        /// Seconds held in the current press; reset on pointer down and increased only while
        /// pressed.
        /// </summary>
        private float _pressedTime;
        private bool _isPressed;

        private Button _button;

        #region unian analytic
        private const string analyticAttack = "Fight_Attack";
        private const string analyticForceAttack = "Fight_Force_Attack";

        /// <summary>
        /// The PlayerPrefs flag is set to 1 before sending, so the event is sent once while the
        /// stored preferences keep that flag, including after a restart.
        /// </summary>
        private void SendAnalyticAttack()
        {
            if (PlayerPrefs.GetInt("SavedFight_Attack", 0) == 0)
            {
                PlayerPrefs.SetInt("SavedFight_Attack", 1);
                MediatorUnityAnalytics.SendEvent(analyticAttack, new System.Collections.Generic.Dictionary<string, object>());
            }
        }

        private void SendAnalyticPowerAttack()
        {
            if (PlayerPrefs.GetInt("SavedFight_Force_Attack", 0) == 0)
            {
                PlayerPrefs.SetInt("SavedFight_Force_Attack", 1);
                MediatorUnityAnalytics.SendEvent(analyticForceAttack, new System.Collections.Generic.Dictionary<string, object>());
            }
        }
        #endregion unian analytic

        protected override void Start()
        {
            base.Start();

            // Update relies on this Button; base.Start stays first so the pointer triggers are
            // still installed.
            _button = GetComponent<Button>();
        }

        protected override void Update()
        {
            if (TPCStaticActionListner.TPCHuman == null)
            {
                _button.interactable = false;

                return;
            }

            _button.interactable = TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack != null;

            if (_isPressed)
            {
                _pressedTime += Time.deltaTime;

                // Past the 0.2 s threshold, StartPrepering is started again on every frame of the
                // hold; at 60 fps a 0.5 s hold sends it about 18 times.
                if (_pressedTime > 0.2f)
                    if (TPCStaticActionListner.TPCHuman.Actions.Attacks.StartPrepering != null)
                        TPCStaticActionListner.TPCHuman.Actions.Attacks.StartPrepering.StartAction();
            }
        }

        protected override void BtnDown(PointerEventData data)
        {
            _isPressed = true;

            _pressedTime = 0;
        }

        protected override void BtnUp(PointerEventData data)
        {
            if (TPCStaticActionListner.TPCHuman == null)
            {
                _isPressed = false;

                return;
            }

            // Example: a release after 0.15 s fires AnyAttack and the simple-attack event, while a
            // release after 0.5 s tries the power attack instead.
            if (_pressedTime <= 0.2f)
            {
                if (TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack != null)
                {
                    TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack.StartAction();
                    SendAnalyticAttack();
                }
            } 
            else
            {
                TryExecutePowerAttack();
            }

            _isPressed = false;
        }

        /// <summary>
        /// Disabling the button in the middle of a hold releases any charged attack and ends the
        /// press.
        /// </summary>
        protected override void OnDisable()
        {
            TryExecutePowerAttack();
            _isPressed = false;
        }
        private void TryExecutePowerAttack()
        {
            if (TPCStaticActionListner.TPCHuman == null) return;

            // Only the first AttackPreperingInteraction matters; the method returns after it
            // whether or not an attack was offered.
            foreach (Interaction inter in TPCStaticActionListner.TPCHuman.ActiveInteractions)
            {
                if (inter is AttackPreperingInteraction)
                {
                    if (TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack != null)
                    {
                        TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack.StartAction();
                        SendAnalyticPowerAttack();
                    }
                    return;
                }
            }
        }
    }
}
