/*
 * Applies bought boosters to the player for a single battle. BoostersWindow writes the static
 * multipliers before a fight; Start copies them here and resets the statics to 1, so they reach
 * only the next battle. The player may not exist yet, so the component polls every second for the
 * player-controlled character. Once found, it scales the player's current and future attack and
 * block interactions and tops up block power to at least 0.5. With no booster bought, the
 * component removes itself.
 */
using UnityEngine;
using GGBoosters;
using DZ_RPG_Engine;

namespace GGBoosters
{
    public class BoostersControllerOnSingleBtl : MonoBehaviour
    {
        private static float _attackMultiplier = 1f;
        private static float _blockMultiplier = 1f;

        private HumanCharacter _playerHum;
        private float _activeAttackMultiplier = 1f;
        private float _activeBlockMultiplier = 1f;

        public static float AttackMultiplier { get { return BoostersControllerOnSingleBtl._attackMultiplier; } set { BoostersControllerOnSingleBtl._attackMultiplier = value; } }
        public static float BlockMultiplier { get { return BoostersControllerOnSingleBtl._blockMultiplier; } set { BoostersControllerOnSingleBtl._blockMultiplier = value; } }

        private void Start()
        {
            // Both at 1 means nothing was bought, so the component goes before subscribing to
            // anything.
            if (AttackMultiplier == 1f && BlockMultiplier == 1f)
            {

                Destroy(this);
                return;
            }

            AcceptBoosters();
            // First search after one second, then every second until SearchPlayer cancels it.
            InvokeRepeating("SearchPlayer", 1f, 1f);
        }

        void Update()
        {

        }


        private void SearchPlayer()
        {
            foreach (RPGGameObject obj in AdapterRPGtoTPC.RPGGOTransformsManager.GetAllRPG())
            {
                HumanCharacter hum = obj as HumanCharacter;
                if (hum == null)
                {
                    continue;
                }
                if (hum.ControlledByPlayer)
                {
                    // Subscribing and then replaying the active interactions scales both those
                    // already running and those added later.
                    _playerHum = hum;

                    (TPC_Controller.DZInteractiveObject.InteractiveObject.Get(AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(_playerHum)) as TPC_Controller.DZInteractiveObject.Human).OnAddActiveInteraction += OnAddInteraction;
                    foreach (TPC_Controller.DZInteractiveObject.Interaction item in TPC_Controller.DZInteractiveObject.InteractiveObject.Get(AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(_playerHum)).ActiveInteractions)
                    {
                        OnAddInteraction(item);
                    }
                    AddArmorBlockIfNeed(TPC_Controller.DZInteractiveObject.InteractiveObject.Get(AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(_playerHum)) as TPC_Controller.DZInteractiveObject.Human);

                    CancelInvoke("SearchPlayer");
                    break;
                }
            }
        }

        private void AcceptBoosters()
        {
            _activeAttackMultiplier = AttackMultiplier;
            _activeBlockMultiplier = BlockMultiplier;
            AttackMultiplier = 1f;
            BlockMultiplier = 1f;
        }

        void OnDestroy()
        {
            if (_playerHum != null)
            {
                // Unsubscribes only while the player's transform and interactive object still
                // exist.
                if (AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(_playerHum) != null && TPC_Controller.DZInteractiveObject.InteractiveObject.Get(AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(_playerHum)) != null)
                {
                    (TPC_Controller.DZInteractiveObject.InteractiveObject.Get(AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(_playerHum)) as TPC_Controller.DZInteractiveObject.Human).OnAddActiveInteraction -= OnAddInteraction;
                }
            }
        }

        private void OnAddInteraction(TPC_Controller.DZInteractiveObject.Interaction interaction)
        {
            TPC_Controller.DZInteractiveObject.AttackInteraction atint = interaction as TPC_Controller.DZInteractiveObject.AttackInteraction;
            if (atint != null)
            {
                // Multipliers compound with the existing value: a block multiplier of 1 becomes
                // 1.5, while an unbought booster contributes 1 and changes nothing.
                atint.PowerMultiplier *= _activeAttackMultiplier;
                return;
            }

            TPC_Controller.DZInteractiveObject.BlockInteraction blint = interaction as TPC_Controller.DZInteractiveObject.BlockInteraction;
            if (blint != null)
            {
                blint.Multiplier *= _activeBlockMultiplier;
            }
        }

        private void AddArmorBlockIfNeed(TPC_Controller.DZInteractiveObject.Human hum)
        {
            // Only the first block interaction with cloth armor counts, because the loop breaks
            // after it.
            float maxBlockPower = 0;
            foreach (TPC_Controller.DZInteractiveObject.Interaction item in hum.ActiveInteractions)
            {
                TPC_Controller.DZInteractiveObject.BlockInteraction blint = item as TPC_Controller.DZInteractiveObject.BlockInteraction;
                if (blint == null)
                {
                    continue;
                }
                if (blint.ClothArmor == null)
                {
                    continue;
                }
                if (blint.ClothArmor.BlockPower * blint.Multiplier > maxBlockPower)
                {
                    maxBlockPower = blint.ClothArmor.BlockPower * blint.Multiplier;
                }
                break;
            }

            // Runs whenever any booster is active, not only the block booster. Armor power 0.2
            // under a 1.5 multiplier gives 0.3, so a block of 0.2 is added; with no armored block,
            // 0.5 is added.
            if (maxBlockPower < 0.5f)
            {
                new TPC_Controller.DZInteractiveObject.BlockInteraction(hum, new TPC_Controller.DZInteractiveObject.ClothArmor(0, 0.5f - maxBlockPower)).Start();
            }
        }
    }
}
