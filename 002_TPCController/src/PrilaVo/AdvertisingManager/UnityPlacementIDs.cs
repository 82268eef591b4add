namespace PrilaVo.AdvertisingManager
{
    /// <summary>
    /// Unity Ads placements of the rewarded videos; a value's name is its placement id.
    /// </summary>
    public enum UnityPlacementIDs
    {
        rewardedVideo,
        buyMoneyMagazine,
        noMoneyDM,
        doubleBonus,
        getBooster,
        getItemMarket,
        recoveryAfterDeath
    }
}
