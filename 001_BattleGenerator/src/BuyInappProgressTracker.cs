/*
 * Adds the gold amount reported by each finished in-app purchase to quest progress, while
 * subscribed through the base tracker's hooks.
 */
using QuestSystem;

public class BuyInappProgressTracker : ProgressTracker
{
    protected override void SubscribeToProgressIncrease()
    {
        base.SubscribeToProgressIncrease();
        InAppsManager.OnEndPurchase += OnEndPurchase;
    }

    protected override void UnsubscribeToProgressIncrease()
    {
        base.UnsubscribeToProgressIncrease();
        InAppsManager.OnEndPurchase -= OnEndPurchase;
    }

    private void OnEndPurchase(int goldCount)
    {
        IncreaseProgress(goldCount);
    }
}
