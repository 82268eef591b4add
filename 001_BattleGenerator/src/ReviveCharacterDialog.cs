/*
 * Gives a downed player a second chance: revive for gold, revive after a rewarded ad, or decline
 * and end the battle. Either revival restores health and endurance, sets UndeadDelay to 5 on the
 * human adapter and flags _tryStanding. Update then waits for a ragdoll-to-stand action, starts
 * it, raises OnRevived and OnRevivedStatic and destroys the dialog. Static GoldCost and
 * ShowedCount carry over between dialog instances, and the tutorial object is hidden while the
 * dialog exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviveCharacterDialog : MonoBehaviour
{
    public System.Action OnRevived;
    public static System.Action OnRevivedStatic;

    public GameObject InAppManagerPrefab;

    public Button ForAdsButton;

    public Text GoldCostText;

    /// <summary>
    /// Only changed here by doubling after each gold revive, for example 100, then 200, then 400.
    /// </summary>
    public static int GoldCost;

    public static int ShowedCount;

    /// <summary>
    /// Cleared after one ad revive, so later dialogs hide the ad button until it is set true again.
    /// </summary>
    public static bool AdAvailible;

    private TutorialInitializer _tutInit;

    void Start()
    {
        InAppsManager.OnEndManager += UpdateEnoughGold;
        ShowedCount++;

        string eventName = "Death_Window_Open_" + (GameData.GetGameData().CurrentProgress + 1);
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);

        UpdateEnoughGold();
        // The ad button shows only when ads are allowed, the device is online and a rewarded video
        // is ready.
        bool active = AdAvailible && AdsManager.IsInternetConection() && AdsManager.Instance.IsReadyRewardedVideo(PrilaVo.AdvertisingManager.UnityPlacementIDs.rewardedVideo);
        ForAdsButton.gameObject.SetActive(active);

        _tutInit = FindObjectOfType<TutorialInitializer>();
        if (_tutInit != null)
            _tutInit.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the cost label; subscribed to InAppsManager.OnEndManager, so it reruns when the
    /// in-app store finishes.
    /// </summary>
    private void UpdateEnoughGold()
    {
        GoldCostText.text = GoldCost.ToString();
        var enoughGold = GameData.GetGameData().CurrentGold >= GoldCost;
    }

    private bool _tryStanding;
    private int _secondsLeft = 6;

    void Update()
    {
        if (_tryStanding)
        {
            // Polled each frame until the stand-up action exists, so a revive from the ad callback
            // takes effect whenever that action becomes available.
            if (TPC_Controller.TPCStaticActionListner.TPCHuman.Actions.Moving.RagdollToStand != null)
            {
                TPC_Controller.TPCStaticActionListner.TPCHuman.Actions.Moving.RagdollToStand.StartAction(null);
                if (OnRevived != null)
                    OnRevived();
                if (OnRevivedStatic != null)
                {
                    
                    OnRevivedStatic();
                    Debug.Log("revived");
                }

                Destroy(transform.parent.gameObject);
            }
        }
    }

    public void ForAd()
    {
        string eventName = "Death_Window_Ads_" + (GameData.GetGameData().CurrentProgress + 1) + "_" + ShowedCount;
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);

        // Here DoRevive runs only through the ad callback, while AdAvailible is cleared
        // immediately whatever the video's outcome.
        AdsEventAdapter.ShowRewardedVideo(DoRevive, PrilaVo.AdvertisingManager.UnityPlacementIDs.recoveryAfterDeath);
        AdAvailible = false;

        StopAllCoroutines();
    }

    public void ForGold()
    {
        var enoughGold = GameData.GetGameData().CurrentGold >= GoldCost;

        // When gold is short, it records the shortfall for the store (cost 300 with 120 gold gives
        // 180), opens the in-app store and keeps the dialog open.
        if (!enoughGold)
        {
            InAppsManager.difficitGold = GoldCost - GameData.GetGameData().CurrentGold;
            InAppsManager.showDificitGoldMessage = true;
            Instantiate(InAppManagerPrefab);
            return;
        }

        // Revive cost as an integer percentage of the win reward, so 150 of 1000 gives 15.
        int reviveCoffPercent = 100 * GoldCost / BattleGenerator.StaticBattleGenerator.CurrentBattleParams.ResultHandler.GoldForWin;

        string eventName = "Death_Window_" + (GameData.GetGameData().CurrentProgress + 1) + "_Gold_" + reviveCoffPercent;
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);

        // Gold is deducted and saved before the cost doubles, so the next gold revive costs twice
        // as much.
        GameData.GetGameData().CurrentGold -= GoldCost;
        GameData.GetGameData().Save();
        GoldCost *= 2;
        DoRevive();
        StopAllCoroutines();
    }

    public void OnRejected()
    {
        string eventName = "Death_Window_Close_" + (GameData.GetGameData().CurrentProgress + 1);
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);

        Close();
    }

    /// <summary>
    /// Reports the battle as finished with the player not alive and the current frag count, then
    /// removes the dialog.
    /// </summary>
    private void Close()
    {
        BattleGenerator.StaticBattleGenerator.Finish(new BattleGenerator.BattleResult(BattleGenerator.StaticBattleGenerator.CurrentBattleParams, false, BattleGenerator.StaticBattleGenerator.CurrentFragsCount));
        Destroy(transform.parent.gameObject);
    }

    private void DoRevive()
    {
        var humanRPG = AdapterRPGtoTPC.RPGGOTransformsManager.GetRPGGO(TPC_Controller.TPCStaticActionListner.TPCHuman.ObjTransform) as DZ_RPG_Engine.HumanCharacter;
        humanRPG.CurrentHealth = humanRPG.MaxHealth;
        humanRPG.CurrentEndurence = humanRPG.MaxEndurence;

        _tryStanding = true;

        TPC_Controller.TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().UndeadDelay = 5;
      
    }

    /// <summary>
    /// Shows the tutorial object again, unsubscribes from the store event and clears the ad
    /// adapter's events.
    /// </summary>
    private void OnDestroy()
    {
        if (_tutInit != null)
            _tutInit.gameObject.SetActive(true);

        InAppsManager.OnEndManager -= UpdateEnoughGold;
        AdsEventAdapter.ClearEvent();
    }
}
