/*
 * Human character as an interactive object. It owns IK components, taking pivots found in its
 * children, its action containers and a list of currently visible interactive objects. Each update
 * releases at most one effector from the stop stack, refreshes visibility at most once per second,
 * and eases the full-body IK weight toward a target. That target drops to zero while the human is
 * the damaged side of an interaction or a kick attack is active. Visible objects feed
 * GetPosibleInteractionsOnVisible, and objects are dropped from the visible list through a static
 * destroy event.
 */
using RootMotion.FinalIK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TPC_Controller.DZInteractiveObject
{
    public class Human : InteractiveObject
    {
        /// <summary>
        /// Groups the melee attack and move containers; each one registers itself with the
        /// TPCController on the same transform when it is built.
        /// </summary>
        public class ActionContainerCollection
        {
            private MeeleAttackActionContainer _attackActions;
            private MoveActionContainer _moving;


            public ActionContainerCollection(Transform tpcTransform)
            {
                _attackActions = new MeeleAttackActionContainer(tpcTransform);
                _moving = new MoveActionContainer(tpcTransform);
            }

            public MeeleAttackActionContainer Attacks
            {
                get { return _attackActions; }
            }

            public MoveActionContainer Moving
            {
                get { return _moving; }
            }
        }

        private InteractionSystem _interactionSystem;
        private FullBodyBipedIK _fbbk;
        /// <summary>
        /// Set by Update, and true only after an update found the stack empty, so StopStackIsEmpty
        /// stays false for the update that pops the last effector.
        /// </summary>
        private bool _stopStackIsEmpty;
        private Stack<FullBodyBipedEffector> _stopStack = new Stack<FullBodyBipedEffector>();
        private Dictionary<TakingTypes, Transform> _posiblesToTake = new Dictionary<TakingTypes, Transform>();
        private DataTPC _data;
        private ActionContainerCollection _actions;

        public List<TPCMoveBlock> MoveBlockes = new List<TPCMoveBlock>();

        private InteractiveObject[] _visibleItems = new InteractiveObject[] { };

        public Human(DataTPC data, Transform character) : base(character)
        {
            _actions = new ActionContainerCollection(ObjTransform);
            // Maps each TakingTypePivot's taking type to its transform; Dictionary.Add throws if
            // two pivots share a type.
            foreach (TakingTypePivot tp in character.GetComponentsInChildren<TakingTypePivot>())
            {
                _posiblesToTake.Add(tp.TakeType, tp.transform);
            }
            _data = data;
            _interactionSystem = character.GetComponent<InteractionSystem>();
            _fbbk = character.GetComponent<FullBodyBipedIK>();

            // Subscribes to a static event, so Destroy has to run to unsubscribe; otherwise the
            // event keeps this instance referenced.
            InteractiveObject.OnInteractiveObjectDestroyed += OnIntrObjDestroy;
        }

        public InteractionSystem Interaction_System
        {
            get { return _interactionSystem; }
        }

        public Stack<FullBodyBipedEffector> StopStack
        {
            get { return _stopStack; }
        }

        public bool StopStackIsEmpty
        {
            get { return _stopStackIsEmpty && _stopStack.Count == 0; }
        }

        public Dictionary<TakingTypes, Transform> PosiblesToTake
        {
            get { return _posiblesToTake; }
        }

        public DataTPC Data
        {
            get { return _data; }
        }

        public ActionContainerCollection Actions
        {
            get { return _actions; }
        }

        public override void Destroy()
        {
            base.Destroy();
            InteractiveObject.OnInteractiveObjectDestroyed -= OnIntrObjDestroy;
        }

        public InteractiveObject[] GetVisible()
        {
            return _visibleItems;
        }

        /// <summary>
        /// Rebuilds the array without the destroyed object; List.Remove drops only the first match
        /// and does nothing if the object is absent.
        /// </summary>
        private void OnIntrObjDestroy(InteractiveObject intrObj)
        {
            List<InteractiveObject> io = new List<InteractiveObject>();
            io.AddRange(_visibleItems);
            io.Remove(intrObj);

            _visibleItems = io.ToArray();
        }

        private float _nextTimeCheckVisible;
        private void CheckVisible()
        {
            if (Time.time < _nextTimeCheckVisible)
            {
                return;
            }
            // Throttles the scan to once per second of game time.
            _nextTimeCheckVisible = Time.time + 1;

            // The viewpoint is one unit along the character's up axis, which is the same point
            // GetVisiblePos reports for a Human.
            Vector3 viewPoint = ObjTransform.position + ObjTransform.up;
            Vector3 viewDirection = ObjTransform.forward;
            float maxDist = 15;
            float maxAngle = 60;
            float hardDist = 4;

            List<InteractiveObject> io = new List<InteractiveObject>();

            foreach (InteractiveObject intrObj in InteractiveObject.GetAll())
            {
                Vector3 toObject = intrObj.GetVisiblePos() - viewPoint;
                Vector3 toObjectDir = toObject.normalized;
                float dist = toObject.magnitude;

                // Three bands. Beyond hardDist 4 and up to 15, an object needs to lie in a 60
                // degree cone with a clear ray. Between 2 and 4, it needs a 120 degree cone and no
                // ray. Within 2, it is always visible. Example: an object 10 units away and 30
                // degrees off forward is kept only if the ray is clear.
                if (dist <= maxDist)
                {
                    if (dist > hardDist)
                    {
                        if (Vector3.Angle(toObjectDir, viewDirection) <= maxAngle)
                        {
                            // The ray is shortened by the object's visible radius, so hits within
                            // that distance of its visible point do not block it.
                            if (!Physics.Raycast(viewPoint, toObjectDir, dist - intrObj.GetVisibleRadius(), 1))
                            {
                                io.Add(intrObj);
                            }
                        }
                    }
                    else if (dist > hardDist / 2f)
                    {
                        if (Vector3.Angle(toObjectDir, viewDirection) <= (maxAngle * 2f))
                        {
                            io.Add(intrObj);
                        }
                    }
                    else
                    {
                        io.Add(intrObj);
                    }
                }
            }

            _visibleItems = io.ToArray();
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // Releases only one effector per update: it zeroes that effector's IK position and
            // rotation weights and stops its interaction before popping it.
            if (_stopStack.Count > 0)
            {
                Interaction_System.ik.solver.GetEffector(_stopStack.Peek()).positionWeight = 0;
                Interaction_System.ik.solver.GetEffector(_stopStack.Peek()).rotationWeight = 0;
                Interaction_System.StopInteraction(_stopStack.Pop());
                _stopStackIsEmpty = false;
            }
            else
            {
                _stopStackIsEmpty = true;
            }
            CheckVisible();
            // Blends the IK weight at 2 units per second, so a full change from 1 to 0 takes half
            // a second.
            _fbbk.solver.IKPositionWeight = Mathf.MoveTowards(_fbbk.solver.IKPositionWeight, _targetFBBKWeight, deltaTime * 2);
        }

        public override Vector3 GetVisiblePos()
        {
            return ObjTransform.position + ObjTransform.up;
        }

        public override float GetVisibleRadius()
        {
            return 0.7f;
        }

        public Interaction[] GetPosibleInteractionsOnVisible()
        {
            List<Interaction> allPosibleInteractions = new List<Interaction>();

            foreach (InteractiveObject io in GetVisible())
            {
                allPosibleInteractions.AddRange(GetPosibleInteractions(io));
            }

            return allPosibleInteractions.ToArray();
        }

        /// <summary>
        /// Offers a TakeInteraction with none if the object allows it, then one for each pivot type
        /// the object accepts; a non-takeble object gives an empty list.
        /// </summary>
        public override List<Interaction> GetPosibleInteractions(InteractiveObject interactiveObject)
        {
            List<Interaction> posibles = new List<Interaction>();
            List<TakingTypes> posiblesTypes = new List<TakingTypes>();


            TakebleObject takebleObject = interactiveObject as TakebleObject;
            if (takebleObject != null)
            {
                if (takebleObject.ChecPosibleToTake(this, TakingTypes.none))
                {
                    posibles.Add(new TakeInteraction(_data, TakingTypes.none, this, takebleObject));
                }
                foreach (TakingTypes takingType in PosiblesToTake.Keys)
                {
                    if (posiblesTypes.Contains(takingType)) continue;

                    if (takebleObject.ChecPosibleToTake(this, takingType))
                    {
                        posibles.Add(new TakeInteraction(_data, takingType, this, takebleObject));
                    }
                }
            }

            return posibles;
        }

        public void SetHoldAnimation(HoldAnimationTypes holdAnimation)
        {
            _data.HoldAnimationType = (int)holdAnimation;
        }

        private float _targetFBBKWeight = 1f;

        public override void AddActiveInteraction(Interaction interaction)
        {
            base.AddActiveInteraction(interaction);
            RecalcFBBKTargetWeight();
        }

        public override void RemoveActiveInteraction(Interaction interaction)
        {
            base.RemoveActiveInteraction(interaction);
            RecalcFBBKTargetWeight();
        }

        /// <summary>
        /// The first match sets the target to zero: this human as the submissive side of a
        /// DamageInteraction, or any active kick attack. Otherwise IK returns to full weight; the
        /// target is recalculated after every add and remove.
        /// </summary>
        private void RecalcFBBKTargetWeight()
        {
            foreach (Interaction intr in ActiveInteractions)
            {
                if (intr is DamageInteraction && intr.SubmessiveObject == this)
                {
                    _targetFBBKWeight = 0;
                    return;
                }
                if (intr is AttackInteraction && (intr as AttackInteraction).AttackType == TPCActionAttack.AttackTypes.kick)
                {
                    _targetFBBKWeight = 0;
                    return;
                }
            }

            _targetFBBKWeight = 1;
        }
    }
}
