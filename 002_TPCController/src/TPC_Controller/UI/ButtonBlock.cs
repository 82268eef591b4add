/*
 * Hold-to-block button. Pointer down and up set a pressed flag. Every frame, SetBlock sends
 * BlockStart while pressed or BlockStop while not, and swaps two optional panels to match.
 * Disabling the component clears the press and stops the block, so blocking does not continue
 * while the button is hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

namespace TPC_Controller.UI
{
    public class ButtonBlock : BaseBtnLogic
    {
        [SerializeField]
        private GameObject _panelOnPressed;
        [SerializeField]
        private GameObject _panelOnNotPressed;

        private bool _isPressed;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Scales the joystick range with screen width against a 1280 px base, clamped to
            // 50..500. For example, width 1920 gives 150, 640 gives 50, and 320 gives 25, which is
            // raised to 50.
            if (GetComponent<Joystick>() != null)
                GetComponent<Joystick>().MovementRange = Mathf.Clamp((int)(100 * Screen.width / 1280f), 50, 500);
        }

        protected override void OnDisable()
        {
            _isPressed = false;

            if (TPCStaticActionListner.TPCHuman != null)
                if (TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop != null)
                    TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop.StartAction();
        }

        protected override void Update()
        {
            // The button counts as enabled when either block action exists, so a human that offers
            // only BlockStop still shows it as active.
            if (TPCStaticActionListner.TPCHuman == null || (TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart == null && TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop == null))
                BtnEnable = false;
            else
                BtnEnable = true;

            // Called every frame, so the block action is sent again each frame rather than only
            // when the state changes.
            SetBlock();
        }

        protected override void BtnDown(PointerEventData data)
        {
            _isPressed = true;
        }

        private void SetBlock()
        {
            if (_isPressed)
            {
                if (TPCStaticActionListner.TPCHuman != null)
                {
                    if (TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart != null)
                        TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart.StartAction();
                }

                if (_panelOnPressed != null)
                    _panelOnPressed.SetActive(true);

                if (_panelOnNotPressed != null)
                    _panelOnNotPressed.SetActive(false);
            }
            else
            {
                if (TPCStaticActionListner.TPCHuman != null)
                {
                    if (TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop != null)
                        TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStop.StartAction();
                }

                if (_panelOnPressed != null)
                    _panelOnPressed.SetActive(false);

                if (_panelOnNotPressed != null)
                    _panelOnNotPressed.SetActive(true);
            }
        }

        protected override void BtnUp(PointerEventData data)
        {
            _isPressed = false;
        }
    }
}
