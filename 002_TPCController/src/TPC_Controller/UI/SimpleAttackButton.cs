/*
 * Attack button that fires AnyAttack as soon as the pointer goes down, with no charge. It shows
 * its active image only while the human exists and offers an attack.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TPC_Controller.UI
{
    public class SimpleAttackButton : BaseBtnLogic
    {
        protected override void Update()
        {
            if (TPCStaticActionListner.TPCHuman == null)
            {
                BtnEnable = false;

                return;
            }

            if (TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack != null)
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
            // Acts on press rather than release; pointer up keeps the empty base handler.
            if (TPCStaticActionListner.TPCHuman == null) return;

            if (TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack != null)
                TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack.StartAction();
        }
    }
}
