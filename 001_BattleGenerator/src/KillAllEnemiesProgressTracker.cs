/*
 * Adds one progress point after a command-match battle when the battle's kill count, minus the
 * allies of the player who died, equals the number of enemies. Ally deaths are counted per battle
 * from kill events and reset when the battle finishes.
 */
using AdapterRPGtoTPC;
using BattleGenerator;
using DZ_RPG_Engine;
using TPC_Controller;

public class KillAllEnemiesProgressTracker : QuestSystem.ProgressTracker {
    private int _allyKilledThisBattle;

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
        // Player-controlled deaths are ignored; an ally is any other character sharing the
        // player's FractionMask.
        if (character.ControlledByPlayer) {
            return;
        }

        int playerFraction = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.FractionMask;
        bool isAlly = character.FractionMask == playerFraction;

        if (isAlly) {
            _allyKilledThisBattle++;
        }
    }

    private void OnFinish(BattleResult battleResult) {
        int allyKillsLost = _allyKilledThisBattle;
        // The counter is reset before the early returns, so ally deaths never carry into the next
        // battle.
        _allyKilledThisBattle = 0;

        var battleParams = battleResult.StartParams as BattleSPCommandMatch;
        if (battleParams == null) {
            return;
        }
        
        // Battles whose first Wariors entry holds at most one member give no progress.
        if (battleParams.Wariors[0].Length <= 1) {
            return;
        }

        // For example, 7 kills with 2 of them allies, against 5 enemies, gives 7 - 2 = 5, so
        // progress rises by one.
        if (battleResult.KillingCount - allyKillsLost == battleResult.StartParams.EnemiesCount) {
            IncreaseProgress();
        }
    }
}
