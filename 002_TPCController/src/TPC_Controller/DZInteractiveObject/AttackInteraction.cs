/*
 * Runs one melee swing as a timed interaction between a Human and its MeleeWeapon. Starting it
 * breaks the attacker's preparing and weapon-block interactions, scales the damage delay and swing
 * length by the speed multiplier, and picks the swing animation. Each Update counts both timers
 * down. During the second half of the delay it holds a non-animated BlockInteraction on the
 * weapon. When the delay runs out it drops that block, picks a target in a cone, turns the
 * attacker toward it and starts a DamageInteraction. If the helper block is hit first, the swing
 * breaks and deals no damage.
 */
using UnityEngine;




namespace TPC_Controller.DZInteractiveObject
{
    public class AttackInteraction : Interaction
    {
        private MeleeWeapon _meleeWeapon = null;
        private TPCActionAttack.AttackTypes _attackType = TPCActionAttack.AttackTypes.toLeft;

        /// <summary>
        /// Helper block for the second half of the damage delay; it is non-null only between
        /// GenerateBock and RemoveBlock.
        /// </summary>
        private BlockInteraction _blockWithAttack = null;

        private float _timeDamageDelay;
        private float _timeAttackDuration;
        /// <summary>
        /// Keeps the hit from being resolved twice in one swing; VirtualStart resets it on every
        /// start.
        /// </summary>
        private bool _damageReciveComplited;
        private bool _blockDamaged = false;

        /// <summary>
        /// Both multipliers must be set before Start, because VirtualStart reads the speed and
        /// CreatDamageParams reads the power.
        /// </summary>
        private float _powerMultiplier = 1;
        private float _speedMultiplier = 1;



        public AttackInteraction(Human masterObject, 
                                 MeleeWeapon submessiveObject,
                                 TPCActionAttack.AttackTypes attackType) : 
                                 base(masterObject, submessiveObject)
        {
            _attackType     = attackType;

            _meleeWeapon    = submessiveObject;
        }





        public MeleeWeapon MeleeWeapon
        {
            get{return _meleeWeapon;}
        }

        public TPCActionAttack.AttackTypes AttackType
        {
            get{return _attackType;}
        }


        public float PowerMultiplier
        {
            get{return _powerMultiplier;}
            set{_powerMultiplier = value;}
        }
        public float SpeedMultiplier
        {
            get{return _speedMultiplier;}
            set{_speedMultiplier = value;}
        }


        public float TimeDamageDelay
        {
            get{return _timeDamageDelay;}
        }
        /// <summary>
        /// Once outside code sets this to true, Update no longer deals damage for this swing.
        /// </summary>
        public bool DamageReciveComplited
        {
            get{return _damageReciveComplited;}
            set{_damageReciveComplited = value;}
        }





