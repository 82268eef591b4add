/*
 * Adds one progress point as soon as the player revives TimesReviveRequired times within a single
 * battle; the revive count resets whenever a battle finishes.
 */
using BattleGenerator;

public class RevivePerGameProgressTracker : QuestSystem.ProgressTracker {
    private int _timesRevived;

    public int TimesReviveRequired = 7;

    protected override void SubscribeToProgressIncrease() {
        base.SubscribeToProgressIncrease();
        StaticBattleGenerator.OnFinish += OnFinish;
        ReviveCharacterDialog.OnRevivedStatic += OnRevived;
    }

    protected override void UnsubscribeToProgressIncrease() {
        base.UnsubscribeToProgressIncrease();
        StaticBattleGenerator.OnFinish -= OnFinish;
        ReviveCharacterDialog.OnRevivedStatic -= OnRevived;
    }

    private void OnFinish(BattleResult obj) {
        _timesRevived = 0;
    }

    private void OnRevived() {
        _timesRevived++;
        // The equality check means further revives in the same battle add nothing; with 7
        // required, only the seventh counts.
        if (_timesRevived == TimesReviveRequired) {
            IncreaseProgress();
        }
    }
}
