/*
 * Tests the in-app store, restoring purchases, scheduled daily gold and ad rewards, using real
 * components stepped frame by frame. The tests check gold in GameData, which panels are in the
 * scene, and static flags. Much of the store's state is static, so ResetStatics runs before and
 * after every test, since xUnit builds a new instance for each test. SetArena installs a
 * TournamentAsset whose current battle sets the arena that ad rewards depend on. Helpers open the
 * store through its menu button, click buttons by child path, and read private UI fields with
 * Reflect's Get; BillingStandIn.Paid and internetReachability decide the outcomes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BattleGenerator;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Reflect;

// The in-app store, restore and daily gold, gold for an ad, an armory item for an ad.
public class StoreTests : GameTest
{
    public StoreTests()
    {
        // The order matters: ResetStatics nulls TournamentAsset._instance, and SetArena then
        // installs a new one.
        ResetStatics();
        SetArena(1);
    }

    public override void Dispose()
    {
        base.Dispose();
        // Statics are cleared again after the base class has torn down, so handlers and flags set
        // by this test cannot carry into the next one.
        ResetStatics();
    }

    // Static state of the store classes that would leak from one test to the next.
    private static void ResetStatics()
    {
        SetStatic(typeof(InAppsManager), "_timeToChecResults", 0f);
        SetStatic(typeof(InAppsManager), "_timesInAppsOpenedPerSession", 0);
        // Both purchase collections are private, so each one is fetched with the Any binding flags
        // and emptied by calling its own Clear through reflection, whatever its collection type.
        foreach (string stack in new[] { "_completedPurchases", "_failedPurchases" })
        {
            object s = typeof(InAppsManager).GetField(stack, Any).GetValue(null);
            s.GetType().GetMethod("Clear").Invoke(s, null);
        }
        InAppsManager.difficitGold = 0;
        InAppsManager.showDificitGoldMessage = false;
        InAppsManager.workWithoutInternet = false;
        // Event fields are set to null rather than unsubscribed, which drops every handler at
        // once, including lambdas added by tests.
        InAppsManager.OnStartManager = null;
        InAppsManager.OnEndManager = null;
        InAppsManager.OnEndPurchase = null;
        ItemCardBase.OnItemBougth = null;
        SetStatic(typeof(InAppsGoldChecker), "_inst", null);
        SetStatic(typeof(AdsEventAdapter), "_onAdCompleted", null);
        SetStatic(typeof(TournamentAsset), "_instance", null);
        SetStatic(typeof(ItemManagerAsset), "_instance", null);
        // A completed-purchase card sets Frozen, and CloseCard clears it; left true, it would
        // carry into the next test.
        CurrentGoldShower.Frozen = false;
    }

    // ---- helpers ----

    // The tournament's current battle is on this arena (stands for the battles' TournamentAsset).
    private static void SetArena(int arena)
    {
        TournamentAsset asset = ScriptableObject.CreateInstance<TournamentAsset>();
        // The arena number goes into the second field of the pipe-separated battle line, so
        // SetArena(3) gives "50|3|||"; the other fields stay fixed.
        typeof(TournamentAsset).GetField("_battles", Any).SetValue(asset,
            new[] { new TournamentAsset.BattleParameters("50|" + arena + "|||", 0) });
        // Installing the asset as the static instance makes this one-battle tournament the one
        // that static lookups see.
        SetStatic(typeof(TournamentAsset), "_instance", asset);
    }

    // The loader scene's AdsManager with no game id: ads never initialize, so none is ready.
    private static void NoAdsManager()
    {
        GameObject ads = new GameObject("AdsManager");
        // The object is inactive while AdsManager is added, so the empty _gameId is written before
        // the component's Awake; activating the object afterwards starts it with no id.
        ads.SetActive(false);
        typeof(AdsManager).GetField("_gameId", Any).SetValue(ads.AddComponent<AdsManager>(), "");
        ads.SetActive(true);
    }

    // The menu's store button opens the window.
    private static InAppsManager OpenStore(bool deficit = false)
    {
        // Prefub is the store canvas loaded from Resources, and ShowDeficit asks for the deficit
        // panel, which is what DeficitPanelSellsTheCheapestPackThatCovers relies on.
        Make(out OpenInAppsPanelButton open, "OpenStore");
        open.Prefub = Resources.Load<Transform>("InApps/CanvasInApps");
        open.ShowDeficit = deficit;
        open.OnPointerClick(null);
        // Instance is captured right after the click, and one host step then lets the new window
        // run its first frame before the test inspects it.
        InAppsManager store = InAppsManager.Instance;
        EngineHost.Step();
        return store;
    }

    private static GameObject Child(Component c, string path)
    {
        // Transform.Find accepts slash paths such as "Spinner/Wheel" for nested children; if the
        // path is missing it returns null, and the .gameObject access then throws, failing the
        // test.
        return c.transform.Find(path).gameObject;
    }

    private static void Click(Component c, string path)
    {
        // The Button's onClick is invoked directly, with no raycast; the 20 frames after it let
        // delayed panels and purchase answers settle before any assert.
        Child(c, path).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(20);
    }

    private static int Gold
    {
        // Gold is read from the current GameData instance, so after GameData.Unload the value
        // comes from the reloaded save.
        get { return GameData.GetGameData().CurrentGold; }
    }

    private static string RewardCardText()
    {
        InAppsCompletePanel card = Object.FindObjectOfType<InAppsCompletePanel>();
        // Returns null when no completed-purchase card exists, so Assert.Equal on a missing card
        // fails with a value instead of throwing.
        return card == null ? null : Get<Text>(card, "_inAppText").text;
    }

    private static string DialogTitle()
    {
        MessagesManager messages = Object.FindObjectOfType<MessagesManager>();
        RectTransform dialog = messages == null ? null : Get<RectTransform>(messages, "_dialog");
        // Returns null unless a MessagesManager exists and its _dialog is active, so a hidden
        // leftover dialog is not taken for a shown one.
        return dialog != null && dialog.gameObject.activeSelf ? Get<Text>(messages, "_dialogTitle").text : null;
    }

    // Gives every GameObject and UI field of c a new child, as the scene would.
    private static void Build(Component c)
    {
        // Only private instance fields that are still empty are filled: a GameObject field gets a
        // new child, and a field whose type is in UnityEngine.UI gets a child carrying that
        // component. For example, a private Text field named _x gets a child "_x" with a Text on
        // it.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
        {
            bool ui = f.FieldType.Namespace == "UnityEngine.UI";
            // Casting to UnityEngine.Object makes the null check use Unity's overloaded equality,
            // so references to destroyed objects also count as empty.
            if ((f.FieldType == typeof(GameObject) || ui) && f.GetValue(c) as Object == null)
            {
                GameObject go = new GameObject(f.Name);
                go.transform.SetParent(c.transform, false);
                f.SetValue(c, ui ? (object)go.AddComponent(f.FieldType) : go);
            }
        }
    }

    // ---- the store window ----

    [Fact]
    public void UnpaidPurchaseShowsErrorPanelAndWindowCloses()
    {
        // Without Paid set, the purchase is expected to fail with a no-internet error: gold stays
        // at 100 and OnEndPurchase reports 0.
        GameData.GetGameData().CurrentGold = 100;
        InAppsManager store = OpenStore();
        // The value starts at -1, so a 0 proves the event fired with zero gold and did not simply
        // stay silent.
        int ended = -1;
        InAppsManager.OnEndPurchase += g => ended = g;
        Child(store, "Gold5000").GetComponent<Button>().onClick.Invoke();
        // The spinner is checked before any frame runs; once the failure has been handled over the
        // next 20 frames it must be off again.
        Assert.True(Child(store, "Spinner/Wheel").activeSelf);
        EngineHost.RunFrames(20);

        InAppsErrorPanel panel = Object.FindObjectOfType<InAppsErrorPanel>();
        Assert.NotNull(panel);
        Assert.Equal("No internet connection", Get<Text>(panel, "_errorTitleText").text);
        Assert.True(Get<GameObject>(panel, "_okeyButton").activeSelf);
        Assert.False(Get<IAPButton>(panel, "_repeatButton").gameObject.activeSelf);
        Assert.Equal(0, ended);
        Assert.False(Child(store, "Spinner/Wheel").activeSelf);
        Assert.Equal(100, Gold);

        Click(panel, "Ok");
        // panel == null relies on Unity's overloaded equality, which is true once the panel's
        // object has been destroyed.
        Assert.True(panel == null);
        Click(store, "Close");
        Assert.True(Object.FindObjectOfType<InAppsManager>() == null);
    }

    [Fact]
    public void PaidPurchasesGrantGoldStarterPackAndStrength()
    {
        BillingStandIn.Paid = true;
        // Strength is read before any purchase so the strength pack can be checked as a +15
        // change.
        float strength = GameData.GetGameData().MainCharacter.MaxSterngth;
        InAppsManager store = OpenStore();
        // The first opening of the session shows the starter packs.
        Assert.True(Child(store, "StarterPacks").activeSelf);

        Click(store, "Gold10000");
        Assert.Equal(10000, Gold);
        Assert.Equal("10000", RewardCardText());
        Assert.True(CurrentGoldShower.Frozen);
        Object.FindObjectOfType<InAppsCompletePanel>().CloseCard();
        Assert.False(CurrentGoldShower.Frozen);

        Click(store, "StarterPacks/StarterPackLow");
        GameData data = GameData.GetGameData();
        Assert.Contains("com.lornemex.gg.start.pack.low", data.ComplitedNonConcumeblePurchases);
        // The starter pack pays 3500 at once (13500 − 10000 from the gold pack) and schedules 15
        // rewards of 500 each by date, the first of them in the future.
        Assert.Equal(13500, data.CurrentGold);
        Assert.Equal(15, data.RewardsByDates.Count);
        Assert.All(data.RewardsByDates, r => Assert.Equal(500, r.Gold));
        Assert.True(data.RewardsByDates[0].Date > DateTime.Now);
        Assert.NotNull(NotifyController.GetNotificationStatic(NotificationType.starterPackInApp));
        Assert.False(Child(store, "StarterPackButton").activeSelf);
        Assert.False(Child(store, "StarterPacks").activeSelf);

        Click(store, "StrengthPack");
        Assert.Equal(strength + 15f, GameData.GetGameData().MainCharacter.MaxSterngth);

        // Unloading forces a reload from the save, so the gold and the scheduled rewards must have
        // been persisted.
        GameData.Unload();
        Assert.Equal(13500, Gold);
        Assert.Equal(15, GameData.GetGameData().RewardsByDates.Count);

        // The starter pack is one purchase: the next opening hides its button.
        Click(store, "Close");
        store = OpenStore();
        Assert.False(Child(store, "StarterPackButton").activeSelf);
    }

    [Fact]
    public void DeclinedPaymentOffersRetryThatGrants()
    {
        InAppsManager store = OpenStore();
        Product product = IAPButton.IAPButtonStoreManager.Instance.GetProduct("gold1000");
        // The decline is injected by invoking the gold1000 button's onPurchaseFailed with
        // PaymentDeclined.
        Child(store, "Gold1000").GetComponent<IAPButton>().onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
        EngineHost.RunFrames(10);

        InAppsErrorPanel panel = Object.FindObjectOfType<InAppsErrorPanel>();
        IAPButton repeat = Get<IAPButton>(panel, "_repeatButton");
        Assert.Equal("Purchase failed", Get<Text>(panel, "_errorTitleText").text);
        Assert.True(repeat.gameObject.activeSelf);
        Assert.True(Get<GameObject>(panel, "_closeButton").activeSelf);
        Assert.False(Get<GameObject>(panel, "_okeyButton").activeSelf);
        // Unlike the no-internet panel, which has only Ok, a declined payment offers Close and a
        // Repeat button that carries the same product id.
        Assert.Equal("gold1000", repeat.productId);

        // Paid is switched on, and one step passes, before the Repeat click, so the retry is the
        // attempt that succeeds.
        BillingStandIn.Paid = true;
        EngineHost.Step();
        Click(panel, "Repeat");
        // The store's own gold1000 button hands the purchase on once; the repeat closes its panel.
        Assert.Equal(1000, Gold);
        Assert.True(panel == null);
    }

    [Fact]
    public void DeficitPanelSellsTheCheapestPackThatCovers()
    {
        BillingStandIn.Paid = true;
        // A deficit of 1200 must be covered by the cheapest pack of at least that much; gold1000
        // is too small, so gold5000 is offered, matching GetProductIDByGold(1001) in
        // ProductIdsAndGoldMapBothWays.
        InAppsManager.difficitGold = 1200;
        InAppsManager store = OpenStore(deficit: true);

        BuyDificitGoldPanel panel = store.GetComponentInChildren<BuyDificitGoldPanel>();
        Assert.NotNull(panel);
        Assert.Equal("You need 1200 more gold. Buy 5000 gold for 0.00 USD.", Get<Text>(panel, "_description").text);
        Assert.Equal("gold5000", Child(panel, "Buy").GetComponent<IAPButton>().productId);
        // While the panel's Buy button carries gold5000, the store's own gold5000 button is
        // expected to be disabled.
        Assert.False(Child(store, "Gold5000").GetComponent<IAPButton>().enabled);

        Click(panel, "Buy");
        Assert.Equal(5000, Gold);
        // Buying from the deficit panel closes the whole store window.
        Assert.True(store == null);
    }

    [Fact]
    public void ProductIdsAndGoldMapBothWays()
    {
        InAppsManager store = OpenStore();
        // GetProductIDByGold picks the smallest pack that covers the amount: 1 and 1000 give
        // gold1000, 1001 gives gold5000, 30000 is exactly the largest pack, and 30001 has no pack,
        // so the result is empty.
        Assert.Equal(20000, store.GetGoldByProductID("gold20000"));
        Assert.Equal("gold1000", store.GetProductIDByGold(1));
        Assert.Equal("gold1000", store.GetProductIDByGold(1000));
        Assert.Equal("gold5000", store.GetProductIDByGold(1001));
        Assert.Equal("gold30000", store.GetProductIDByGold(30000));
        Assert.Equal(string.Empty, store.GetProductIDByGold(30001));
    }

    [Fact]
    public void WithoutInternetTheStoreClosesWithADialog()
    {
        // When offline, opening the store is expected to fail straight away: a no-internet dialog,
        // OnEndManager fired, and no InAppsManager left.
        Application.internetReachability = NetworkReachability.NotReachable;
        bool ended = false;
        InAppsManager.OnEndManager += () => ended = true;
        OpenStore(deficit: true);
        Assert.Equal("No internet connection", DialogTitle());
        Assert.True(ended);
        Assert.True(Object.FindObjectOfType<InAppsManager>() == null);
    }

    // ---- restore and daily gold ----

    [Fact]
    public void DueStarterPackGoldIsPaidOnStart()
    {
        GameData data = GameData.GetGameData();
        // One reward is dated yesterday and one tomorrow: only the overdue 500 is paid when the
        // checker starts, and after a reload only the future reward remains.
        data.RewardsByDates.Add(new GameData.GoldRewardByDate(500, DateTime.Now.AddDays(-1), "com.lornemex.gg.start.pack.low"));
        data.RewardsByDates.Add(new GameData.GoldRewardByDate(500, DateTime.Now.AddDays(1), "com.lornemex.gg.start.pack.low"));

        Make(out InAppsGoldChecker checker, "GoldChecker");
        EngineHost.Step();

        Assert.Equal(500, Gold);
        Assert.Equal("500", RewardCardText());
        GameData.Unload();
        Assert.Equal(500, Gold);
        Assert.Single(GameData.GetGameData().RewardsByDates);
    }

    [Theory]
    [InlineData(false, "RestoreFailed(Clone)")]
    [InlineData(true, "RestoreComplete(Clone)")]
    public void RestoreAnswersWithItsPanel(bool paid, string shown)
    {
        // The restore is run as on iPhone; the result prefabs are bare named objects, so an
        // instantiated one is found by Unity's "(Clone)" suffix.
        Application.platform = RuntimePlatform.IPhonePlayer;
        BillingStandIn.Paid = paid;
        Make(out InAppsGoldChecker checker, "GoldChecker");
        typeof(InAppsGoldChecker).GetField("_prefubOnRestoreComplite", Any).SetValue(checker, new GameObject("RestoreComplete").transform);
        typeof(InAppsGoldChecker).GetField("_prefubOnRestoreFailed", Any).SetValue(checker, new GameObject("RestoreFailed").transform);
        GameObject restore = Make(out RestoreProductsBtn button, "Restore");
        EngineHost.Step();
        Assert.True(restore.activeSelf);

        // Releasing the button starts the restore, and three frames are enough for the matching
        // panel to be spawned.
        button.OnPointerUp(null);
        EngineHost.RunFrames(3);
        Assert.NotNull(GameObject.Find(shown));

        // Google Play has no restore: the button hides itself.
        Application.platform = RuntimePlatform.Android;
        // A new button is created after the platform change, because the first one already started
        // up as iPhone.
        Assert.False(Make(out RestoreProductsBtn _, "Restore2").activeSelf);
    }

    [Fact]
    public void PurchaseArrivingOutsideTheStoreOpensItAndGrants()
    {
        BillingStandIn.Paid = true;
        // A purchase completes while no store is open; being offline must not leave
        // workWithoutInternet set or the listener button disabled afterwards.
        Application.internetReachability = NetworkReachability.NotReachable;
        Make(out InAppsGoldChecker checker, "GoldChecker");
        typeof(InAppsGoldChecker).GetField("_prefub", Any).SetValue(checker, Resources.Load<Transform>("InApps/CanvasInApps"));
        GameObject listener = new GameObject("gold1000");
        listener.transform.SetParent(checker.transform, false);
        IAPButton button = listener.AddComponent<IAPButton>();
        button.productId = "gold1000";
        // The listener is wired to SpawnIapWindow by hand, so a completed gold1000 purchase
        // reaches the checker, which opens the store from _prefub; the store grants the gold and
        // closes.
        button.onPurchaseComplete.AddListener(checker.SpawnIapWindow);
        EngineHost.Step();

        // The purchase is started through the shared IAPButtonStoreManager rather than a store
        // button, so it arrives with no store window open.
        IAPButton.IAPButtonStoreManager.Instance.InitiatePurchase("gold1000");
        EngineHost.RunFrames(20);

        Assert.Equal(1000, Gold);
        Assert.True(Object.FindObjectOfType<InAppsManager>() == null);
        Assert.False(InAppsManager.workWithoutInternet);
        Assert.True(button.enabled);
    }

    // ---- gold for an ad ----

    [Fact]
    public void WatchedAdGivesGoldThenCoolsDown()
    {
        // Arena 2 pays 100 gold per ad, compared with 10 on arena 1 and 300 on arena 3 in
        // AdRewardFollowsTheArena.
        SetArena(2);
        InAppsManager store = OpenStore();
        InAppsAdReward reward = store.GetComponentInChildren<InAppsAdReward>();
        EngineHost.Step();
        Assert.Equal(AdButtonState.FullActive, reward.CurrentAdButtonState);
        Assert.True(Child(reward, "Watch").activeSelf);

        Child(reward, "Watch").GetComponent<Button>().onClick.Invoke();
        // The waiting overlay is checked before any frame runs, and it must be gone within three
        // frames once the ad has answered.
        Assert.NotNull(GameObject.Find("CanvasAddWaiting(Clone)"));
        EngineHost.RunFrames(3);

        Assert.Null(GameObject.Find("CanvasAddWaiting(Clone)"));
        Assert.Equal(100, Gold);
        Assert.Equal("100", RewardCardText());
        Assert.Equal(AdButtonState.TimerActive, reward.CurrentAdButtonState);
        Assert.True(Child(reward, "Lock").activeSelf);
        Assert.False(Child(reward, "Watch").activeSelf);
        // The cooldown is three hours: BenchmarkTimer must fall within the minute before now + 3
        // h, which the error panel then shows as 02:59:xx.
        Assert.InRange(reward.BenchmarkTimer, DateTime.Now.AddHours(3).AddMinutes(-1), DateTime.Now.AddHours(3));
        Assert.NotNull(NotifyController.GetNotificationStatic(NotificationType.adsInApp));

        Click(reward, "Unavailable");
        InAppsAdErrorPanel panel = Object.FindObjectOfType<InAppsAdErrorPanel>();
        Assert.StartsWith("The next free gold will be ready in 02:59:", Get<Text>(panel, "_errorDescriptionText").text);
        Click(panel, "Close");
        Assert.True(panel == null);
    }

    [Fact]
    public void AdCooldownOutlivesALanguageChange()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // The cooldown is set under en-US and read back under th-TH, whose default calendar is
            // the Thai Buddhist one with a different year, so the stored time must not depend on
            // the current culture; the original culture is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            InAppsManager store = OpenStore();
            Click(store.GetComponentInChildren<InAppsAdReward>(), "Watch");
            Click(store, "Close");

            // The player switches the device to Thai before the next opening.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            InAppsAdReward reward = OpenStore().GetComponentInChildren<InAppsAdReward>();
            Assert.InRange(reward.BenchmarkTimer, DateTime.Now.AddHours(3).AddMinutes(-1), DateTime.Now.AddHours(3));
            Assert.Equal(AdButtonState.TimerActive, reward.CurrentAdButtonState);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Theory]
    [InlineData(1, 10)]
    [InlineData(3, 300)]
    public void AdRewardFollowsTheArena(int arena, int gold)
    {
        SetArena(arena);
        InAppsAdReward reward = OpenStore().GetComponentInChildren<InAppsAdReward>();
        Assert.Equal(gold.ToString(), Get<Text>(reward, "_titleText").text);
        Click(reward, "Watch");
        Assert.Equal(gold, Gold);
    }

    [Theory]
    [InlineData("internet", AdButtonState.NoInternet, "No internet connection")]
    [InlineData("no ad", AdButtonState.AdNotFound, "No video available")]
    [InlineData("timer", AdButtonState.TimerActive, "No video available")]
    public void AdButtonStateAndItsErrorPanel(string cause, AdButtonState state, string title)
    {
        // Each cause gives a different reason why the ad cannot be watched, and each maps to its
        // own button state and panel title.
        if (cause == "no ad")
        {
            // The loader scene's AdsManager, with no game id: ads never initialize.
            NoAdsManager();
        }
        if (cause == "timer")
        {
            // A timer one hour ahead, written in invariant culture under RewardTimerID, puts the
            // button into TimerActive.
            PlayerPrefs.SetString("RewardTimerID", DateTime.Now.AddHours(1).ToString(CultureInfo.InvariantCulture));
        }
        InAppsAdReward reward = OpenStore().GetComponentInChildren<InAppsAdReward>();
        // Connectivity is cut only after the store is open, so the ad reward itself has to notice
        // the change on the next step.
        if (cause == "internet")
        {
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        EngineHost.Step();
        Assert.Equal(state, reward.CurrentAdButtonState);
        Assert.True(Child(reward, "Unavailable").activeSelf);
        // All three states show the Unavailable button, but only the timer state shows the lock.
        Assert.Equal(cause == "timer", Child(reward, "Lock").activeSelf);

        Click(reward, "Unavailable");
        Assert.Equal(title, Get<Text>(Object.FindObjectOfType<InAppsAdErrorPanel>(), "_errorTitleText").text);
    }

    [Fact]
    public void UnansweredAdLeavesOverlayFiveSecondsAndFaderDims()
    {
        // With ads never initialized, ShowRewardedVideo gets no answer: the waiting overlay is
        // still up after 60 frames, gone after 320, and the reward callback never fires.
        NoAdsManager();

        Make(out NoAdsButtonFader fader, "AdButton");
        fader.targetText = fader.gameObject.AddComponent<Text>();
        EngineHost.Step();
        // With no ad ready, the fader must already show fadedColor after one step.
        Assert.Equal(fader.fadedColor, fader.targetText.color);

        bool rewarded = false;
        AdsEventAdapter.ShowRewardedVideo(() => rewarded = true);
        EngineHost.RunFrames(60);
        Assert.NotNull(GameObject.Find("CanvasAddWaiting(Clone)"));
        EngineHost.RunFrames(260);
        Assert.Null(GameObject.Find("CanvasAddWaiting(Clone)"));
        Assert.False(rewarded);
    }

    // ---- an armory item for an ad ----

    private static ItemCardBase ShortCard(int gold)
    {
        // The gold is saved so the card sees 320; the item line ends in 500, and 500 − 320 = 180
        // is the shortfall the card writes to difficitGold.
        GameData.GetGameData().CurrentGold = gold;
        GameData.GetGameData().Save();
        Make(out ItemCardPanelManager panel, "ItemCardPanel");
        // Build fills the panel's empty private UI fields, which the scene's objects would
        // otherwise hold.
        Build(panel);
        ItemManagerAsset.Items item = new ItemManagerAsset.Items("0|1|1|sword|500");
        ItemManagerAsset catalogue = ScriptableObject.CreateInstance<ItemManagerAsset>();
        typeof(ItemManagerAsset).GetField("_items", Any).SetValue(catalogue, new[] { item });
        // A one-item catalogue becomes the static ItemManagerAsset instance before the card is
        // configured from it.
        SetStatic(typeof(ItemManagerAsset), "_instance", catalogue);
        Make(out ItemCardBase card, "ItemCard");
        Build(card);
        card.CardConfiguration(item);
        return card;
    }

    [Fact]
    public void ItemForAnAdFillsTheShortfallAndBuys()
    {
        ItemCardBase card = ShortCard(320);
        Assert.True(Get<GameObject>(card, "_rewardButton").activeSelf);
        Assert.Equal(180, InAppsManager.difficitGold);
        bool bought = false;
        ItemCardBase.OnItemBougth += () => bought = true;

        // The ad covers the 180 shortfall and the card then buys the item: gold ends at 0, the
        // card shows Equipped, and the purchased list grows from one item to two.
        card.RewardButtonWork();
        EngineHost.RunFrames(3);

        Assert.True(bought);
        Assert.Equal(0, Gold);
        Assert.Equal(2, GameData.GetGameData().GetPurchasedItems().Count());
        Assert.Equal("Equipped", Get<Text>(card, "_notFoundInfoText").text);
        Assert.False(Get<GameObject>(card, "_rewardButton").activeSelf);
    }

    [Theory]
    [InlineData(true, "No internet connection")]
    [InlineData(false, "No video available")]
    public void ItemForAnAdWithoutAnAdShowsADialog(bool offline, string title)
    {
        // Both ways of having no ad show a dialog titled by its cause, and leave gold and the
        // purchased list unchanged.
        if (offline)
        {
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        else
        {
            NoAdsManager();
        }
        ItemCardBase card = ShortCard(320);
        card.RewardButtonWork();
        EngineHost.RunFrames(3);
        Assert.Equal(title, DialogTitle());
        Assert.Equal(320, Gold);
        Assert.Single(GameData.GetGameData().GetPurchasedItems());
    }
}
