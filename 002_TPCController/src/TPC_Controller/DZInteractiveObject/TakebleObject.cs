/*
 * An object that humans pick up through interactions. The constructor initializes every
 * TakeInteractionBuilder child with this object. ChecPosibleToTake reads the current taking state
 * from active hold interactions and picks a builder matching that state and the requested type;
 * StartTakeInteraction then uses that builder after breaking the human's competing holds. Adding
 * or removing a hold interaction recomputes physics. While held or being taken, the object's
 * rigidbodies are kinematic and its colliders are off. When released, they are restored, IK target
 * roots are reparented under the object, and the object is unparented on the next Update.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class TakebleObject: InteractiveObject
    {
        private HoldAnimationTypes _holdAnimationType;
        /// <summary>
        /// Starts true, matching an object that lies free in the world.
        /// </summary>
        private bool _physicEnebled = true;
        /// <summary>
        /// Set when physics is re-enabled, so the object is detached from its holder in the
        /// following Update rather than inside the setter.
        /// </summary>
        private bool _detachObjectInNextUpdate;
        /// <summary>
        /// Written by ChecPosibleToTake and used by StartTakeInteraction, so a successful check
        /// must come just before the start.
        /// </summary>
        private TakeInteractionBuilder _lastTakeInteractionBuilder;
        private Human _human;
        
        public TakebleObject(Transform takebleObjectTransform) : base (takebleObjectTransform)
        {
            if (ObjTransform == null)
            {
                return;
            }

            foreach (TakeInteractionBuilder takeInteractionBuilder in ObjTransform.GetComponentsInChildren<TakeInteractionBuilder>())
            {
                takeInteractionBuilder.Init(this);
            }
        }

        /// <summary>
        /// Acts only on a change: every child rigidbody gets isKinematic equal to the opposite of
        /// the value and zero linear and angular velocity, and every child collider is enabled or
        /// disabled to match.
        /// </summary>
        bool PhysicEnebled {
            get {
                return _physicEnebled;
            }
            set {

                if (_physicEnebled != value)
                {

                    foreach (Rigidbody body in ObjTransform.GetComponentsInChildren<Rigidbody>())
                    {
                        body.isKinematic = !value;
                        body.velocity = Vector3.zero;
                        body.angularVelocity = Vector3.zero;
                    }
                            
                    foreach (Collider collider in ObjTransform.GetComponentsInChildren<Collider>())
                    {
                        if (value)
                        {
                            // When re-enabling, each collider is set to ignore collisions with
                            // every nearby non-layer-0 collider overlapping a 2-unit box around
                            // the object. The ignored pairs stay in effect after this call.
                            foreach (Collider nearCollider in Physics.OverlapBox(ObjTransform.position, Vector3.one))
                            {
                                if (nearCollider.gameObject.layer == 0)
                                {
                                    continue;
                                }
                                Physics.IgnoreCollision(nearCollider, collider, true);
                            }
                        }
                        collider.enabled = value;
                    }

                    if (value)
                    {
                        foreach (InteractionObject io in ObjTransform.GetComponentsInChildren<InteractionObject>())
                        {
                            // Keeps each IK target root's world pose while moving it under the
                            // object.
                            io.targetsRoot.SetParent(ObjTransform, true);
                        }
                        _detachObjectInNextUpdate = true;
                    }
                    else
                    {
                        _detachObjectInNextUpdate = false;
                    }
                }
                _physicEnebled = value;
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (_detachObjectInNextUpdate)
            {
                // Moves the object to the scene root, keeping its world pose.
                ObjTransform.SetParent(null, true);
                _detachObjectInNextUpdate = false;
            }
        }

        public bool ChecPosibleToTake(Human human, TakingTypes type)
        {
            // Stays none when no hold interaction is active.
            TakingTypes CurrentTaking = TakingTypes.none;
            foreach (Interaction interaction in ActiveInteractions)
            {
                // Any active interaction mastered by a different human blocks the take.
                if (interaction.MasterObject != human)
                {
                    return false;
                }
                if (interaction is HoldInteraction)
                {
                    CurrentTaking = ((HoldInteraction) interaction).TakingType;
                }
            }

            // The 8-unit reach applies only when the object is not already held.
            if ((CurrentTaking == TakingTypes.none) && (Vector3.Distance(ObjTransform.position, human.ObjTransform.position) > 8))
            {
                return false;
            }

            foreach (TakeInteractionBuilder takeInteractionBuilder in ObjTransform.GetComponentsInChildren<TakeInteractionBuilder>())
            {
                // A builder must match both the current taking state and the requested type; the
                // first match wins.
                if (takeInteractionBuilder.AvalibleFromTakingType == CurrentTaking)
                {
                    if (takeInteractionBuilder.TakingType == type)
                    {
                        _lastTakeInteractionBuilder = takeInteractionBuilder;
                        return true;
                    }
                }
            }
            return false;
        }

        public bool StartTakeInteraction(Human human, TakingTypes type, bool initMode = false)
        {
            // In init mode with type none, the first builder of type none is started. If there is
            // none, hold interactions on this object are broken instead. Either way the result is
            // true.
            if ((type==TakingTypes.none)&&(initMode)) {
                foreach (TakeInteractionBuilder takeInteractionBuilder in ObjTransform.GetComponentsInChildren<TakeInteractionBuilder>())
                {
                    if (takeInteractionBuilder.TakingType == TakingTypes.none)
                    {
                        takeInteractionBuilder.StartInteraction(human, initMode);
                        return true;
                    }
                }
                foreach (Interaction ai in ActiveInteractions)
                {
                    if (ai is HoldInteraction)
                    {
                        if (ai.SubmessiveObject == this)
                        {
                            ai.Break();
                        }
                    }
                }
                return true;
            }

            if (!ChecPosibleToTake(human, type))
            {
                return false;
            }

            _human = human;

            HoldInteraction hi;
            // Only holds that this human masters are checked for competition with the new taking
            // type.
            foreach (Interaction interaction in human.ActiveInteractions)
            {
                hi = interaction as HoldInteraction;
                if (hi == null)
                {
                    continue;
                }

                if (hi.MasterObject != human)
                {
                    continue;
                }

                StopConcurentBodyEffectors(hi, type, human);
            }

            _lastTakeInteractionBuilder.StartInteraction(human, initMode);
            return true;
        }


        /// <summary>
        /// Physics is recomputed only for hold interactions whose subject is this object.
        /// </summary>
        public override void AddActiveInteraction(Interaction interaction)
        {
            base.AddActiveInteraction(interaction);
            if (interaction is HoldInteraction)
            {
                if (interaction.SubmessiveObject==this)
                {
                    RecalcPhysic();
                }
            }
        }

        public override void RemoveActiveInteraction(Interaction interaction)
        {
            base.RemoveActiveInteraction(interaction);
            if (interaction is HoldInteraction)
            {
                if (interaction.SubmessiveObject == this)
                {
                    RecalcPhysic();
                    // After a hold ends, the first take interaction on this object is broken as
                    // well.
                    foreach (Interaction ai in ActiveInteractions)
                    {
                        if (ai is TakeInteraction)
                        {
                            if (ai.SubmessiveObject == this)
                            {
                                ai.Break();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Physics stays off while any hold or take interaction has this object as its subject.
        /// </summary>
        private void RecalcPhysic()
        {
            bool physic = false;
            foreach (Interaction ai in ActiveInteractions)
            {
                if (ai is HoldInteraction || ai is TakeInteraction)
                {
                        if (ai.SubmessiveObject == this)
                        {
                            physic = true;
                        break;
                    }
                }
            }
            PhysicEnebled = !physic;
        }

        /// <summary>
        /// When Extension.IsCompetitiv reports a conflict, the hand effectors of the other hold are
        /// pushed onto human.StopStack before it is broken. For a two-handed hold, the left hand is
        /// pushed before the right.
        /// </summary>
        private void StopConcurentBodyEffectors(HoldInteraction otherHolding, TakingTypes TakingType, Human human)
        {
            if (Extension.IsCompetitiv(TakingType, otherHolding.TakingType))
            {
                switch (otherHolding.TakingType)
                {
                    case TakingTypes.inBothHands:
                        human.StopStack.Push(FullBodyBipedEffector.LeftHand);
                        human.StopStack.Push(FullBodyBipedEffector.RightHand);
                        break;
                    case TakingTypes.inLeftHand:
                        human.StopStack.Push(FullBodyBipedEffector.LeftHand);
                        break;
                    case TakingTypes.inRightHand:
                        human.StopStack.Push(FullBodyBipedEffector.RightHand);
                        break;
                }
                otherHolding.Break();
            }
        }
    }
}
