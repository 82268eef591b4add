/*
 * Charge-and-release attack button. Pointer down starts the StartPrepering action. Release, or
 * disabling the component, fires AnyAttack only if an AttackPreperingInteraction is still active
 * on the human. Update shows the active image only while StartPrepering exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.UI
{
    public class PowerAttackButton : BaseBtnLogic
    {
        protected override void Update()
        {
            if (TPCStaticActionListner.TPCHuman == null)
            {
                BtnEnable = false;

                return;
            }

            // The image state depends on StartPrepering alone, not on AnyAttack.
            if (TPCStaticActionListner.TPCHuman.Actions.Attacks.StartPrepering != null)
            {
                BtnEnable = true;
            }
            else
            {
                BtnEnable = false;
            }
        }

        protected override void BtnDown(PointerEventData data)
        {
            if (TPCStaticActionListner.TPCHuman == null) return;

            if (TPCStaticActionListner.TPCHuman.Actions.Attacks.StartPrepering != null)
            {
                TPCStaticActionListner.TPCHuman.Actions.Attacks.StartPrepering.StartAction();
            }
        }

        protected override void BtnUp(PointerEventData data)
        {
            TryExecutePowerAttack();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Disabling the button while charging still releases the attack, so a charge started
            // before the button was hidden still fires.
            TryExecutePowerAttack();
        }

        private void TryExecutePowerAttack()
        {
            if (TPCStaticActionListner.TPCHuman == null) return;

            // Stops at the first AttackPreperingInteraction; when none is active, release does
            // nothing.
            foreach (Interaction inter in TPCStaticActionListner.TPCHuman.ActiveInteractions)
            {
                if (inter is AttackPreperingInteraction)
                {
                    if (TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack != null)
                    {
                        TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack.StartAction();
                    }
                    return;
                }
            }
        }
    }
}
