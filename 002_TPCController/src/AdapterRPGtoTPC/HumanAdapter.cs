/*
 * Binds an RPG HumanCharacter, which holds stats and inventory, to the TPC interactive Human on
 * the same transform, and keeps the two in step. Add and remove interaction events from the TPC
 * side are turned into RPG changes: holds into carried items, attacks into endurance cost and
 * power or speed multipliers, damage into health loss and death. Once a second, UpdateRPG advances
 * the RPG simulation, copies the position and rotation over and refreshes the ability flags.
 * Assigning HumanRPGObject registers the character in RPGGOTransformsManager and installs player
 * or AI controller components. The lazy _humanIntrObj getter spawns carried gear and subscribes to
 * events the first time it resolves. UndeadDelay gives temporary invulnerability.
 */
namespace AdapterRPGtoTPC
{
    using DZ_RPG_Engine;
    using System;
    using System.Collections.Generic;
    using TPC_Controller;
    using TPC_Controller.DZInteractiveObject;
    using UnityEngine;

    public class HumanAdapter : MonoBehaviour
    {
        /// <summary>
        /// Raised when a human dies and a ragdoll action exists. It passes the source's RPG object
        /// cast to HumanCharacter as the killer, then the victim.
        /// </summary>
        public static Action<DZ_RPG_Engine.HumanCharacter, DZ_RPG_Engine.HumanCharacter> OnKillingHum;

        private DZ_RPG_Engine.HumanCharacter _humanRPGObject;
        [SerializeField]
        private int _fraction = 1;
        [SerializeField]
        private float _health = 20;

        private TPC_Controller.DZInteractiveObject.Human _humanIntrObjCached;
        private TPC_Controller.DZInteractiveObject.AttackPreperingInteraction _attackPreperingInter;
        /// <summary>
        /// Charge factor for the next attack. It is 1 while no prepared attack is ready, grows
        /// while one is held, and is capped at 3.
        /// </summary>
        private float _attackMultiplier = 1f;

        /// <summary>
        /// Counts down by 1 on each UpdateRPG call, so about once per second. Damage is applied
        /// only after it drops below 0.
        /// </summary>
        private float _undeadDelay;
        private BlockInteraction _undeadBlock;

        /// <summary>
        /// A replacement unsubscribes, drops held objects the new character cannot keep,
        /// re-registers, rebuilds the controllers, spawns the new gear and resubscribes. A first
        /// assignment only registers and builds the controllers; spawning and subscribing wait for
        /// the _humanIntrObj getter. Assigning null when nothing is set does nothing.
        /// </summary>
        public DZ_RPG_Engine.HumanCharacter HumanRPGObject
        {
            get
            {
                return _humanRPGObject;
            }

            set
            {
                if (_humanRPGObject != null)
                {
                    //Чтобы вызов действий сразу отражался на свойствах persona, нужно подписаться на события добавления\удаления действий
                    _humanIntrObj.OnAddActiveInteraction -= OnAddInteraction;
                    _humanIntrObj.OnRemoveActiveInteraction -= OnRemoveInteraction;

                    //Прежде всего нужно удалить из действий все закрепленные объекты, котрые нельзя найти в новой persona.
                    RemoveAllClosed(value);

                    // Re-registering points every GetRPGGO lookup for this transform at the new
                    // character.
                    RPGGOTransformsManager.Remove(transform);
                    _humanRPGObject = value;
                    RPGGOTransformsManager.Add(transform, _humanRPGObject);

                    InitAI();
                    // Runs after RemoveAllClosed, so kept clothing is already among the active
                    // holds and is skipped; only the rest is spawned.
                    InitHumanRPGObject();

                    //Чтобы вызов действий сразу отражался на свойствах persona, нужно подписаться на события добавления\удаления действий
                    _humanIntrObj.OnAddActiveInteraction += OnAddInteraction;
                    _humanIntrObj.OnRemoveActiveInteraction += OnRemoveInteraction;
                }
                else if (value != null)
                {
                    _humanRPGObject = value;
                    RPGGOTransformsManager.Add(transform, _humanRPGObject);
                    InitAI();
                }
            }
        }

