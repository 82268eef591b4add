/*
 * Attack button with an optional charge. Pointer down starts the StartPrepering action when it is
 * offered. Pointer up fires AnyAttack, unless a preparation was started and has already ended.
 * Update shows the active image only while the human exists and offers an attack.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller.UI
{
    public class AttackButton : BaseBtnLogic
    {
        private bool _preperingAttack;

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
            if (TPCStaticActionListner.TPCHuman == null) return;

            if (TPCStaticActionListner.TPCHuman.Actions.Attacks.StartPrepering != null)
            {
                TPCStaticActionListner.TPCHuman.Actions.Attacks.StartPrepering.StartAction();
                // Records that this press began a preparation, so the release knows to look for
                // it.
                _preperingAttack = true;
            }
            else
                _preperingAttack = false;
        }

        protected override void BtnUp(PointerEventData data)
        {
            if (TPCStaticActionListner.TPCHuman == null) return;

            // After a started preparation, release attacks only while an
            // AttackPreperingInteraction is still among the human's active interactions; if none
            // is found the flag stays false and nothing fires. If there was no StartPrepering at
            // press time, the flag is false and release attacks straight away.
            if (_preperingAttack)
            {
                _preperingAttack = false;

                foreach (Interaction inter in TPCStaticActionListner.TPCHuman.ActiveInteractions)
                {
                    if (inter is AttackPreperingInteraction)
                    {
                        _preperingAttack = true;

                        break;
                    }
                }

                if (!_preperingAttack) return;
            }

            if (TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack != null)
            {
                TPCStaticActionListner.TPCHuman.Actions.Attacks.AnyAttack.StartAction();
            }
        }
    }
}
