/*
 * Reduces incoming damage for a Human, either with a held melee weapon or with cloth armor, and
 * drives the block animations in the weapon case. DamageInteraction and
 * AttackInteraction.PredictDamageParams pass DamageParameters to RecalculateDamag. That call
 * lowers damage and push in place, drains the weapon's block power, fires OnDamage and plays a
 * reaction when the hit is fully stopped. While a weapon block is active, Update restores the
 * block pose half a second after the animation leaves the block, damage and attack states.
 * Non-animated instances, such as AttackInteraction's helper block, change damage only.
 */
using UnityEngine;
using System;




namespace TPC_Controller.DZInteractiveObject
{
    public class BlockInteraction : Interaction
    {
        private MeleeWeapon _meleeWeapon = null;
        private ClothArmor _clothArmor = null;

        /// <summary>
        /// Raised on each hit that passes the angle test; AttackInteraction subscribes to it to
        /// cancel its swing.
        /// </summary>
        public Action OnDamage;

        /// <summary>
        /// Countdown until the block pose is set again; zero means nothing is pending.
        /// </summary>
        float _deleyForSetAnimation = 0;
        /// <summary>
        /// Scales both the armor's and the weapon's block power in RecalculateDamag.
        /// </summary>
        private float _multiplier = 1;
        /// <summary>
        /// When false, every animation change in this class is skipped.
        /// </summary>
        private bool _animateble = true;





        public BlockInteraction(Human masterObject, MeleeWeapon submessiveObject, bool animateble = true) : 
                                base(masterObject, submessiveObject)
        {
            _animateble     = animateble;
            _meleeWeapon    = submessiveObject;
        }

        /// <summary>
        /// An armor block leaves _meleeWeapon null. Start then sets no animation, Update does
        /// nothing, and RecalculateDamag applies no angle limit.
        /// </summary>
        public BlockInteraction(Human masterObject, ClothArmor submessiveObject) : 
                                base(masterObject, submessiveObject)
        {
            _clothArmor     = submessiveObject;
        }



        public MeleeWeapon MeleeWeapon
        {
            get{return _meleeWeapon;}
        }
        public ClothArmor ClothArmor
        {
            get{return _clothArmor;}
        }


        public float Multiplier
        {
            get{return _multiplier;}
            set{_multiplier = value;}
        }






        protected override void VirtualStart()
        {
            if (_meleeWeapon != null)
            {
                SetAnimation();
            }
        }
        /// <summary>
        /// The exit pose plays only for animated blocks, and only when the Human is not in a
        /// damage, sword-attack or preparation animation. When the exit pose is already current, it
        /// is set to none first.
        /// </summary>
        protected override void VirtualBreak()
        {
            base.VirtualBreak();


            if (!_animateble)
            {
                return;
            }

            if ((MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.reciveDamage ||
                (MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.reciveBigDamage ||
                (MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.reciveMediumDamage)
                {
                    return;
                }

            if ((MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.attackBySwordToLeft ||
                (MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.attackBySwordToRight ||
                (MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.attackBySwordToForward ||
                (MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.preparingAttackBySword)
                {
                    return;   
                }
                     
            if ((MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.blockBySwordExit)
            {
                (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.none;
            }
            (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.blockBySwordExit;
        }
        private void SetAnimation()
        {
            if (!_animateble)
            {
                return;
            }

            if (_meleeWeapon != null)
            {
                // A weapon with AttackPower zero gets the shield pose, and any other weapon gets
                // the sword block pose; each is reset to none first when it is already current.
                if (_meleeWeapon.AttackPower == 0)
                {
                    if ((MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.blockByShield)
                    {
                        (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.none;
                    }
                    (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.blockByShield;
                }
                else
                {
                    if ((MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.blockBySword)
                    {
                        (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.none;
                    }
                    (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.blockBySword;
                }
            }
        }


        /// <summary>
        /// When a TakeInteraction is added on the master, a weapon block ends and an armor block
        /// stays.
        /// </summary>
        protected override void OnAddInteractionOnMaster(Interaction intr)
        {
            if (intr is TakeInteraction)
            {
                if (_clothArmor == null)
                {
                    Break();
                }
            }
        }


        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);



            if (_meleeWeapon != null)
            {
                if (_deleyForSetAnimation > 0)
                {
                    _deleyForSetAnimation -= deltaTime;
                    if (_deleyForSetAnimation <= 0)
                    {
                        SetAnimation();
                    }
                }
                else
                {
                    // Example: after DamageInteraction sets the animation back to none, this
                    // branch schedules 0.5 s, and later ticks count it down to SetAnimation. While
                    // a listed state is current the delay stays at zero.
                    if ((MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.blockBySword &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.blockByShield &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.reciveDamage &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.reciveMediumDamage &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.reciveBigDamage &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.attackBySwordToLeft &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.attackBySwordToRight &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.attackBySwordToForward &&
                        (MasterObject as Human).Data.CurrentAnimationType != TPC_Animator.AnimationType.preparingAttackBySword)
                    {
                        _deleyForSetAnimation = 0.5f;
                    }
                    else
                    {
                        _deleyForSetAnimation = 0;
                    }
                }
            }
        }




        public void RecalculateDamag(DamageParameters damag)
        {
            // damag.Vector points from attacker to defender, so a hit from straight ahead is 0°
            // from -forward and a hit from the side is 90°. A weapon ignores hits wider than its
            // BlockAngle.
            if (_meleeWeapon != null && Vector3.Angle(damag.Vector, -MasterObject.ObjTransform.forward) > _meleeWeapon.BlockAngle)
            {
                return;
            }
            
            // Keeps the damage from before any reduction; the weapon's block power drops by this
            // full amount, not by what is left after armor.
            float newDamageValue = damag.ValueDamag;

            if (_clothArmor != null)
            {
                damag.ValueDamag = MathFunctions.WeaponRecalculateDamageValue(damag.ValueDamag, _clothArmor.BlockPower *_multiplier);            
                // Push loses half of the scaled armor block power: BlockPower 4 at multiplier 1
                // removes 2, and push may go below zero.
                damag.ValuePush -= _clothArmor.BlockPower * _multiplier / 2;
            }

            if (_meleeWeapon != null)
            {
                damag.ValueDamag = MathFunctions.WeaponRecalculateDamageValue(damag.ValueDamag, _meleeWeapon.CurrentBlockPower * _multiplier);
                _meleeWeapon.CurrentBlockPower -= newDamageValue;
            }
           

            if (OnDamage != null)
            {
                OnDamage();
            }

            // The reaction pose plays only when the hit was fully absorbed.
            if (damag.ValueDamag <= 0)
            {
                OnBlockHit();
            }
        }


        private void OnBlockHit()
        {
            if (MeleeWeapon == null || !_animateble)
            {
                return;
            }

            if ((MasterObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.blockBySwordReaction)
            {
                (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.none;
            }
            (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.blockBySwordReaction;
        }
    }
}