        /// <summary>
        /// Returns null until the RPG character is set and InteractiveObject.Get finds a Human on
        /// this transform. After that the result is cached, so the gear spawn and subscription in
        /// this getter run only once.
        /// </summary>
        private TPC_Controller.DZInteractiveObject.Human _humanIntrObj
        {
            get
            {
                if (_humanIntrObjCached == null && _humanRPGObject != null)
                {
                    _humanIntrObjCached = InteractiveObject.Get(transform) as TPC_Controller.DZInteractiveObject.Human;
                    if (_humanIntrObjCached != null)
                    {
                        InitHumanRPGObject();

                        //Чтобы вызов действий сразу отражался на свойствах persona, нужно подписаться на события добавления\удаления действий
                        _humanIntrObj.OnAddActiveInteraction += OnAddInteraction;
                        _humanIntrObj.OnRemoveActiveInteraction += OnRemoveInteraction;
                    }
                }

                return _humanIntrObjCached;
            }
        }

        /// <summary>
        /// A positive value starts one BlockInteraction, using a ClothArmor built with
        /// float.PositiveInfinity. A value of zero or less breaks it. Example: set to 2, the block
        /// ends on the second UpdateRPG, but damage stays ignored until the third tick makes the
        /// value -1.
        /// </summary>
        public float UndeadDelay
        {
            get { return _undeadDelay; }
            set
            {
                _undeadDelay = value;
                if (_undeadDelay > 0)
                {
                    if (_undeadBlock == null)
                    {
                        _undeadBlock = new BlockInteraction(_humanIntrObj, new TPC_Controller.DZInteractiveObject.ClothArmor(0, float.PositiveInfinity, null));
                        _undeadBlock.Start();
                    }
                }
                else
                {
                    if (_undeadBlock != null)
                    {
                        _undeadBlock.Break();
                    }

                    _undeadBlock = null;
                }
            }
        }


        private void Start()
        {
            // The 1-second period matches the Update(1) call inside UpdateRPG.
            InvokeRepeating("UpdateRPG", 0f, 1);
            gameObject.AddComponent<UndeadVisualEffect>();
        }

        private void FixedUpdate()
        {
            if (_humanRPGObject == null || _humanIntrObj == null)
            {
                return;
            }

            // While a prepared attack is ready, each step raises the multiplier and drains
            // endurance. The forward attack fires by itself once endurance reaches 0 or the
            // multiplier reaches 3. Otherwise the multiplier falls back to 1.
            if (_attackPreperingInter != null && _attackPreperingInter.IsReady)
            {
                _attackMultiplier += MathFunctions.AttackMultiplierGrow(Time.fixedDeltaTime);
                _humanRPGObject.CurrentEndurence -= MathFunctions.AttackMultiplierEndurenceRate(Time.fixedDeltaTime);

                if (_humanRPGObject.CurrentEndurence <= 0 || _attackMultiplier >= 3)
                {
                    // Clamps an overshoot past 3 in one step, so the attack power never gets more
                    // than triple the charge.
                    if (_attackMultiplier > 3)
                    {
                        _attackMultiplier = 3;
                    }
                    if (_humanIntrObj.Actions.Attacks.AttackToForward != null)
                    {
                        _humanIntrObj.Actions.Attacks.AttackToForward.StartAction(null);
                    }
                }
            }
            else
            {
                _attackMultiplier = 1f;
            }
        }

        /// <summary>
        /// Health at or below 0 marks the human not alive, and endurance at or below 0 blocks melee
        /// attacks.
        /// </summary>
        private void RecalcAbilitys()
        {
            _humanIntrObj.Data.AbilityActivData.IsAlive = _humanRPGObject.CurrentHealth > 0;
            _humanIntrObj.Data.AbilityActivData.CanMeleeAttack = _humanRPGObject.CurrentEndurence > 0;
        }

