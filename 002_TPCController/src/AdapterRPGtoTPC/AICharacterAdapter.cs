/*
 * Drives a non-player character by choosing jobs for the AIController on the same GameObject in
 * every physics step. With no active job, a small state machine runs: CheckWeapon looks at what
 * the hands carry, then switches to FindWeapons (wander and pick up a free weapon) or to
 * FindEnemies (attack a visible enemy or walk to a random point). While a job is active,
 * FixedUpdate supervises it instead. It starts better weapons on a 5–10 s timer, drops attacks on
 * dead targets, chases targets that are out of sight, retargets to closer enemies and refreshes
 * the list of friends. Start must run first, because it fetches the RPG character and the
 * controller that every later step reads. _currentState, _attackDist and _friends carry state
 * between steps.
 */
namespace AdapterRPGtoTPC
{
    using DZ_RPG_Engine;
    using System;
    using System.Collections.Generic;
    using TPC_Controller;
    using TPC_Controller.AI;
    using TPC_Controller.DZInteractiveObject;
    using UnityEngine;

    public class AICharacterAdapter : MonoBehaviour
    {
        /// <summary>
        /// RPG-side character for this transform, looked up through RPGGOTransformsManager. Its
        /// FractionMask separates friends from enemies, and its AILevelMask is passed into each new
        /// attack job.
        /// </summary>
        private DZ_RPG_Engine.HumanCharacter _humanRPGObject;
        private TPC_Controller.AI.AIController _aiController;
        /// <summary>
        /// Starts at CheckWeapon, the enum's first member, so the first idle step inspects the
        /// hands before anything else.
        /// </summary>
        private AIState _currentState;

        /// <summary>
        /// Seconds left for the current FindWeapons search. It counts down by fixedDeltaTime and is
        /// reset to 5 each time CheckWeapon finds empty hands.
        /// </summary>
        private float _findWeaponDuration = 5;

        /// <summary>
        /// Time.time at which the next weapon-upgrade scan may run. The value -1 means nothing is
        /// scheduled yet, so the first call only schedules a scan.
        /// </summary>
        private float _nextTimeDetectWeapForTake = -1;

        /// <summary>
        /// Living same-faction humans seen in the latest FindEnemies pass. They are copied into the
        /// active attack job's Friandly array.
        /// </summary>
        private List<Transform> _friends = new List<Transform>();
        /// <summary>
        /// Distance given to new attack jobs. It stays 1.5 until CheckWeapon sees a Weapon in the
        /// right hand or both hands; then it becomes 1 plus the weapon's Length, so a Length of 0.8
        /// gives 1.8.
        /// </summary>
        private float _attackDist = 1.5f;

        public AICharacterAdapter()
        {
        }

        private void Start()
        {
            _humanRPGObject = RPGGOTransformsManager.GetRPGGO(transform) as DZ_RPG_Engine.HumanCharacter;
            _aiController = GetComponent<TPC_Controller.AI.AIController>();
        }

        /// <summary>
        /// Only called while ActiveJob is an AttackAIJob. If the target is not among the visible
        /// objects, the attack is replaced by a move to the target's position at this moment. That
        /// position is a snapshot: the move job does not follow the target.
        /// </summary>
        private void CheckAttackTargetIsVisible()
        {
            bool isVisibleTarget = false;
            foreach (InteractiveObject intrObj in _aiController.Human.GetVisible())
            {
                if (intrObj.ObjTransform == (_aiController.ActiveJob as AttackAIJob).Target)
                {
                    isVisibleTarget = true;
                    break;
                }
            }

            if (isVisibleTarget == false)
            {
                MoveToPointAIJob currJob = new MoveToPointAIJob();
                currJob.Point = (_aiController.ActiveJob as AttackAIJob).Target.position;
                _aiController.ActiveJob = currJob;
            }
        }

