/*
 * Adds one to progress whenever a battle finishes while the saved progress has reached the
 * tournament's battle count, so every finish after that point adds one again.
 */
using BattleGenerator;
using QuestSystem;
using UnityEngine;

public class CompleteGameProgressTracker : ProgressTracker
{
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
        if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
        {
            IncreaseProgress(1);
        }
    }
}
