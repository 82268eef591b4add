/*
 * Drives an AI character in melee against one target transform. Start builds a PathFinderHelper
 * for the controller's transform. If Target is already set, Start also adds a TPCMoveBlock for it
 * to the human's MoveBlockes, which Break later clears. Update acts at most every 0.2 s. It asks
 * the path finder for the nav direction, which also refreshes DistByNav, and reads the target
 * human's active interactions. It then sets the Move axes and starts block, kick, dodge, attack or
 * power-attack actions from distance and random rolls, gated by the bits of the level mask given
 * to the constructor.
 */
using System;
using UnityEngine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using Random = UnityEngine.Random;
using UnityStandardAssets.CrossPlatformInput;


namespace TPC_Controller.AI
{
    public class AttackAIJob: AbstractAIJob
    {
        /// <summary>
        /// Nav distance at or under which the job stops approaching and fights. Twice this value is
        /// the block range, and this value divided by 1.5 is the back-off range, which is 1.0 for
        /// the default 1.5.
        /// </summary>
        private float _attackDist = 1.5f;

        private Transform _target = null;

        private Human _humanTarget;

        /// <summary>
        /// Transforms checked by IsFriendlyInAttackZone before a normal attack starts; empty by
        /// default, so nothing holds attacks back.
        /// </summary>
        private Transform[] _friandly = new Transform[0];

        private PathFinderHelper _pathFinder;

        private TPCMoveBlock _blockMoveForLookTarget;

        /// <summary>
        /// Bit flags read by CanBlock (1), CanDoudge (2), CanPowerAttack (4) and CanKick (8); the
        /// default 65535 has all four set.
        /// </summary>
        private int _aiLevelMask = 65535;

        /// <summary>
        /// Update does its work only once Time.time passes nextTimeUpdate, then moves it
        /// updateInterval seconds ahead.
        /// </summary>
        private float updateInterval = 0.2f;

        private float nextTimeUpdate = 0;

        private float _strafePhase = 0;

        private float _nextTimeStrafePhaseCalc = 0;

        /// <summary>
        /// Until this time an out-of-range job leaves ForwardAxis as it was; every update spent
        /// within AttackDist pushes it 2 s ahead.
        /// </summary>
        private float _nextMoveForwardTime = 0;

        private Vector3 _locPoint = Vector3.zero;

        /// <summary>
        /// Earliest time for the next power attack; Start and each started power attack set it 5 to
        /// 10 s ahead.
        /// </summary>
        private float _nextTimeForPowerAttack = 5;

        public AttackAIJob(int aiLevelMask = 65535)
        {
            _aiLevelMask = aiLevelMask;
        }

        public Transform Target
        {
            get { return _target; }
            // Also caches the target as a Human, or null if it is not one, because Update reads
            // that human's interactions to decide on dodging. The move block is only made in
            // Start, so set the target before Start.
            set
            {
                _target = value;
                _humanTarget = InteractiveObject.Get(_target) as Human;
            }
        }

        public float AttackDist
        {
            get { return _attackDist; }
            set { _attackDist = value; }
        }

        public Transform[] Friandly
        {
            get { return _friandly; }
            set { _friandly = value; }
        }

        private bool CanBlock()
        {
            if ((_aiLevelMask & 1) == 1)
                return true;
            return false;
        }

        private bool CanDoudge()
        {
            if ((_aiLevelMask & 2) == 2)
                return true;
            return false;
        }

        private bool CanPowerAttack()
        {
            if ((_aiLevelMask & 4) == 4)
                return true;
            return false;
        }

        private bool CanKick()
        {
            if ((_aiLevelMask & 8) == 8)
                return true;
            return false;
        }

        public override void Start(AIController aiController)
        {
            base.Start(aiController);

            _pathFinder = new PathFinderHelper(_aiController.transform);
            _nextTimeForPowerAttack = Time.time + 5f + Random.value * 5f;
            Human human = InteractiveObject.Get(_aiController.transform) as Human;
            // The block is created only if a target is known at this point; setting Target after
            // Start adds none.
            if (_blockMoveForLookTarget == null && _target != null)
            {
                _blockMoveForLookTarget = new TPCMoveBlock(_target, 1.2f, human);
                human.MoveBlockes.Add(_blockMoveForLookTarget);
            }
        }

        /// <summary>
        /// Every 2 s: 70% chance of phase 0, otherwise +1 or -1 with even odds.
        /// </summary>
        void StrafePhaseCalc()
        {
            _nextTimeStrafePhaseCalc = Time.time + 2;
            if ((Random.value) > 0.3f)
            {
                _strafePhase = 0;
                return;
            }

            if ((Random.value) > 0.5f)
                _strafePhase = 1;
            else
                _strafePhase = -1;

        }