        /// <summary>
        /// Returns a take interaction that would improve the equipment, or null. Scans run at most
        /// once per 5–10 s. A right-hand or both-hands take is returned at once if that hand is
        /// empty or the new weapon has more AttackPower. A left-hand take is kept only if it blocks
        /// more and the right hand holds a one-handed weapon. It is returned only when no
        /// right-hand upgrade turned up, and a later left-hand candidate replaces an earlier one.
        /// </summary>
        private Interaction CheckVisibleWeaponsForTake()
        {
            if (_nextTimeDetectWeapForTake < 0)
            {
                // The first call only schedules a scan 5 + 5 × Random.value seconds ahead, which
                // is between 5 and 10 s, and reports nothing.
                _nextTimeDetectWeapForTake = Time.time + 5 + 5 * UnityEngine.Random.value;
                return null;
            }
            else if (_nextTimeDetectWeapForTake > Time.time)
            {
                return null;
            }

            // Rescheduling before the scan keeps the interval even when the scan finds nothing.
            _nextTimeDetectWeapForTake = Time.time + 5 + 5 * UnityEngine.Random.value;

            MeleeWeapon currRightWeapon = null;
            TakingTypes currRightTakingType = TakingTypes.none;

            MeleeWeapon currLeftWeapon = null;

            // Records what is held now: the last right-hand or both-hands weapon with its taking
            // type, and the last left-hand weapon.
            foreach (Interaction intr in _aiController.Human.ActiveInteractions)
            {
                MeleeWeapon melWeap = intr.SubmessiveObject as MeleeWeapon;
                TakingTypes tType = HoldInteraction.GetCurrentTakingType(melWeap);
                if (tType == TakingTypes.inRightHand || tType == TakingTypes.inBothHands)
                {
                    currRightWeapon = melWeap;
                    currRightTakingType = tType;
                }

                if (tType == TakingTypes.inLeftHand)
                {
                    currLeftWeapon = melWeap;
                }
            }

            Interaction leftHandInteraction = null;

            foreach (Interaction intr in _aiController.Human.GetPosibleInteractionsOnVisible())
            {
                //Проверка – взятие ли это оружия на правую или обе руки
                if (!(intr is TakeInteraction))
                {
                    continue;
                }
                else if ((intr as TakeInteraction).TakingType != TakingTypes.inBothHands && (intr as TakeInteraction).TakingType != TakingTypes.inLeftHand && (intr as TakeInteraction).TakingType != TakingTypes.inRightHand)
                {
                    continue;
                }

                TakeInteraction takeIntr = intr as TakeInteraction;

                MeleeWeapon melWeap = intr.SubmessiveObject as MeleeWeapon;
                if (takeIntr != null && melWeap != null)
                {
                    if (takeIntr.TakingType == TakingTypes.inRightHand || takeIntr.TakingType == TakingTypes.inBothHands)
                    {
                        // Example: a held weapon with AttackPower 10 is replaced by a visible one
                        // with 12, but not by one with 10.
                        if (currRightWeapon == null || melWeap.AttackPower > currRightWeapon.AttackPower)
                        {
                            return intr;
                        }
                    }
                    if (takeIntr.TakingType == TakingTypes.inLeftHand)
                    {
                        if (currLeftWeapon == null || melWeap.MaxBlockPower > currLeftWeapon.MaxBlockPower)
                        {
                            // With a two-handed weapon or an empty right hand, currRightTakingType
                            // is not inRightHand, so no shield is picked.
                            if (currRightTakingType == TakingTypes.inRightHand)
                            {
                                leftHandInteraction = intr;
                            }
                        }
                    }
                }
            }

            return leftHandInteraction;
        }

