/*
 * Adds one progress point to the quest for every revive reported by ReviveCharacterDialog while
 * the quest is being tracked.
 */
using UnityEngine;

public class ReviveProgressTracker : QuestSystem.ProgressTracker {
    protected override void SubscribeToProgressIncrease() {
        base.SubscribeToProgressIncrease();
        ReviveCharacterDialog.OnRevivedStatic += OnRevived;
    }

    protected override void UnsubscribeToProgressIncrease() {
        base.UnsubscribeToProgressIncrease();
        ReviveCharacterDialog.OnRevivedStatic -= OnRevived;
    }

    private void OnRevived() {
        IncreaseProgress();
        Debug.Log("revived invoked");
    }
}
