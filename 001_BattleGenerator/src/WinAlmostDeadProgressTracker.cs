/*
 * Adds one progress point when a battle finishes with the player alive and their health at or
 * below HpTreshold of its maximum.
 */
using AdapterRPGtoTPC;
using BattleGenerator;
using TPC_Controller;
using UnityEngine;

public class WinAlmostDeadProgressTracker : QuestSystem.ProgressTracker {
    [Range(0, 1)]
    public float HpTreshold = 0.1f;

    protected override void SubscribeToProgressIncrease() {
        base.SubscribeToProgressIncrease();
        StaticBattleGenerator.OnFinish += OnFinish;
    }

    protected override void UnsubscribeToProgressIncrease() {
        base.UnsubscribeToProgressIncrease();
        StaticBattleGenerator.OnFinish -= OnFinish;
    }

    private void OnFinish(BattleResult battleResult) {
        var player = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject;
        // With the default of 0.1, a player at 8 of 100 health qualifies.
        if (battleResult.IsPlayerAlive && player.CurrentHealth / player.MaxHealth <= HpTreshold) {
            IncreaseProgress();
        }
    }
}