        /// <summary>
        /// Runs in two modes. With an active job it supervises that job; without one it advances
        /// the state machine to create the next job. With a job, the order is: weapon upgrade, then
        /// the dead-target check (which returns early), then visibility, then retargeting.
        /// </summary>
        private void FixedUpdate()
        {
            if (_aiController.ActiveJob != null)
            {
                Interaction TakingInteraction = CheckVisibleWeaponsForTake();
                if (TakingInteraction != null)
                {
                    // The take runs alongside the current job; ActiveJob is not changed.
                    TakingInteraction.Start();
                }

                //Если задача – атаковать
                if (_aiController.ActiveJob is AttackAIJob)
                {
                    //Если цель уже мертва
                    DZ_RPG_Engine.RPGGameObject targetRPGObj = RPGGOTransformsManager.GetRPGGO((_aiController.ActiveJob as AttackAIJob).Target);
                    // Returning right after Break keeps the visibility and retargeting code from
                    // reading the broken job this step. A target that is not a HumanCharacter is
                    // never treated as dead here.
                    if (targetRPGObj is HumanCharacter && (targetRPGObj as HumanCharacter).CurrentHealth <= 0)
                    {
                        _aiController.ActiveJob.Break();
                        return;
                    }

                    //Если цель не видим – идем за ней
                    CheckAttackTargetIsVisible();
                }

                //Если идет поиск врагов
                if (_currentState == AIState.FindEnemies)
                {
                    // Null when the current job is not an attack, such as a move or take job. In
                    // that case the first living enemy seen becomes the target.
                    AttackAIJob currJob = _aiController.ActiveJob as AttackAIJob;
                    // A new list is built each step, so friends from earlier passes do not linger,
                    // and arrays already handed to jobs are left untouched.
                    _friends = new List<Transform>();
                    //Перебираем видимые объекты
                    foreach (InteractiveObject intrObj in _aiController.Human.GetVisible())
                    {
                        DZ_RPG_Engine.RPGGameObject rpgObj = RPGGOTransformsManager.GetRPGGO(intrObj.ObjTransform);

                        //Отбираем из видимых объектов – людей
                        if (rpgObj is HumanCharacter)
                        {
                            //Если объект – свой человек
                            if ((rpgObj as HumanCharacter).FractionMask == _humanRPGObject.FractionMask &&
                                (rpgObj as HumanCharacter).CurrentHealth > 0)
                            {
                                _friends.Add(intrObj.ObjTransform);
                            }

                            //Если объект – чужой
                            if ((rpgObj as HumanCharacter).FractionMask != _humanRPGObject.FractionMask &&
                                (rpgObj as HumanCharacter).CurrentHealth > 0)
                            {
                                //свои друзья добавляются при атаке
                                if (currJob == null ||
                                    Vector3.Distance(intrObj.ObjTransform.position, _aiController.transform.position) < Vector3.Distance(currJob.Target.position, _aiController.transform.position))
                                {
                                    AttackAIJob attackJob = new AttackAIJob(_humanRPGObject.AILevelMask);
                                    attackJob.Target = intrObj.ObjTransform;
                                    attackJob.AttackDist = _attackDist;
                                    _aiController.ActiveJob = attackJob;
                                    currJob = attackJob;
                                }
                            }
                        }
                    }

                    if (currJob != null)
                    {
                        // The friends go to whichever attack job is active after the pass,
                        // including one created just now.
                        currJob.Friandly = _friends.ToArray();
                    }
                }
            }
            else
            {
                // Idle, meaning no job. CheckWeapon moves to FindWeapons or FindEnemies.
                // FindWeapons sets a take job and returns to CheckWeapon. FindEnemies sets an
                // attack or a random move job and stays in FindEnemies.
                switch (_currentState)
                {
                    case AIState.CheckWeapon:
                        {
                            bool hasWeapon = false;
                            // Only the first carried object in the right hand or both hands is
                            // checked. It counts as a weapon even if it is not a Weapon, and in
                            // that case _attackDist keeps its previous value.
                            foreach (CarredObject carredObj in _humanRPGObject.ClosedOnHuman.AllCarringObjects)
                            {
                                if (carredObj.UsedClosingType == CarringType.inRightHand || carredObj.UsedClosingType == CarringType.inBothHands)
                                {
                                    if (carredObj.CarredRPGGameObject is DZ_RPG_Engine.Weapon)
                                    {
                                        _attackDist = 1f + (carredObj.CarredRPGGameObject as DZ_RPG_Engine.Weapon).Length;
                                    }

                                    hasWeapon = true;
                                    break;
                                }
                            }
                            if (hasWeapon)
                            {
                                _currentState = AIState.FindEnemies;
                            }
                            else
                            {
                                _currentState = AIState.FindWeapons;
                                // Allows 5 seconds of searching before the hands are checked
                                // again.
                                _findWeaponDuration = 5f;
                            }
                        }
                        break;
                    case AIState.FindWeapons:
                        {
                            //Перебираем видимые объекты
                            foreach (InteractiveObject intrObj in _aiController.Human.GetVisible())
                            {
                                DZ_RPG_Engine.RPGGameObject rpgObj = RPGGOTransformsManager.GetRPGGO(intrObj.ObjTransform);
                                //Если видимый объект – оружие
                                if (rpgObj.CarredBy == null && rpgObj is DZ_RPG_Engine.Weapon)
                                {
                                    TakeObjectAIJob currJob = new TakeObjectAIJob();
                                    currJob.ObjectForTake = intrObj;

                                    // Right-hand weapons go to the right hand. Two-handed weapons
                                    // and shields need a free left hand, otherwise continue moves
                                    // on to the next visible object. Other weapon types keep the
                                    // job's default TakeType.
                                    if ((rpgObj as DZ_RPG_Engine.Weapon).Weapon_Type == DZ_RPG_Engine.WeaponType.rigthHand)
                                    {
                                        currJob.TakeType = TakingTypes.inRightHand;
                                    }
                                    else if ((rpgObj as DZ_RPG_Engine.Weapon).Weapon_Type == DZ_RPG_Engine.WeaponType.twoHand)
                                    {
                                        bool isLeftHandFree = true;
                                        foreach (DZ_RPG_Engine.CarredObject carredObj in _humanRPGObject.ClosedOnHuman.AllCarringObjects)
                                        {
                                            if (carredObj.UsedClosingType == CarringType.inLeftHand)
                                            {
                                                isLeftHandFree = false;
                                            }
                                        }
                                        if (isLeftHandFree == false)
                                        {
                                            continue;
                                        }
                                        currJob.TakeType = TakingTypes.inBothHands;
                                    }
                                    else if ((rpgObj as DZ_RPG_Engine.Weapon).Weapon_Type == DZ_RPG_Engine.WeaponType.shield)
                                    {
                                        bool isLeftHandFree = true;
                                        foreach (DZ_RPG_Engine.CarredObject carredObj in _humanRPGObject.ClosedOnHuman.AllCarringObjects)
                                        {
                                            if (carredObj.UsedClosingType == CarringType.inLeftHand)
                                            {
                                                isLeftHandFree = false;
                                            }
                                        }
                                        if (isLeftHandFree == false)
                                        {
                                            continue;
                                        }
                                        currJob.TakeType = TakingTypes.inLeftHand;
                                    }

                                    _aiController.ActiveJob = currJob;
                                    // Returning to CheckWeapon means the new hold is inspected
                                    // once the take job ends and ActiveJob is null again.
                                    _currentState = AIState.CheckWeapon;
                                    if (_aiController.Human.Actions.Moving.Move != null)
                                    {
                                        _aiController.Human.Actions.Moving.Move.TurnAxis = 0f;
                                    }
                                    // Stops at the first usable weapon found.
                                    break;
                                }
                            }

                            // Without a job, the character turns and creeps forward to bring new
                            // objects into view. When a take job was just set, manual input is
                            // zeroed so the job drives movement.
                            if (_aiController.Human.Actions.Moving.Move != null)
                            {
                                if (_aiController.ActiveJob == null)
                                {
                                    _aiController.Human.Actions.Moving.Move.TurnAxis = 0.5f;
                                    _aiController.Human.Actions.Moving.Move.ForwardAxis = 0.3f;
                                }
                                else
                                {
                                    _aiController.Human.Actions.Moving.Move.TurnAxis = 0f;
                                    _aiController.Human.Actions.Moving.Move.ForwardAxis = 0f;
                                }
                            }

                            _findWeaponDuration -= Time.fixedDeltaTime;
                            // When the 5 seconds run out without a job, CheckWeapon runs again;
                            // with the hands still empty it restarts the search with a fresh 5 s.
                            if (_findWeaponDuration < 0)
                            {
                                _currentState = AIState.CheckWeapon;
                            }
                        }
                        break;
                    case AIState.FindEnemies:
                        {
                            // Targets the first living enemy in visibility order, not the nearest
                            // one. The active-job branch later swaps to closer enemies.
                            foreach (InteractiveObject intrObj in _aiController.Human.GetVisible())
                            {
                                DZ_RPG_Engine.RPGGameObject rpgObj = RPGGOTransformsManager.GetRPGGO(intrObj.ObjTransform);

                                //Если объект – человек чужой
                                if ((rpgObj is HumanCharacter) && (rpgObj as HumanCharacter).FractionMask != _humanRPGObject.FractionMask && (rpgObj as HumanCharacter).CurrentHealth > 0)
                                {
                                    AttackAIJob attackJob = new AttackAIJob(_humanRPGObject.AILevelMask);
                                    attackJob.Target = intrObj.ObjTransform;
                                    attackJob.AttackDist = _attackDist;
                                    _aiController.ActiveJob = attackJob;
                                    return;
                                }
                            }

                            MoveToPointAIJob currJob = new MoveToPointAIJob();
                            // With no enemy in view, the character walks toward a random point
                            // around the world origin. The int overload of Random.Range excludes
                            // its upper bound, so each offset lies from -10 to 9.
                            currJob.Point = Vector3.zero + new Vector3(UnityEngine.Random.Range(-10, 10), 0f, UnityEngine.Random.Range(-10, 10));
                            _aiController.ActiveJob = currJob;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// FindEnemies is given the explicit value 5; the shown code compares states only by name.
        /// </summary>
        private enum AIState
        {
            CheckWeapon,
            FindWeapons,
            FindEnemies = 5,
        }

        private abstract class JobNode
        {
            private AbstractAIJob _job;
            private JobNode _jobAfterComplite;
            private JobNode _jobAfterFailed;
        }
    }
}
