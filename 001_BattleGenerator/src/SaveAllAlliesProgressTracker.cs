/*
 * Adds one progress point after a command-match battle in which no allied non-player character
 * died. Ally deaths are counted from kill events, and any such death cancels that battle's
 * progress and resets the count.
 */
using AdapterRPGtoTPC;
using BattleGenerator;
using DZ_RPG_Engine;
using TPC_Controller;

public class SaveAllAlliesProgressTracker : QuestSystem.ProgressTracker {
    private int _alliesKilled;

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
        // An ally is a non-player-controlled character that shares the player's FractionMask.
        if (character.ControlledByPlayer) {
            return;
        }

        int playerFraction = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.FractionMask;
        bool isAlly = character.FractionMask == playerFraction;

        if (isAlly) {
            _alliesKilled++;
        }
    }

    private void OnFinish(BattleResult battleResult) {
        // Resetting only here is enough, because the count is already 0 on every other path.
        if (_alliesKilled > 0) {
            _alliesKilled = 0;
            return;
        }

        var battleParams = battleResult.StartParams as BattleSPCommandMatch;
        if (battleParams == null) {
            return;
        }
        
        // Battles whose first Wariors entry holds at most one member give no progress.
        if (battleParams.Wariors[0].Length <= 1) {
            return;
        }

        IncreaseProgress();
    }
}
