/*
 * Runs a single-player deathmatch round, but only when the current battle parameters are a
 * BattleSPDeathMatch. Start places the warrior at index 0 of the parameter array at a random child
 * spawn point. A repeating timer then tries to add the next warrior, and the odds drop as more
 * warriors are tracked. The static kill event from HumanAdapter removes dead non-player warriors
 * and updates the enemy and frag counters. It ends the battle as a loss when the player dies with
 * no progress left, or as a win once every warrior has spawned and one tracked warrior remains.
 */
using System.Collections.Generic;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace BattleGenerator
{
    public class DeathMathSpawnSystem : MonoBehaviour
    {
        /// <summary>
        /// Index of the next warrior to spawn. It advances only when a spawn succeeds, so a spawn
        /// that finds no free point is retried with the same warrior on a later tick.
        /// </summary>
        private int _warriorIndex;
        /// <summary>
        /// Starts at 1 and goes up with every spawn, so each spawned warrior gets a different
        /// FractionMask.
        /// </summary>
        private int _fractionIndex = 1;
        /// <summary>
        /// Minimum distance, in world units, between a candidate spawn point and any tracked
        /// warrior.
        /// </summary>
        private const float _spawnMinimumDistance = 10f;

        /// <summary>
        /// Keyed by the spawned object's transform. The kill handler removes entries by that key,
        /// and the spawn-point check measures distances from these transforms. The player is never
        /// removed, so the player's transform stays in the map after death.
        /// </summary>
        private readonly Dictionary<Transform, HumanCharacter> _spawnedWariors = new Dictionary<Transform, HumanCharacter>();

        public GameObject ReviveDialogPrefab;

        private void Start()
        {
            var deathMatchParams = StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch;
            // For any other battle type the component stays idle: it spawns nothing, starts no
            // timer and does not subscribe to kills.
            if (deathMatchParams == null)
            {
                return;
            }

            SpawnCharacterInRandomPoint(deathMatchParams.Wariors[0]);
            StaticBattleGenerator.CurrentFragsCount = 0;
            // The enemy count is every warrior except the one just spawned from index 0.
            StaticBattleGenerator.CurrentEnemiesCount = deathMatchParams.Wariors.Length - 1;

            // TrySpawn first runs after 2 seconds and then once a second while this component
            // exists.
            InvokeRepeating("TrySpawn", 2f, 1f);

            // The matching unsubscribe is in OnDestroy.
            HumanAdapter.OnKillingHum += OnHumKilling;
        }

        private void OnDestroy()
        {
            HumanAdapter.OnKillingHum -= OnHumKilling;
        }

        private void ShowReviveDialog()
        {
            Instantiate(ReviveDialogPrefab);
        }

        private void OnHumKilling(HumanCharacter source, HumanCharacter hum)
        {
            Transform humTransform = RPGGOTransformsManager.GetTransform(hum);

            // Kills of characters that have no registered transform are ignored entirely.
            if (humTransform == null)
            {
                return;
            }

            if (hum.ControlledByPlayer)
            {
                // With GameProgress above 0 the player gets a revive dialog one second later, and
                // the battle goes on.
                if (StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress > 0)
                {
                    Invoke("ShowReviveDialog", 1f);
                }
                else
                {
                    GameData.Unload();
                    // The bet is taken only when GameProgress is exactly 0, so a negative value
                    // finishes the battle without it. Gold is clamped at zero: 30 gold with a bet
                    // of 50 ends at 0 rather than -20.
                    if (StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress == 0)
                    {
                        GameData.GetGameData().CurrentGold -= DeathMatchSettings.CurrentBet;
                        if (GameData.GetGameData().CurrentGold < 0)
                        {
                            GameData.GetGameData().CurrentGold = 0;
                        }
                    }
                    StaticBattleGenerator.Finish(new BattleResult(StaticBattleGenerator.CurrentBattleParams, false, StaticBattleGenerator.CurrentFragsCount));
                    GameData.GetGameData().Save();
                }
            }
            else
            {
                _spawnedWariors.Remove(humTransform);
                StaticBattleGenerator.CurrentEnemiesCount--;
                // Only kills whose source is a player-controlled character add a frag. A null
                // source counts the death but gives no frag.
                if (source != null && source.ControlledByPlayer)
                {
                    StaticBattleGenerator.CurrentFragsCount++;
                }

                var deathMatchParams = StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch;
                // This is the win check. Every array entry must have been spawned (index past the
                // end), and exactly one tracked warrior must remain. The same zero-progress bet
                // deduction and save as the loss path then run, with the result marked as a win.
                if (_spawnedWariors.Count == 1 && deathMatchParams?.Wariors != null && _warriorIndex >= deathMatchParams.Wariors.Length)
                {
                    GameData.Unload();
                    if (StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress == 0)
                    {
                        GameData.GetGameData().CurrentGold -= DeathMatchSettings.CurrentBet;
                        if (GameData.GetGameData().CurrentGold < 0)
                        {
                            GameData.GetGameData().CurrentGold = 0;
                        }
                    }
                    StaticBattleGenerator.Finish(new BattleResult(StaticBattleGenerator.CurrentBattleParams, true, StaticBattleGenerator.CurrentFragsCount));
                    GameData.GetGameData().Save();
                }
            }
        }

        private void TrySpawn()
        {
            var deathMatchParams = StaticBattleGenerator.CurrentBattleParams as BattleSPDeathMatch;
            if (deathMatchParams == null)
            {
                return;
            }

            // Once every warrior has been spawned, the timer keeps firing but does nothing.
            if (deathMatchParams.Wariors.Length <= _warriorIndex)
            {
                return;
            }

            // The spawn chance is ((4 - n) / 3)^3, where n is the number of tracked warriors. For
            // n = 1 it is 1, so a spawn always happens. For n = 2 it is about 0.30, for n = 3
            // about 0.04, and for n = 4 it is 0. For n ≥ 5 the value is negative, which the roll
            // can never reach.
            var koef = 1f - (_spawnedWariors.Count - 1f) / 3;
            koef *= koef * koef;
            if (Random.Range(0f, 1f) <= koef)
            {
                SpawnCharacterInRandomPoint(deathMatchParams.Wariors[_warriorIndex]);
            }
        }

        private void SpawnCharacterInRandomPoint(HumanCharacter humChar)
        {
            Transform spawnPoint;
            var triesCount = 0;
            do
            {
                // Tries random children of this object as spawn points. The counter check runs
                // before each candidate is tested, so 11 candidates are tested and the 12th pick
                // returns at once. In that case nothing spawns and the index is left unchanged.
                spawnPoint = transform.GetChild(Random.Range(0, transform.childCount));
                if (triesCount++ > 10)
                {
                    return;
                }
            } while (!IsAcceptableSpawnPoint(spawnPoint));

            // Resets the character's spawn state: it gets a fresh fraction mask, takes the spawn
            // point's pose, and starts at full health and endurance.
            humChar.FractionMask = _fractionIndex;
            _fractionIndex++;
            humChar.Position = spawnPoint.position;
            humChar.Orientation = spawnPoint.rotation;
            humChar.CurrentHealth = humChar.MaxHealth;
            humChar.CurrentEndurence = humChar.MaxEndurence;
            InteractiveObject interactiveObj = SpawnerRPGObjects.Spawn(humChar);
            // The warrior is tracked only after it has been spawned, because the key is the
            // transform of the spawned object.
            _spawnedWariors.Add(interactiveObj.ObjTransform, humChar);
            _warriorIndex++;
        }

        private bool IsAcceptableSpawnPoint(Transform spawnPoint)
        {
            // Rejects the point if any tracked warrior is closer than the minimum distance. When
            // no warrior is tracked yet, every point is accepted.
            foreach (KeyValuePair<Transform, HumanCharacter> valuePair in _spawnedWariors)
            {
                if (Vector3.Distance(valuePair.Key.position, spawnPoint.position) < _spawnMinimumDistance)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
