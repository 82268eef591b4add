/*
 * Counts the enemies killed by a player-controlled character during each battle and adds that
 * count to the quest when the battle finishes.
 */
using AdapterRPGtoTPC;
using BattleGenerator;
using DZ_RPG_Engine;
using TPC_Controller;
using UnityEngine;

public class KillEnemiesProgressTracker : QuestSystem.ProgressTracker {
    /// <summary>
    /// When true, kills in battles whose result handler has GameProgress 0 are skipped.
    /// </summary>
    public bool CountOnlyStory = true;
    private int _enemiesKilled;

    protected override void SubscribeToProgressIncrease() {
        base.SubscribeToProgressIncrease();
        StaticBattleGenerator.OnFinish += OnFinish;
        HumanAdapter.OnKillingHum += OnKillingHum;
    }

    protected override void UnsubscribeToProgressIncrease() {
        base.UnsubscribeToProgressIncrease();
        StaticBattleGenerator.OnFinish -= OnFinish;
        HumanAdapter.OnKillingHum -= OnKillingHum;
    }

    private void OnKillingHum(HumanCharacter source, HumanCharacter character) {
        if (CountOnlyStory && StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress == 0) {
            return;
        }
        
        Transform characterTransform = RPGGOTransformsManager.GetTransform(character);
        // Characters with no registered transform are not counted.
        if (characterTransform == null) {
            return;
        }

        int playerFraction = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.FractionMask;
        bool isAlly = character.FractionMask == playerFraction;

        // A kill counts only when the victim is neither player-controlled nor in the player's
        // fraction, and the killer exists and is player-controlled.
        if (character.ControlledByPlayer == false && source != null && source.ControlledByPlayer && isAlly == false) {
            _enemiesKilled++;
        }
    }

    private void OnFinish(BattleResult battleResult) {
        // Progress is added even when the count is 0, which still goes through the quest's
        // SetProgress and its listeners; the counter then restarts for the next battle.
        IncreaseProgress(_enemiesKilled);
        _enemiesKilled = 0;
    }
}