        /// <summary>
        /// Each held object survives only if it is cloth armor whose Appearance matches cloth
        /// carried by the new character. Its transform is then remapped to that new RPG object.
        /// Every other hold is broken and its GameObject destroyed.
        /// </summary>
        private void RemoveAllClosed(DZ_RPG_Engine.HumanCharacter _newHuman)
        {
            foreach (Interaction intr in _humanIntrObj.ActiveInteractions)
            {
                HoldInteraction holdIntr = intr as HoldInteraction;
                if (holdIntr != null)
                {
                    bool mustRemove = true;
                    //Определяем – может ли быть реализовано прикрепление у новой persona.
                    DZ_RPG_Engine.RPGGameObject intrRpgGo = RPGGOTransformsManager.GetRPGGO(holdIntr.SubmessiveObject.ObjTransform);
                    foreach (DZ_RPG_Engine.CarredObject carredObj in _newHuman.ClosedOnHuman.AllCarringObjects)
                    {

                        //Полностью одинаковая одежда – не трогаем
                        if (intrRpgGo is DZ_RPG_Engine.ClothArmor && carredObj.CarredRPGGameObject is DZ_RPG_Engine.ClothArmor &&
                            intrRpgGo.Appearance == carredObj.CarredRPGGameObject.Appearance)
                        {
                            RPGGOTransformsManager.Add(holdIntr.SubmessiveObject.ObjTransform, carredObj.CarredRPGGameObject);
                            mustRemove = false;
                            break;
                        }
                    }

                    if (mustRemove)
                    {
                        holdIntr.Break();
                        Destroy(holdIntr.SubmessiveObject.ObjTransform.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns TPC objects for carried RPG items that are not already held. onBody items become
        /// ClothArmor held on the body, and weapons are placed at the character and taken into the
        /// slot they are carried in. The direct cast from CarringType to TakingTypes depends on the
        /// two enums sharing values, as OnAddInteraction does in reverse.
        /// </summary>
        private void InitHumanRPGObject()
        {
            List<DZ_RPG_Engine.RPGGameObject> listIntrRpgGo = new List<DZ_RPG_Engine.RPGGameObject>();
            foreach (Interaction intr in _humanIntrObj.ActiveInteractions)
            {
                HoldInteraction holdIntr = intr as HoldInteraction;
                if (holdIntr != null)
                {
                    listIntrRpgGo.Add(RPGGOTransformsManager.GetRPGGO(holdIntr.SubmessiveObject.ObjTransform));
                }
            }
            foreach (DZ_RPG_Engine.CarredObject carredObj in _humanRPGObject.ClosedOnHuman.AllCarringObjects)
            {
                if (listIntrRpgGo.Contains(carredObj.CarredRPGGameObject))
                {
                    continue;
                }

                if (carredObj.UsedClosingType == CarringType.onBody)
                {
                    TPC_Controller.DZInteractiveObject.ClothArmor clothArmor = SpawnerRPGObjects.Spawn(carredObj.CarredRPGGameObject) as TPC_Controller.DZInteractiveObject.ClothArmor;
                    HoldInteraction holdInter = new HoldInteraction(TakingTypes.onBody, _humanIntrObj, clothArmor, HoldAnimationTypes.neutral);
                    holdInter.Start();
                }

                if (carredObj.CarredRPGGameObject is DZ_RPG_Engine.Weapon)
                {
                    carredObj.CarredRPGGameObject.Position = transform.position;
                    TPC_Controller.DZInteractiveObject.MeleeWeapon melWeap = SpawnerRPGObjects.Spawn(carredObj.CarredRPGGameObject) as TPC_Controller.DZInteractiveObject.MeleeWeapon;
                    melWeap.StartTakeInteraction(_humanIntrObj, (TakingTypes)carredObj.UsedClosingType, true);
                }
            }



        }

        private void UpdateRPG()
        {
            // Decremented before the null check, so the countdown runs even while no RPG character
            // is set.
            UndeadDelay--;

            if (_humanRPGObject == null)
            {
                return;
            }
            _humanRPGObject.Update(1);
            _humanRPGObject.Position = transform.position;
            _humanRPGObject.Orientation = transform.rotation;
            RecalcAbilitys();
        }

        /// <summary>
        /// Handles each interaction added to this human: holds are carried in the RPG inventory,
        /// attacks are charged and scaled, damage to this human lowers health and may kill, and
        /// attack preparation is tracked for charging.
        /// </summary>
        private void OnAddInteraction(Interaction interaction)
        {
            //Если добавился интеракшн захвата объекта инвентаря
            if (interaction is HoldInteraction)
            {
                _humanRPGObject.ClosedOnHuman.TryCarryObject((DZ_RPG_Engine.CarringType)(interaction as HoldInteraction).TakingType, RPGGOTransformsManager.GetRPGGO(interaction.SubmessiveObject.ObjTransform));
            }

            //В случае добавления интеракшэна атаки – пересчитываем выносливость
            if (interaction is AttackInteraction)
            {
                // Cost is AttackEndurenceRate(AttackPower) plus 5 × PushPower, so a PushPower of 2
                // adds 10.
                _humanRPGObject.CurrentEndurence -= MathFunctions.AttackEndurenceRate((interaction.SubmessiveObject as MeleeWeapon).AttackPower) + (interaction.SubmessiveObject as MeleeWeapon).PushPower * 5;

                (interaction as AttackInteraction).PowerMultiplier *= _attackMultiplier * MathFunctions.AttackPowerMultiplier(_humanRPGObject.MaxSterngth);
                if ((interaction as AttackInteraction).AttackType != TPCActionAttack.AttackTypes.kick)
                {
                    (interaction as AttackInteraction).SpeedMultiplier = MathFunctions.AttackSpeedMultiplier(_humanRPGObject.MaxSterngth);
                }

                RecalcAbilitys();
            }
            // Only damage aimed at this human counts, and only while UndeadDelay is below 0.
            if (interaction is DamageInteraction && interaction.SubmessiveObject == _humanIntrObj && UndeadDelay < 0)
            {
                _humanRPGObject.CurrentHealth -= (interaction as DamageInteraction).Damag.ValueDamag;
                RecalcAbilitys();
                if (_humanRPGObject.CurrentHealth <= 0)
                {
                    if (!_humanRPGObject.ControlledByPlayer)
                    {
                        // Removes the controllers so a dead NPC stops acting; a player keeps
                        // theirs.
                        ClearAI();
                    }
                    if (_humanIntrObj.Actions.Moving.RagdollToDead != null)
                    {
                        if (OnKillingHum != null)
                        {
                            OnKillingHum(RPGGOTransformsManager.GetRPGGO((interaction as DamageInteraction).Damag.Source.ObjTransform) as DZ_RPG_Engine.HumanCharacter, _humanRPGObject);
                        }
                        // The camera reacts when the player is the killer or the one killed.
                        if ((RPGGOTransformsManager.GetRPGGO((interaction as DamageInteraction).Damag.Source.ObjTransform) as DZ_RPG_Engine.HumanCharacter)?.ControlledByPlayer == true ||
                            _humanRPGObject.ControlledByPlayer)
                        {
                            CameraShowingInterestingEvents.OnHumanKilling(_humanIntrObj.ObjTransform);
                        }

                        // Drag 2 on every non-animator rigidbody under the parent slows the
                        // ragdoll's fall; DisableRagdolDrag sets it back to 0 one second later.
                        foreach (Rigidbody rb in _humanIntrObj.ObjTransform.parent.GetComponentsInChildren<Rigidbody>())
                        {
                            if (rb.GetComponent<Animator>() == null)
                            {
                                rb.drag = 2f;
                            }
                        }

                        _humanIntrObj.Actions.Moving.RagdollToDead.StartAction(null);
                        Invoke("DisableRagdolDrag", 1f);
                    }
                }
            }

            if (interaction is AttackPreperingInteraction)
            {
                _attackPreperingInter = interaction as AttackPreperingInteraction;
            }
        }

        /// <summary>
        /// Mirrors OnAddInteraction. An ended hold releases the RPG item, and an ended tracked
        /// preparation is cleared so FixedUpdate resets the multiplier.
        /// </summary>
        private void OnRemoveInteraction(Interaction interaction)
        {
            if (interaction is HoldInteraction)
            {
                _humanRPGObject.ClosedOnHuman.Breake(RPGGOTransformsManager.GetRPGGO(interaction.SubmessiveObject.ObjTransform));
            }
            if (interaction == _attackPreperingInter)
            {
                _attackPreperingInter = null;
            }
        }


        /// <summary>
        /// Runs 1 s after death. An NPC drops every hand-held object it holds as master, and then
        /// ragdoll drag returns to 0.
        /// </summary>
        private void DisableRagdolDrag()
        {
            if (_humanIntrObj == null)
            {
                return;
            }
            //Если персонаж не управляется игроком – очищаем его руки	
            if (HumanRPGObject.ControlledByPlayer == false)
            {
                foreach (Interaction intr in _humanIntrObj.ActiveInteractions)
                {
                    HoldInteraction holdIntr = intr as HoldInteraction;
                    if (holdIntr != null && holdIntr.MasterObject == _humanIntrObj)
                    {
                        if (holdIntr.TakingType == TakingTypes.inBothHands ||
                            holdIntr.TakingType == TakingTypes.inRightHand ||
                            holdIntr.TakingType == TakingTypes.inLeftHand)
                        {
                            holdIntr.Break();
                        }
                    }
                }
            }

            foreach (Rigidbody rb in _humanIntrObj.ObjTransform.parent.GetComponentsInChildren<Rigidbody>())
            {
                if (rb.GetComponent<Animator>() == null)
                {
                    rb.drag = 0f;
                }
            }
        }


        /// <summary>
        /// Removes both controller pairs, player and AI, whichever are present. InitAI relies on
        /// this before adding fresh components.
        /// </summary>
        private void ClearAI()
        {
            if (GetComponent<AICharacterAdapter>() != null)
            {
                Destroy(GetComponent<AICharacterAdapter>());
            }

            if (GetComponent<UserCharacterAdapter>() != null)
            {
                Destroy(GetComponent<UserCharacterAdapter>());
            }

            if (GetComponent<UserController>() != null)
            {
                Destroy(GetComponent<UserController>());
            }

            if (GetComponent<TPC_Controller.AI.AIController>() != null)
            {
                Destroy(GetComponent<TPC_Controller.AI.AIController>());
            }
        }

        /// <summary>
        /// ControlledByPlayer decides between UserController with UserCharacterAdapter and
        /// AIController with AICharacterAdapter.
        /// </summary>
        private void InitAI()
        {
            ClearAI();
            if (_humanRPGObject.ControlledByPlayer)
            {
                gameObject.AddComponent<UserController>();
                gameObject.AddComponent<UserCharacterAdapter>();
            }
            else
            {
                gameObject.AddComponent<TPC_Controller.AI.AIController>();
                gameObject.AddComponent<AICharacterAdapter>();
            }
        }


        /// <summary>
        /// Unregisters the transform and detaches the event handlers.
        /// </summary>
        private void OnDestroy()
        {
            RPGGOTransformsManager.Remove(transform);

            if (_humanIntrObj != null)
            {
                _humanIntrObj.OnAddActiveInteraction -= OnAddInteraction;
                _humanIntrObj.OnRemoveActiveInteraction -= OnRemoveInteraction;
            }
        }
    }
}
