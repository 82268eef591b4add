/*
 * Counts finished battles as quest progress, filtered by battle kind and optionally by victory,
 * and each accepted battle adds one.
 */
using BattleGenerator;
using QuestSystem;
using UnityEngine;

public class CompleteBattlesProgressTracker : ProgressTracker
{
    public enum CountType
    {
        All,
        OnlyStory,
        OnlyArena,
    }

    public CountType Type;
    public bool CountOnlyVictories;

    protected override void SubscribeToProgressIncrease()
    {
        base.SubscribeToProgressIncrease();
        BattleGenerator.StaticBattleGenerator.OnFinish += OnFinish;
    }

    protected override void UnsubscribeToProgressIncrease()
    {
        base.UnsubscribeToProgressIncrease();
        BattleGenerator.StaticBattleGenerator.OnFinish -= OnFinish;
    }

    private void OnFinish(BattleResult battleResult)
    {
        // A battle counts as story when its result handler's GameProgress is above zero and as
        // arena when it is zero.
        if (Type == CountType.OnlyArena && battleResult.StartParams.ResultHandler.GameProgress > 0)
        {
            return;
        }
        if (Type == CountType.OnlyStory && battleResult.StartParams.ResultHandler.GameProgress == 0)
        {
            return;
        }
        // With CountOnlyVictories set, a battle in which the player died is skipped.
        if (CountOnlyVictories && !battleResult.IsPlayerAlive)
        {
            return;
        }
        // Restarted battles never count, whatever the other settings are.
        if (battleResult.StartParams.ResultHandler.BattleRestarted)
        {
            return;
        }
        IncreaseProgress(1);
    }
}
