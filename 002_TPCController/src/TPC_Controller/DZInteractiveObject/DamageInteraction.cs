/*
 * Applies one hit from an attacking Human, the master, to a target Human, the submessive. The
 * constructor does the work before Start. It records damage and push as they were before blocking
 * and breaks the target's attacks and preparations. Then each active BlockInteraction on the
 * target reduces the parameters, and the reaction is picked from what is left. Start turns a
 * falling target toward the attacker. Update ends the interaction when its exit timer runs out and
 * is called from the attacker's loop.
 */
using UnityEngine;
using System;


namespace TPC_Controller.DZInteractiveObject
{
    public class DamageInteraction : Interaction
    {
        private DamageParameters _damag;
		private bool _breakOnStart = false;

		/// <summary>
		/// Marks the big and medium reactions; a later pushing hit on a target that is still
		/// falling gets no new reaction.
		/// </summary>
		private bool _inFalling = false;
		/// <summary>
		/// Seconds until Update breaks: 0.2 by default, 0.3 for a light hit, 1 for medium, 3.5 for
		/// big, and 0 when the target is already falling.
		/// </summary>
		private float _timeForExit = 0.2f;





        public DamageInteraction(AttackInteraction attackParent, DamageParameters damag, Human masterObject, Human submessiveObject) : 
                                 base(masterObject, submessiveObject)
        {    
            _damag = damag;
			DamageBeforeBlock = damag.ValueDamag;
            PushBeforeBlock = damag.ValuePush;


            //atack interraction breaking
			foreach (var intr in SubmessiveObject.ActiveInteractions)
			{
                if (intr is AttackInteraction)
                {
                    intr.Break();
                }
                if (intr is AttackPreperingInteraction)
                {
                    intr.Break();
                }
			}


            //block calculation
            bool blockInteractionIsActive = false;
			foreach (var intr in SubmessiveObject.ActiveInteractions)
			{
				if (intr is BlockInteraction)
				{
					(intr as BlockInteraction).RecalculateDamag(_damag);
                    blockInteractionIsActive = true;
				}
			}



            // Blocks can drive damage below zero, so it is clamped to 0; push is not clamped.
            if (_damag.ValueDamag < 0)
            {
                _damag.ValueDamag = 0;
            }


            // Push after blocking is checked first, and any positive push gives the big reaction
            // whatever the damage. Example: PushPower 3 against armor BlockPower 8 leaves 3 - 4 =
            // -1, so the damage branch runs.
            if (_damag.ValuePush > 0)
            {
                // This interaction is not yet started, so the loop sees only earlier hits on the
                // same target. If one of those is still falling, the new hit ends at once with no
                // animation or event.
                foreach (var intr in SubmessiveObject.ActiveInteractions)
                {
                    if (intr is DamageInteraction && intr.SubmessiveObject == SubmessiveObject)
                    {
                        var damage = intr as DamageInteraction;
                        if (damage.InFalling)
                        {
                            _timeForExit = 0;
                            return;
                        }
                    }
                }

                (SubmessiveObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.reciveBigDamage;
                _timeForExit = 3.5f;
                _inFalling = true;
            }
            else
            {
                if (_damag.ValueDamag > 0)
                {				
    				if (TPCGlobalEventSystem.OnDamage != null)
                    {
                        TPCGlobalEventSystem.OnDamage(_damag, SubmessiveObject);
                    }
                    


                    foreach (var intr in SubmessiveObject.ActiveInteractions)
					{
						if (intr is AttackInteraction)
						{
							intr.Break();
                            continue;
						}

						if (intr is AttackPreperingInteraction)
						{
                            intr.Break();
                        }
					}



                    // Damage above 3 after blocking gives the medium reaction and counts as
                    // falling; 3 or less gives the light reaction for 0.3 s.
                    if (Damag.ValueDamag > 3)
                    {
                        (SubmessiveObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.reciveMediumDamage;
                        _timeForExit = 1;
                        _inFalling = true;
                    }
                    else
                    {
                        _timeForExit = 0.3f;
                        (SubmessiveObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.reciveDamage;
                    }
                }
                else
                {                
                    // A hit left at zero damage raises the block event only if the target had a
                    // block; with no block, nothing happens.
                    if (blockInteractionIsActive)
                    {
                        if (TPCGlobalEventSystem.OnBlock != null)
                        {
                            TPCGlobalEventSystem.OnBlock(_damag, SubmessiveObject);
                        }
                    }              
                }
            }
            
        }

        public float DamageBeforeBlock
        {
            get; 
            private set;
        }
        public float PushBeforeBlock
        {
            get;
            private set;
        }
        public DamageParameters Damag
        {
            get{return _damag;}
        }
        public bool InFalling
        {
            get{return _inFalling;}
        }


        protected override void VirtualStart()
        {
            base.VirtualStart();


            if (!_inFalling)
            {
                return;
            }

            // -Vector points from the target toward the attacker and is flattened into a signed
            // yaw. An attacker directly to the target's right gives local (1, 0, 0), so the target
            // turns +90°.
            Vector3 localVector = SubmessiveObject.ObjTransform.InverseTransformVector(-_damag.Vector);
            localVector.y = 0;
            localVector.Normalize();

            float angle = 0;
            if (localVector.x > 0)
            {
                angle = Vector3.Angle(Vector3.forward, localVector);
            }
            else
            {
                angle = -Vector3.Angle(Vector3.forward, localVector);
            }

            SubmessiveObject.ObjTransform.Rotate(SubmessiveObject.ObjTransform.up, angle, Space.World);
        }

        public override void Update(float deltaTime)
        {
            base.Update (deltaTime);


            _timeForExit -= deltaTime;
            // The damage animation is cleared only if it is still current, so a newer animation
            // set elsewhere stays.
            if (_timeForExit < 0)
            {
                if ((SubmessiveObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.reciveDamage || 
                    (SubmessiveObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.reciveBigDamage || 
                    (SubmessiveObject as Human).Data.CurrentAnimationType == TPC_Animator.AnimationType.reciveMediumDamage)
                {
                    (SubmessiveObject as Human).Data.CurrentAnimationType = TPC_Animator.AnimationType.none;
                }

                Break();
            }
        }
    }
}
