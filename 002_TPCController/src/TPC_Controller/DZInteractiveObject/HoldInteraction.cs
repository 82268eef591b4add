/*
 * Interaction in which a Human holds a takeble object in one taking type, with a hold animation
 * type attached. On start it breaks the master's take interaction on the same object and any other
 * hold of that object with a different taking type, parents onBody objects to the master, and
 * picks the hold animation. While it is active, each update regenerates a melee weapon's block
 * power. On break it zeroes that power and pushes the freed hand effectors onto the Human's stop
 * stack.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
	public class HoldInteraction : Interaction
    {
        private HoldAnimationTypes _holdType;
        private TakingTypes _takingType = TakingTypes.inRightHand;
        private Human _human;
        private MeleeWeapon _meleeWeapon;

        public HoldInteraction(TakingTypes takingType, Human masterObject, TakebleObject submessiveObject, HoldAnimationTypes holdType) : base(masterObject, submessiveObject)
        {
            _takingType = takingType;
            _holdType = holdType;
            _human = masterObject;
        }

        public TakingTypes TakingType
        {
            get { return _takingType; }
        }

        public HoldAnimationTypes HoldType
        {
            get { return _holdType; }
        }

        /// <summary>
        /// Scans the object's active interactions for a hold in which the object is the submissive
        /// side and returns the first such taking type; a null object or no such hold gives none.
        /// </summary>
        public static TakingTypes GetCurrentTakingType(InteractiveObject intrObj)
        {
            if (intrObj == null) return TakingTypes.none;

            foreach (Interaction intr in intrObj.ActiveInteractions)
            {
                HoldInteraction hIntr = intr as HoldInteraction;
                if (hIntr != null && intr.SubmessiveObject == intrObj)
                {
                    return hIntr.TakingType;
                }
            }

            return TakingTypes.none;
        }

        protected override void VirtualStart()
        {
            _meleeWeapon = SubmessiveObject as MeleeWeapon;
            foreach (Interaction intr in MasterObject.ActiveInteractions)
            {
                if (intr is TakeInteraction && intr.SubmessiveObject == SubmessiveObject)
                {
                    intr.Break();
                }
                if (intr is HoldInteraction && intr.SubmessiveObject == SubmessiveObject && (intr as HoldInteraction).TakingType != TakingType)
                {
                    intr.Break();
                }
            }
            if (TakingType == TakingTypes.none)
            {
                Break();
            }
            // onBody items snap to the master's own transform origin rather than to a hand pivot.
            if (TakingType == TakingTypes.onBody)
            {
                SubmessiveObject.ObjTransform.parent = MasterObject.ObjTransform;
                SubmessiveObject.ObjTransform.localPosition = Vector3.zero;
                SubmessiveObject.ObjTransform.localRotation = Quaternion.identity;
            }

            CalculateTargetHoldType();
        }

        protected override void VirtualBreak()
        {
            CalculateTargetHoldType();
            if (_meleeWeapon != null)
            {
                _meleeWeapon.CurrentBlockPower = 0;
            }
            // Human.Update releases pushed effectors one per update, zeroing their IK weights and
            // stopping their interactions; inBothHands frees both hands, and other taking types
            // push nothing.
            switch (_takingType)
            {
                case TakingTypes.inRightHand:
                    _human.StopStack.Push(FullBodyBipedEffector.RightHand);
                    break;
                case TakingTypes.inLeftHand:
                    _human.StopStack.Push(FullBodyBipedEffector.LeftHand);
                    break;
                case TakingTypes.inBothHands:
                    _human.StopStack.Push(FullBodyBipedEffector.RightHand);
                    _human.StopStack.Push(FullBodyBipedEffector.LeftHand);
                    break;
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (_meleeWeapon != null)
            {
                // MoveTowards moves block power toward MaxBlockPower by at most the amount
                // WeaponBlockRegeneration returns for this frame, without passing it.
                _meleeWeapon.CurrentBlockPower = Mathf.MoveTowards(_meleeWeapon.CurrentBlockPower, _meleeWeapon.MaxBlockPower, MathFunctions.WeaponBlockRegeneration(deltaTime, _meleeWeapon.MaxBlockPower));
            }
        }


        /// <summary>
        /// Starts from neutral and takes the hold type of each active hold that uses oneHandSword
        /// or twoHandSword, so the last such hold in iteration order wins; with no sword hold the
        /// master returns to neutral.
        /// </summary>
        private void CalculateTargetHoldType()
        {
            HoldAnimationTypes tmpAnim = HoldAnimationTypes.neutral;

            foreach (Interaction intr in MasterObject.ActiveInteractions)
            {
                if (intr is HoldInteraction)
                {
                    if ((intr as HoldInteraction).HoldType == HoldAnimationTypes.oneHandSword || (intr as HoldInteraction).HoldType == HoldAnimationTypes.twoHandSword)
                    {
                        tmpAnim = (intr as HoldInteraction).HoldType;
                    }
                }
            }
            (MasterObject as Human).SetHoldAnimation(tmpAnim);
        }
	}
}
