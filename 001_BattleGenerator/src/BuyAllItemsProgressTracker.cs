/*
 * Adds progress when the number of purchased items matches the total number of items, checked on
 * every purchase.
 */
using QuestSystem;

public class BuyAllItemsProgressTracker : ProgressTracker
{
    protected override void SubscribeToProgressIncrease()
    {
        base.SubscribeToProgressIncrease();
        ItemCardBase.OnItemBougth += OnItemBougth;
        // Checked once on subscribing so that a collection which is already complete counts
        // without a new purchase.
        OnItemBougth();
    }

    protected override void UnsubscribeToProgressIncrease()
    {
        base.UnsubscribeToProgressIncrease();
        ItemCardBase.OnItemBougth -= OnItemBougth;
    }

    private void OnItemBougth()
    {
        if (GameData.GetGameData().GetPurchasedItems().Length == ItemManagerAsset.Instance.AllItems.Length)
        {
            IncreaseProgress(1);
        }
    }
}
