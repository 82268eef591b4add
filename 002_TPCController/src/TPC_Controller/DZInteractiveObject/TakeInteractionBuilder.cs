/*
 * Drives the Final IK side of taking an object in one taking type. StartInteraction pushes
 * effectors to stop onto the Human's stop stack, then either connects at once in init mode or
 * places the base interaction's targets and queues that interaction. FixedUpdate starts queued
 * interaction objects one per step, and only after the Human's stop stack has drained.
 * OnConnectEvent stops and queues further effectors, starts a HoldInteraction and reparents the
 * object under the hand pivot. Init must run before any of these.
 */
using RootMotion.FinalIK;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class TakeInteractionBuilder : MonoBehaviour
    {
        [SerializeField]
        private InteractionObject _baseInteraction;
        [SerializeField]
        private TakingTypes _takingType = TakingTypes.inBothHands;
        [SerializeField]
        private TakingTypes _avalibleFromTakingType;
        [SerializeField]
        private TakingTypes _connectTo = TakingTypes.inRightHand;
        [SerializeField]
        private Transform _pivotTakebleObject;
        [SerializeField]
        private FullBodyBipedEffector[] OnStartStopList = new FullBodyBipedEffector[] { };
        [SerializeField]
        private FullBodyBipedEffector[] OnConnectStopList = new FullBodyBipedEffector[] { };
        [SerializeField]
        private InteractionObject[] OnConnectStartList = new InteractionObject[] { };
        [SerializeField]
        private HoldAnimationTypes _OnStartHoldAnimation;
        [SerializeField]
        private HoldAnimationTypes _OnConnectHoldAnimation;

        private Stack<InteractionObject> _startStack = new Stack<InteractionObject>();

        private TakebleObject _takebleObject;
        private Human _human;
        private Transform _root;
        private Vector3 _pivotTakebleDefPos;
        private Vector3 _pivotTakebleDefAng;
        private Vector3 _interactionTargetDefLocalPosition;
        private Vector3 _interactionTargetDefLocalAngles;
        private Transform _connectPivot;
        private bool _connectedComplited;


        public TakingTypes AvalibleFromTakingType
        {
            get { return _avalibleFromTakingType; }
        }

        public TakingTypes TakingType
        {
            get { return _takingType; }
        }

        /// <summary>
        /// Records the pivot's default local pose, then briefly parents the targets root under the
        /// pivot to record its pose relative to the pivot, and moves the root back under this
        /// component's parent.
        /// </summary>
        public void Init(TakebleObject takebleObject)
        {
            _takebleObject = takebleObject;
            _root = _takebleObject.ObjTransform;

            _pivotTakebleDefPos = _pivotTakebleObject.localPosition;
            _pivotTakebleDefAng = _pivotTakebleObject.localEulerAngles;

            _baseInteraction.targetsRoot.SetParent(_pivotTakebleObject);
            _interactionTargetDefLocalPosition = _baseInteraction.targetsRoot.localPosition;
            _interactionTargetDefLocalAngles = _baseInteraction.targetsRoot.localEulerAngles;
            _baseInteraction.targetsRoot.SetParent(transform.parent);
        }

        private void FixedUpdate()
        {
            // Waits one update past the Human draining its stop stack, so a newly started
            // interaction is not stopped by an effector popped later.
            if (_human == null || !_human.StopStackIsEmpty)
            {
                return;
            }
            if (_startStack.Count > 0)
            {
                // Starts only one interaction object per physics step, starting an interaction on
                // the effector of each of its targets.
                InteractionObject io = _startStack.Pop();
                foreach (InteractionTarget t in io.GetTargets())
                {
                    _human.Interaction_System.StartInteraction(t.effectorType, io, true);
                }
            }
        }

        private void OnConnectEvent()
        {
            // Runs once per StartInteraction, which resets the flag. With no Human pivot for
            // _connectTo, nothing happens unless the taking type is none.
            if (!_connectedComplited)
            {
                if (_takingType == TakingTypes.none || _human.PosiblesToTake.TryGetValue(_connectTo, out _connectPivot))
                {
                    foreach (FullBodyBipedEffector effID in OnConnectStopList)
                    {
                        _human.StopStack.Push(effID);
                    }
                    foreach (InteractionObject io in OnConnectStartList)
                    {
                        // Entries are pushed onto a stack, so FixedUpdate starts them in reverse
                        // inspector order.
                        _startStack.Push(io);
                    }

                    _connectedComplited = true;
                    new HoldInteraction(_takingType, _human, _takebleObject, _OnConnectHoldAnimation).Start();

                    if (_takingType == TakingTypes.none)
                    {
                        return;
                    }
                    if (_takingType == TakingTypes.inBothHands || _takingType == TakingTypes.inRightHand || _takingType == TakingTypes.inLeftHand)
                    {
                        _baseInteraction.targetsRoot.SetParent(_human.ObjTransform);
                    }
                    // The pivot is zeroed on the hand pivot with the object as its child, carrying
                    // the object along. The object then becomes the hand pivot's direct child, and
                    // the pivot returns under the object at its recorded default local pose.
                    _pivotTakebleObject.SetParent(_connectPivot);
                    _root.SetParent(_pivotTakebleObject);
                    _pivotTakebleObject.localPosition = Vector3.zero;
                    _pivotTakebleObject.localEulerAngles = Vector3.zero;
                    _root.SetParent(_connectPivot);
                    _pivotTakebleObject.SetParent(_root);
                    _pivotTakebleObject.localPosition = _pivotTakebleDefPos;
                    _pivotTakebleObject.localEulerAngles = _pivotTakebleDefAng;
                }
            }
        }



        /// <summary>
        /// Resets the connect flag and binds the Human. Init mode connects immediately; otherwise
        /// position offsets use the Human's space and LateStart queues the target setup.
        /// </summary>
        public void StartInteraction(Human human, bool initMode = false)
        {
            _connectedComplited = false;
            _human = human;
            if (initMode)
            {

                foreach (FullBodyBipedEffector effID in OnStartStopList)
                {
                    _human.StopStack.Push(effID);
                }

                OnConnectEvent();
            }
            else
            {
                _baseInteraction.positionOffsetSpace = _human.ObjTransform;

                foreach (FullBodyBipedEffector effID in OnStartStopList)
                {
                    _human.StopStack.Push(effID);
                }
                LateStart();
            }
        }

        private void LateStart()
        {
            // Non-hand taking types other than none put the targets root under the Human's pivot
            // of that type. Hand types and none place it on the object pivot at its recorded pose,
            // then move it under the object root.
            if (_takingType != TakingTypes.none && _takingType != TakingTypes.inBothHands && _takingType != TakingTypes.inRightHand && _takingType != TakingTypes.inLeftHand)
            {
                Transform t;
                _human.PosiblesToTake.TryGetValue(_takingType, out t);
                _baseInteraction.targetsRoot.SetParent(t);
                _baseInteraction.targetsRoot.localPosition = _interactionTargetDefLocalPosition;
                _baseInteraction.targetsRoot.localEulerAngles = _interactionTargetDefLocalAngles;
            }
            else
            {
                _baseInteraction.targetsRoot.SetParent(_pivotTakebleObject);
                _baseInteraction.targetsRoot.localPosition = _interactionTargetDefLocalPosition;
                _baseInteraction.targetsRoot.localEulerAngles = _interactionTargetDefLocalAngles;
                _baseInteraction.targetsRoot.SetParent(_root);
            }
            _startStack.Push(_baseInteraction);
        }
    }
}
