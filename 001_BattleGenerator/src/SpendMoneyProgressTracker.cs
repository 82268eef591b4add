/// <summary>
/// Adds the gold spent to the quest by comparing each new amount with the last known gold, starting
/// from the amount at subscription; going from 500 to 350 adds 150, while gains only move the
/// baseline.
/// </summary>
public class SpendMoneyProgressTracker : QuestSystem.ProgressTracker {
    int lastGold;

    protected override void SubscribeToProgressIncrease() {
        base.SubscribeToProgressIncrease();
        lastGold = GameData.GetGameData().CurrentGold;
        GameData.OnGoldChanged += OnGoldChanged;
    }

    protected override void UnsubscribeToProgressIncrease() {
        base.UnsubscribeToProgressIncrease();
        GameData.OnGoldChanged -= OnGoldChanged;
    }

    private void OnGoldChanged(int newGold) {
        if (newGold < lastGold) {
            IncreaseProgress(lastGold - newGold);
        }
        
        lastGold = newGold;
    }
}