        protected override void VirtualStart()
        {
            _damageReciveComplited = false;


            //применение скоростей атаки
            _timeDamageDelay = Mathf.Clamp(_meleeWeapon.DamageDelay / _speedMultiplier, 0.4f, 1f);
            // Both times are divided by the speed multiplier and clamped, the delay to 0.4–1 s and
            // the duration to 0.8–2 s. Example: DamageDelay 0.6 and AttackDuration 1.2 at speed 2
            // give 0.3, raised to 0.4, and 0.6, raised to 0.8.
            _timeAttackDuration = Mathf.Clamp(_meleeWeapon.AttackDuration / _speedMultiplier, 0.8f, 2f);

            // ActiveInteractions returns a copy, so breaking entries inside this loop does not
            // disturb it. Only weapon blocks are broken; armor blocks, whose MeleeWeapon is null,
            // stay active.
            foreach (var intr in MasterObject.ActiveInteractions)
            {
                if (intr is AttackPreperingInteraction)
                {
                    intr.Break();
                }
                if (intr is BlockInteraction)
                {
                    var block = intr as BlockInteraction;
                    if (block.MeleeWeapon!=null)
                    {
                        block.Break();
                    }
                }
            }

            (MasterObject as Human).Data.AnimatorTPC.SetFloat("AttackSpeedMultiplier", (1 / _timeAttackDuration));

            // The animator speed set just above is the inverse of the clamped duration, e.g. 1.25
            // for 0.8 s.
            SetAnimation();
        }
        private void SetAnimation()
        {
            TPC_Animator.AnimationType type = TPC_Animator.AnimationType.attackBySwordToRight;

            switch (_attackType)
            {
                case TPCActionAttack.AttackTypes.toRigth:
                    type = TPC_Animator.AnimationType.attackBySwordToRight;
                    break;

                case TPCActionAttack.AttackTypes.toLeft:
                    type = TPC_Animator.AnimationType.attackBySwordToLeft;
                    break;

                case TPCActionAttack.AttackTypes.toForward:
                    type = TPC_Animator.AnimationType.attackBySwordToForward;
                    break;

                case TPCActionAttack.AttackTypes.kick:
                    type = TPC_Animator.AnimationType.attackKickByRightLeg;
                    break;
            }

            // When this swing is already the current animation, the type is first set to none, so
            // the final assignment changes it from none rather than repeating the same value.
            if ((MasterObject as Human).Data.CurrentAnimationType == type)
            {
                (MasterObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.none;
            }
            (MasterObject as Human).Data.CurrentAnimationType = type;
        }




        /// <summary>
        /// Creates the helper block at most once per swing. It is built non-animated, so it only
        /// changes damage, and its OnDamage ends the swing through OnBlockReaction.
        /// </summary>
        private void GenerateBock()
        {
            if (_blockWithAttack != null)
            {
                return;
            }

            _blockWithAttack = new BlockInteraction(MasterObject as Human, _meleeWeapon, false);
            _blockWithAttack.Start();
            _blockWithAttack.OnDamage += OnBlockReaction;
            _blockDamaged = false;
        }
        private void RemoveBlock()
        {
            if (_blockWithAttack != null)
            {
                _blockWithAttack.Break();
                _blockWithAttack.OnDamage -= OnBlockReaction;
                _blockWithAttack = null;
            }
        }
        /// <summary>
        /// A hit on the helper block cancels the swing; Break then removes the block through
        /// VirtualBreak.
        /// </summary>
        private void OnBlockReaction()
        {
            _blockDamaged = true;
            Break();
        }


        protected override void VirtualBreak()
        {
            base.VirtualBreak();

            RemoveBlock();
        }



        public override void Update (float deltaTime)
        {
            base.Update(deltaTime);


            // The swing ends when its duration runs out, whether or not the damage point was
            // reached. A clamped delay of 1 s with a duration of 0.8 s ends before any hit.
            _timeAttackDuration -= deltaTime;
            if (_timeAttackDuration < 0)
            {
                Break();
                return;
            }

            if (_timeDamageDelay > 0)
            {
                _timeDamageDelay -= deltaTime;
                // This compares the remaining time with half of the weapon's unscaled DamageDelay.
                // With DamageDelay 0.6, the block appears once less than 0.3 s remains.
                if (_timeDamageDelay < _meleeWeapon.DamageDelay / 2)
                {
                    GenerateBock();
                }


                if (_timeDamageDelay <= 0 && !_damageReciveComplited)
                {
                    _damageReciveComplited = true;

                    //работа засечки и выявления цели для нанесения урона
                    RemoveBlock();
                    if (_blockDamaged)
                    {
                        return;
                    }

                    Transform receivor = GetClosestItemToDamage();

                    if (receivor != null)
                    {
                        // Turns the attacker about its up axis by the angle between its forward
                        // and the target, with the sign taken from the target's local x. Local (1,
                        // 0, 1) gives +45°, and (-1, 0, 1) gives -45°.
                        Vector3 vectorToReceivor = MasterObject.ObjTransform.InverseTransformPoint(receivor.position);
                        MasterObject.ObjTransform.Rotate(MasterObject.ObjTransform.up, Vector3.Angle(vectorToReceivor.normalized, Vector3.forward) * (vectorToReceivor.x>0 ? 1:-1), Space.World);

                        var receivorHuman = InteractiveObject.Get(receivor) as Human;
                        if (receivorHuman != null)
                        {
                            var interaction = new DamageInteraction(this,
                                                                    CreatDamageParams(receivorHuman),
                                                                    MasterObject as Human,
                                                                    receivorHuman);
                            interaction.Start();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Searches an overlap sphere one unit along the attacker's up vector, with radius
        /// AttackDistance times the multiplier, for Humans other than the attacker and the weapon.
        /// A candidate is dropped when a ray on layer mask 1 between the two visible positions hits
        /// anything. Returns the chosen Human's transform, or null.
        /// </summary>
        private Transform GetClosestItemToDamage(float attackDistMultiplier = 1)
        {
            Human target = null;
            if (MasterObject == null || MasterObject.ObjTransform == null)
            {
                return null;
            }

            var colliders = Physics.OverlapSphere(MasterObject.ObjTransform.position + MasterObject.ObjTransform.up, _meleeWeapon.AttackDistance * attackDistMultiplier);
            foreach (var item in colliders)
            {
                var human = InteractiveObject.Get(item.transform) as Human;
                if (human != null &&
                    human.ObjTransform != null &&
                    human.ObjTransform != MasterObject.ObjTransform &&
                    human.ObjTransform != SubmessiveObject.ObjTransform)
                {
                    if(Physics.Raycast(MasterObject.GetVisiblePos(), (human.GetVisiblePos() - MasterObject.GetVisiblePos()).normalized, (human.GetVisiblePos() - MasterObject.GetVisiblePos()).magnitude, 1))
                    {
                        continue;
                    }


                    // The cone test runs in the attacker's local space with a 20° half-angle,
                    // widened to 40° when local z is below 1. Example: a target at local (0.5, 0,
                    // 0.8) is 32° off forward and passes only because z < 1.
                    Vector3 humanDirRelativeFirstMan = MasterObject.ObjTransform.InverseTransformPoint(human.ObjTransform.position);

                    float angleAttack = 20;
                    if (humanDirRelativeFirstMan.z < 1)
                    {
                        angleAttack = 40;
                    }
                    if (Vector3.Angle(humanDirRelativeFirstMan.normalized, Vector3.forward) < angleAttack)
                    {
                        // The first candidate in the cone is taken. A later one replaces it when
                        // it is alive and closer, or whenever the current choice is dead, so a
                        // living target beats a dead one at any distance.
                        if (target == null)
                        {
                            target = human;
                            continue;
                        }

                        if ((human.Data.CurrentRagdollState != DataTPC.RagdollState.dead && 
                            Vector3.Distance(human.ObjTransform.position, MasterObject.ObjTransform.position) < Vector3.Distance(target.ObjTransform.position, MasterObject.ObjTransform.position)) ||
                            target.Data.CurrentRagdollState == DataTPC.RagdollState.dead)
                        {
                            target = human;
                        }
                    }
                }
            }

            if (target == null)
            {
                return null;
            }

            return target.ObjTransform;
        }


        /// <summary>
        /// Damage is AttackPower and push is PushPower, each times the power multiplier
        /// (AttackPower 5 at 1.5 gives 7.5). The direction is the normalized vector from attacker
        /// to target, and the point is the target's spine bone. A null target returns null.
        /// </summary>
        private DamageParameters CreatDamageParams (Human human)
        {
            if (human == null)
            {
                return null;
            }


            Vector3 vector = (human.ObjTransform.position - MasterObject.ObjTransform.position).normalized;

            return new DamageParameters(MasterObject,
                                        _meleeWeapon.AttackPower * _powerMultiplier,
                                        vector,
                                        human.Data.AnimatorTPC.GetBoneTransform(HumanBodyBones.Spine).position,
                                        _meleeWeapon.PushPower * _powerMultiplier);
        }

        /// <summary>
        /// Dry run of the hit, using 1.3 times the reach and reporting the target through human.
        /// Each active block on the target then adjusts the result through RecalculateDamag, the
        /// same call a real hit makes, including its drain of weapon block power and its OnDamage
        /// call.
        /// </summary>
        public DamageParameters PredictDamageParams(
                                                out Human human)
        {
            DamageParameters damag = null;


            human = null;
            Transform receivor = GetClosestItemToDamage(1.3f);


            if (receivor == null)
            {
                return null;
            }
            human = InteractiveObject.Get(receivor) as Human;
            damag = CreatDamageParams(human);

            if (damag == null)
            {
                return null;
            }
            foreach (var intr in human.ActiveInteractions)
            {
                if (intr is BlockInteraction)
                {
                    (intr as BlockInteraction).RecalculateDamag(damag);
                }
            }

            return damag;
        }
    }
}