        /// <summary>
        /// Friends farther away than the target are skipped. A closer friend whose normalized local
        /// z is above 0.3, meaning it is roughly ahead, holds back the attack. Target must be
        /// non-null, as Update ensures.
        /// </summary>
        bool IsFriendlyInAttackZone()
        {
            float distToTarget = Vector3.Distance(Target.position, _aiController.transform.position);
            foreach (var friend in Friandly)
            {
                float distToFriend = Vector3.Distance(friend.position, _aiController.transform.position);
                if (distToTarget < distToFriend)
                    continue;
                if (_aiController.transform.InverseTransformPoint(friend.position).normalized.z > 0.3f)
                    return true;
            }
            return false;
        }

        public override void Update(float deltaTime)
        {
            if (Target == null)
            {
                Break();
                return;
            }
           
            if (Time.time < nextTimeUpdate)
                return;

            // Target position in this character's local space; z is how far ahead it lies.
            _locPoint = _aiController.transform.InverseTransformPoint(Target.position);
            

            if (Time.time > _nextTimeStrafePhaseCalc)
                StrafePhaseCalc();
            nextTimeUpdate = Time.time + updateInterval;
            if (_aiController.Human.Actions.Moving.Move != null)
            {
                // This call also updates DistByNav, which every distance check below reads.
                Vector3 localPointPath = _aiController.transform.InverseTransformVector(_pathFinder.GetNavMoveDirectionToPoint(Target.position));
                bool dogeable = false;
                bool waitTermo = false;
                if (_pathFinder.DistByNav < 6 && _humanTarget != null)
                {
                    // A negative local z of the target's forward means it faces back toward this
                    // character, so its preparing and attack interactions are taken as aimed here.
                    if (_aiController.transform.InverseTransformVector(Target.forward).z < 0)
                    {
                        foreach (var inter in _humanTarget.ActiveInteractions)
                        {
                            if (inter is AttackPreperingInteraction)
                            {
                                waitTermo = true;
                            }

                            if (inter is AttackInteraction)
                            {
                                dogeable = true;
                            }
                        }
                    }
                    
                }
                
                // Approach branch: beyond AttackDist by nav distance.
                if (_pathFinder.DistByNav > AttackDist)
                {
                    if (Time.time > _nextMoveForwardTime)
                    {
                        // Walk at 0.5, at 0.8 beyond 10 units. A preparing target within 6 units
                        // makes a dodge-capable AI back off at -0.5 and try a dodge under 4 units.
                        float forvardAxis = 0.5f;
                        if (_pathFinder.DistByNav > 10)
                        {
                            forvardAxis = 0.8f;
                        }
                        else if (waitTermo)
                        {
                            if (CanDoudge())
                            {
                                forvardAxis = -0.5f;
                                if (_pathFinder.DistByNav < 4)
                                    TryRandomDodge();
                            }
                        }

                        _aiController.Human.Actions.Moving.Move.ForwardAxis = forvardAxis;
                    }



                    // Block while the target is less than 2 × AttackDist ahead (3 units for the
                    // default 1.5); otherwise stop blocking.
                    if (_locPoint.z < AttackDist * 2 && CanBlock())
                    {
                        if (_aiController.Human.Actions.Attacks.BlockStart != null)
                            _aiController.Human.Actions.Attacks.BlockStart.StartAction(null);
                    }
                    else
                    {
                        if (_aiController.Human.Actions.Attacks.BlockStop != null)
                            _aiController.Human.Actions.Attacks.BlockStop.StartAction(null);
                    }
                }
                else
                {
                    // In-range branch: stop walking, and delay resumed approach by 2 s after the
                    // target leaves range.
                    _nextMoveForwardTime = Time.time + 2;
                    // Too close (under 1.0 for AttackDist 1.5): back up and, if kicking is
                    // allowed, kick on half of the updates.
                    if (_pathFinder.DistByNav < AttackDist / (1.5f))
                    {
                        _aiController.Human.Actions.Moving.Move.ForwardAxis = -0.5f;
                        if (CanKick())
                        {
                            if (_aiController.Human.Actions.Attacks.AttackKick != null)
                            {
                                if (Random.value > 0.5f)
                                    _aiController.Human.Actions.Attacks.AttackKick.StartAction(null);
                            }
                        }
                    }
                    else
                        _aiController.Human.Actions.Moving.Move.ForwardAxis = 0;

                    // Only acts when the target is well ahead. Strafing is zeroed on 95% of these
                    // updates.
                    if (_locPoint.normalized.z > 0.8f)
                    {
                        if (Random.value > 0.05f)
                            _aiController.Human.Actions.Moving.Move.StrafeAxis = 0;

                        // By default: 50% attack, no dodge, otherwise block. Against an attacking
                        // target: 50% dodge roll, then 10% attack, otherwise block. Each roll is
                        // independent.
                        float chanceFromDodge = 0.5f;
                        float chanceDoge = 0f;
                        if (dogeable)
                        {
                            chanceFromDodge = 0.1f;
                            chanceDoge = 0.5f;
                        }

                        if(Random.value < chanceDoge && _aiController.Human.Actions.Moving.Move != null )
                        {
                            if (CanDoudge())
                            {
                                // A successful dodge ends this update before any attack or block;
                                // a blocked dodge falls through.
                                if (TryRandomDodge())
                                    return;
                            }
                        }

                        if (Random.value < chanceFromDodge)
                        {
                            // May start a power attack preparation first; the normal attack is
                            // skipped while a friend is in the way.
                            PowerAttackHandler();
                            if (_aiController.Human.Actions.Attacks.AnyAttack != null && !IsFriendlyInAttackZone())
                                _aiController.Human.Actions.Attacks.AnyAttack.StartAction(null);
                        }
                        else
                        {
                            if (_aiController.Human.Actions.Attacks.BlockStart != null && CanBlock())
                                _aiController.Human.Actions.Attacks.BlockStart.StartAction(null);
                        }
                    }
                }


                
                // Path ahead: turn by its sideways part. Path behind: stop strafing and turn fully
                // toward its side.
                if (localPointPath.z > 0)
                {
                    _aiController.Human.Actions.Moving.Move.TurnAxis = localPointPath.x * 1;
                }
                else
                {
                    _aiController.Human.Actions.Moving.Move.StrafeAxis = 0;
                    if (localPointPath.x > 0)
                    {
                        _aiController.Human.Actions.Moving.Move.TurnAxis = 1f;
                    }
                    else
                    {
                        _aiController.Human.Actions.Moving.Move.TurnAxis = -1f;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every move block on the human, not only the one this job added.
        /// </summary>
        public override void Break()
        {
            base.Break();
            _aiController.Human.MoveBlockes.Clear();
        }

        /// <summary>
        /// Picks back, right or left with about a third chance each. It casts a 2-unit ray (mask 1)
        /// from 1 unit up in that direction and dodges only if nothing is hit. It does not try
        /// another direction, and returns whether a dodge was made.
        /// </summary>
        bool TryRandomDodge()
        {
            float r = Random.value;
            if (r > 0.66f)
            {
                if (!Physics.Raycast(_aiController.transform.position + 1 * _aiController.transform.up, -_aiController.transform.forward, 2, 1))
                {
                    _aiController.Human.Actions.Moving.Move.DodgeToBack();
                    return true;
                }
            }
            else if (r > 0.33f)
            {
                if (!Physics.Raycast(_aiController.transform.position + 1 * _aiController.transform.up, _aiController.transform.right, 2, 1))
                {
                    _aiController.Human.Actions.Moving.Move.DodgeToRight();
                    return true;
                }
            }
            else
            {
                if (!Physics.Raycast(_aiController.transform.position + 1 * _aiController.transform.up, -_aiController.transform.right, 2, 1))
                {
                    _aiController.Human.Actions.Moving.Move.DodgeToLeft();
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Does nothing before the cooldown or without the power-attack bit. The cooldown restarts
        /// only when a StartPrepering action exists and is started.
        /// </summary>
        void PowerAttackHandler()
        {
            if (Time.time < _nextTimeForPowerAttack)
                return;
            if (!CanPowerAttack())
                return;

            if (_aiController.Human.Actions.Attacks.StartPrepering != null)
            {
                _aiController.Human.Actions.Attacks.StartPrepering.StartAction(null);
                _nextTimeForPowerAttack = Time.time + 5f + Random.value*5f;
            }
        }

        /// <summary>
        /// Zeroes all movement axes so the character stops when the job ends.
        /// </summary>
        public override void Complite(bool result)
        {
            base.Complite(result);
            if (_aiController.Human.Actions.Moving.Move != null)
            {
                _aiController.Human.Actions.Moving.Move.ForwardAxis = 0;
                _aiController.Human.Actions.Moving.Move.TurnAxis = 0;
                _aiController.Human.Actions.Moving.Move.StrafeAxis = 0;
            }
        }
    }
}
