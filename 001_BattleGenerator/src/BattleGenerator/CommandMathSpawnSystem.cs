/*
 * Runs a team battle in the scene. Start spawns each group of the current BattleSPCommandMatch at
 * spawn points under this object's children, resets StaticBattleGenerator's shared frag and enemy
 * counters, and subscribes to kill events. Each kill updates those counters and marks the match
 * complete once the player dies or no enemies remain. Update then waits one second and calls
 * Finish. Finish reports a win or a loss, or in story mode offers a revive that can reopen the
 * match.
 */
using UnityEngine;
using BattleGenerator;
using DZ_RPG_Engine;
using System.Collections.Generic;

namespace BattleGenerator
{
    public class CommandMathSpawnSystem : MonoBehaviour
    {
        private bool _isMatchComleteted = false;
        private const float _deleyConstFinish = 1f;

        private Dictionary<Transform, HumanCharacter> _spawnedWariors = new Dictionary<Transform, HumanCharacter>();
        private int _playerFraction = 1;
        private int _fractionIndex = 1;
        private float _delayBeforeFinish = _deleyConstFinish;

        public GameObject ReviveDialogPrefab;

        void Start()
        {
            // Outside a command match the component spawns nothing and subscribes to nothing.
            if (StaticBattleGenerator.CurrentBattleParams is BattleSPCommandMatch bparams)
            {
                StaticBattleGenerator.CurrentFragsCount = 0;
                StaticBattleGenerator.CurrentEnemiesCount = 0;

                StaticBattleGenerator.CurrentEnemiesCount = 0;

                // Group order sets the fraction: the first group is fraction 1, the next fraction
                // 2, and so on. _playerFraction becomes the index of the group that holds the
                // player.
                foreach (HumanCharacter[] wariorsGroup in bparams.Wariors)
                {
                    int spType = 0;
                    int humGroupCount = 0;
                    foreach (HumanCharacter hum in wariorsGroup)
                    {
                        // Counts members until the player is met, after which -1 sticks. So the
                        // player's group adds no enemies and every other group adds its full size,
                        // matching BattleSPCommandMatch.
                        if (humGroupCount >= 0)
                        {
                            humGroupCount++;
                        }
                        if (hum.ControlledByPlayer)
                        {
                            humGroupCount = -1;
                            _playerFraction = _fractionIndex;
                        }



                        // Group n uses child n-1 and warrior k uses that child's k-th point, both
                        // clamped to the last. With two children a third group shares the second
                        // group's points, and extra warriors share the last point.
                        int sgIndex = _fractionIndex - 1;
                        if (sgIndex >= transform.childCount)
                        {
                            sgIndex = transform.childCount - 1;
                        }

                        if (spType >= transform.GetChild(sgIndex).childCount)
                        {
                            spType = transform.GetChild(sgIndex).childCount - 1;
                        }
                        SpawnCharacterInRandomPoint(hum, transform.GetChild(sgIndex).GetChild(spType), _fractionIndex);

                        spType++;
                    }
                    if (humGroupCount > 0)
                    {
                        StaticBattleGenerator.CurrentEnemiesCount += humGroupCount;
                    }
                    _fractionIndex++;
                }
                AdapterRPGtoTPC.HumanAdapter.OnKillingHum += OnHumKilling;
            }
        }

        void OnDestroy()
        {
            AdapterRPGtoTPC.HumanAdapter.OnKillingHum -= OnHumKilling;
        }

        private void OnHumKilling(HumanCharacter source, HumanCharacter hum)
        {
            Transform tr = AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(hum);
            if (tr == null)
            {
                return;
            }
            _spawnedWariors.Remove(tr);

            // The player's death closes the match and leaves the counters untouched.
            if (hum.ControlledByPlayer && !_isMatchComleteted)
            {
                _isMatchComleteted = true;
                return;
            }

            if (source != null && source.ControlledByPlayer)
            {
                StaticBattleGenerator.CurrentFragsCount++;
            }
            // Any death outside the player's fraction lowers the enemy count, whoever the killer
            // was.
            if (hum.FractionMask != _playerFraction)
            {
                StaticBattleGenerator.CurrentEnemiesCount--;
            }

            if (StaticBattleGenerator.CurrentEnemiesCount <= 0 && !_isMatchComleteted)
            {
                _isMatchComleteted = true;
            }
        }

        void Update()
        {
            // Counts down only while the match is complete and calls Finish once when the delay
            // reaches zero. Any time the match is open, the delay is reset to one second.
            if (_isMatchComleteted)
            {
                if (_delayBeforeFinish > 0f)
                {
                    _delayBeforeFinish -= Time.deltaTime;
                    if (_delayBeforeFinish <= 0f)
                    {
                        Finish();
                    }
                }

            }
            else
            {
                _delayBeforeFinish = _deleyConstFinish;
            }

        }

        private void Finish()
        {
            HumanCharacter playerHum = AdapterRPGtoTPC.RPGGOTransformsManager.GetRPGGO(TPC_Controller.TPCStaticActionListner.TPCHuman.ObjTransform) as HumanCharacter;

            if (playerHum.CurrentHealth <= 0)
            {
                // In story battles a dead player gets a revive dialog instead of a loss; in other
                // modes the battle ends as a loss with the current frag count.
                if (StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress > 0)
                {
                    ReviveCharacterDialog revDialog = Instantiate(ReviveDialogPrefab).GetComponentInChildren<ReviveCharacterDialog>();
                    // A revive reopens the match. If every enemy is already gone, it closes the
                    // match again with a fresh one-second delay, so Finish runs once more.
                    revDialog.OnRevived = () =>
                    {

                        _isMatchComleteted = false;
                        if (StaticBattleGenerator.CurrentEnemiesCount <= 0)
                        {
                            _isMatchComleteted = true;
                            _delayBeforeFinish = _deleyConstFinish;
                        }
                    };
                }
                else
                {
                    StaticBattleGenerator.Finish(new BattleResult(StaticBattleGenerator.CurrentBattleParams, false, StaticBattleGenerator.CurrentFragsCount));
                }
            }
            else
            {
                StaticBattleGenerator.Finish(new BattleResult(StaticBattleGenerator.CurrentBattleParams, true, StaticBattleGenerator.CurrentFragsCount));
            }
        }


        private void SpawnCharacterInRandomPoint(HumanCharacter humChar, Transform spawnPoint, int fraction)
        {
            // Fraction, placement and full health and endurance are set before spawning. The
            // spawned transform becomes the key used to find the character at death, and
            // Dictionary.Add throws on a repeated key.
            humChar.FractionMask = fraction;
            humChar.Position = spawnPoint.position;
            humChar.Orientation = spawnPoint.rotation;
            humChar.CurrentHealth = humChar.MaxHealth;
            humChar.CurrentEndurence = humChar.MaxEndurence;


            TPC_Controller.DZInteractiveObject.InteractiveObject intObj = AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(humChar);
            _spawnedWariors.Add(intObj.ObjTransform, humChar);
        }
    }
}
