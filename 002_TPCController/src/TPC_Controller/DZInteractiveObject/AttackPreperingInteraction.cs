/*
 * Puts a Human into the sword attack-preparation pose. Starting it breaks the master's weapon
 * blocks and running attacks, sets the preparing animation and marks the interaction ready.
 * Breaking it plays the preparation exit animation, but only when ready. AttackInteraction breaks
 * this interaction when a swing starts.
 */
using UnityEngine;


namespace TPC_Controller.DZInteractiveObject
{
    public class AttackPreperingInteraction : Interaction
    {
        private MeleeWeapon _meleeWeapon;
        /// <summary>
        /// Decides whether Break plays the exit animation.
        /// </summary>
        private bool _isReady = false;
        private float _timer;

        public AttackPreperingInteraction(Human masterObject, 
                                 MeleeWeapon submessiveObject) : 
                                 base(masterObject, submessiveObject)
        {
            _meleeWeapon    = submessiveObject;
        }


        public MeleeWeapon MeleeWeapon
        {
            get{return _meleeWeapon;}
        }
        public bool IsReady
        {
            get{return _isReady;}
        }


        protected override void VirtualStart()
        {
            // ActiveInteractions is a copy, so breaking entries here leaves the loop intact. Armor
            // blocks, whose MeleeWeapon is null, are kept.
            foreach (var intr in MasterObject.ActiveInteractions)
            {
                if (intr is BlockInteraction)
                {
                    var block = intr as BlockInteraction;
                    if (block.MeleeWeapon!=null)
                    {
                        block.Break();
                    }
                }
                if (intr is AttackInteraction)
                {
                    intr.Break();
                }
            }

            (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.preparingAttackBySword;

            _isReady = true;
        }

        protected override void VirtualBreak()
        {
            if (_isReady)
            {
                (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.preparingAttackBySwordExit;
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            _timer += deltaTime;

            if (_timer > 0.2f && !_isReady)
            {
                (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.preparingAttackBySword;
                _isReady = true;
            }
        }
    }
}
