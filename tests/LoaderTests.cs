using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DZ_RPG_Engine;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Loader scene: GDPR dialog with the geo lookup, cloud save, language.
public class LoaderTests : GameTest
{
    /// <summary>
    /// Answers each geo lookup with its CountryCode and counts the lookups in RequestCount.
    /// </summary>
    private readonly GeoIpStandInServer _geo = new GeoIpStandInServer(null);

    public LoaderTests()
    {
        _geo.Start();
        _geo.UseAsDefaultProxy();
    }

    public override void Dispose()
    {
        _geo.Dispose();
        // Language state is static, so it is set back to English for the next test.
        ResetLanguage();
        base.Dispose();
    }

    // The loader scene's GDPR part: the switcher (only its GdprReady flag matters here), the
    // dialog object with GeoCountry (disabled until GdprDialog.Start enables it) and the dialog panel.
    private static GdprDialog MakeGdpr(out SceneSwitcher switcher)
    {
        GameObject switcherObject = Make(out switcher, "SceneSwitcher");
        switcher.enabled = false;
        GameObject go = Make(out GdprDialog gdpr, "Gdpr");
        go.AddComponent<GeoCountry>().enabled = false;
        gdpr.Switcher = switcher;
        gdpr.Dialog = new GameObject("Dialog");
        // The panel starts hidden; it becoming active is how the tests see that consent is asked.
        gdpr.Dialog.SetActive(false);
        Button accept = gdpr.Dialog.AddComponent<Button>();
        // Clicking the button calls Accept, so invoking onClick in a test stands for the player
        // pressing it.
        accept.onClick.AddListener(gdpr.Accept);
        return gdpr;
    }

    /// <summary>
    /// The state is saved as an int in PlayerPrefs and cast back here.
    /// </summary>
    private static GdprState SavedGdpr => (GdprState)PlayerPrefs.GetInt("GdprState");

    // The geo answer arrives on a later frame, once the service has answered: frames run until then.
    private static void RunUntilAnswered(GdprDialog gdpr)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Stops when the switcher is unblocked, the dialog shows or 10 s of real time pass. It
        // counts real time rather than frames because the answer comes over the network on its own
        // schedule.
        while (!gdpr.Switcher.GdprReady && !gdpr.Dialog.activeSelf && clock.Elapsed.TotalSeconds < 10)
        {
            EngineHost.Step();
        }
    }

    [Fact]
    public void GdprDialogAsksInTheEuAndAcceptUnblocksTheLoader()
    {
        _geo.CountryCode = "DE";
        GdprDialog gdpr = MakeGdpr(out SceneSwitcher switcher);
        RunUntilAnswered(gdpr);

        Assert.True(gdpr.Dialog.activeSelf);
        Assert.False(switcher.GdprReady);
        // Exactly one lookup is expected for one dialog.
        Assert.Equal(1, _geo.RequestCount);

        // Accept saves Accepted and unblocks the switcher with no frame needed.
        gdpr.Dialog.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(GdprState.Accepted, SavedGdpr);
        Assert.True(switcher.GdprReady);
    }

    [Fact]
    public void SlowGeoServiceLeavesTheFramesRunning()
    {
        // A service that takes the request and answers nothing until it is let go, then hangs up.
        var slow = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 makes the OS pick a free port, read back from LocalEndpoint for the proxy
        // address.
        slow.Start();
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port);
        var letGo = new ManualResetEventSlim();
        bool waitedOut = false;
        Task service = Task.Run(() =>
        {
            // The connection is accepted and held open with no reply until letGo is set or 3 s
            // pass.
            using (TcpClient client = slow.AcceptTcpClient())
            {
                // waitedOut becomes true only if the 3 s run out before the test lets go, that is,
                // if the frames below took that long.
                waitedOut = !letGo.Wait(3000);
            }
            slow.Stop();
        });
        GdprDialog gdpr = MakeGdpr(out SceneSwitcher switcher);
        // Ten frames must finish while the lookup is still pending, so a pending lookup does not
        // hold up frames.
        EngineHost.RunFrames(10);
        Assert.False(waitedOut);
        Assert.False(gdpr.Dialog.activeSelf);

        // Once let go, the service closes the connection without an answer. The dialog is then
        // expected to show and the switcher to stay blocked.
        letGo.Set();
        service.Wait();
        RunUntilAnswered(gdpr);
        Assert.True(gdpr.Dialog.activeSelf);
        Assert.False(switcher.GdprReady);
    }

    /// <summary>
    /// A non-EU answer unblocks and saves NotEuCountry. An EU country or no answer shows the dialog
    /// and saves Rejected, except that a saved Accepted survives an EU answer (IT) and a saved
    /// NotEuCountry with no answer becomes Accepted. Lowercase "de" is treated as outside the EU.
    /// </summary>
    [Theory]
    [InlineData(GdprState.NotChecked, "US", true, GdprState.NotEuCountry)]
    [InlineData(GdprState.NotChecked, "FR", false, GdprState.Rejected)]
    [InlineData(GdprState.NotChecked, null, false, GdprState.Rejected)]
    [InlineData(GdprState.Rejected, "GB", false, GdprState.Rejected)]
    [InlineData(GdprState.Rejected, "JP", true, GdprState.NotEuCountry)]
    [InlineData(GdprState.Accepted, "IT", true, GdprState.Accepted)]
    [InlineData(GdprState.NotEuCountry, null, true, GdprState.Accepted)]
    [InlineData(GdprState.NotEuCountry, "DE", false, GdprState.Rejected)]
    [InlineData(GdprState.Accepted, "de", true, GdprState.NotEuCountry)]
    public void GdprStateFollowsTheSavedStateAndTheGeoAnswer(GdprState saved, string country, bool ready, GdprState after)
    {
        PlayerPrefs.SetInt("GdprState", (int)saved);
        _geo.CountryCode = country;
        GdprDialog gdpr = MakeGdpr(out SceneSwitcher switcher);
        RunUntilAnswered(gdpr);

        Assert.Equal(ready, switcher.GdprReady);
        // The dialog shows exactly when the switcher stays blocked.
        Assert.Equal(!ready, gdpr.Dialog.activeSelf);
        Assert.Equal(after, SavedGdpr);
    }

    [Fact]
    public void GdprWithoutNetworkAsksNothingAndShowsTheDialog()
    {
        // With no reachability the dialog is expected to show at once, with no lookup made and
        // Rejected saved.
        Application.internetReachability = NetworkReachability.NotReachable;
        _geo.CountryCode = "US";
        GdprDialog gdpr = MakeGdpr(out SceneSwitcher switcher);
        EngineHost.RunFrames(2);

        Assert.Equal(0, _geo.RequestCount);
        Assert.True(gdpr.Dialog.activeSelf);
        Assert.Equal(GdprState.Rejected, SavedGdpr);
    }

    [Fact]
    public void GdprWithdrawHidesOutsideTheEuAndWithdrawGoesBackThroughTheLoader()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.NotEuCountry);
        Make(out GdprWithdraw outside);
        outside.HideIfNotGdpr = new[] { new GameObject("WithdrawButton") };
        EngineHost.Step();
        // Outside the EU the withdraw button is hidden; with Accepted saved it stays visible.
        Assert.False(outside.HideIfNotGdpr[0].activeSelf);

        PlayerPrefs.SetInt("GdprState", (int)GdprState.Accepted);
        Make(out GdprWithdraw inside);
        inside.HideIfNotGdpr = new[] { new GameObject("WithdrawButton") };
        EngineHost.Step();
        Assert.True(inside.HideIfNotGdpr[0].activeSelf);

        inside.OpenPrivacyPolicy();
        Assert.Single(Application.OpenedUrls);
        // Withdraw saves Rejected and loads scene 0, leaving MainMenu as the scene to switch to
        // afterwards.
        inside.Withdraw();
        EngineHost.Step();
        Assert.Equal(GdprState.Rejected, SavedGdpr);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        FieldInfo next = typeof(SceneSwitcher).GetField("_sceneToSwitchTo", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.Equal(Scene.MainMenu, next.GetValue(null));
        // The target scene is static, so it is set back to 0 for later tests.
        next.SetValue(null, (Scene)0);
    }

    // CloudSaver is one static instance: a fresh start is not connected and has never saved.
    private static void ResetCloudSaver()
    {
        object saver = typeof(CloudSaver).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        typeof(CloudSaver).GetField("_isConnected", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(saver, false);
        // Negative infinity as the last save time keeps the first save from being held back by the
        // interval the throttling test checks.
        typeof(CloudSaver).GetField("_lastSavedTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(saver, float.NegativeInfinity);
        // Clearing OnSaved drops handlers a previous saver hooked up; the offline test expects it
        // to stay null.
        GameData.OnSaved = null;
    }

    private static CloudSaverInitializer StartCloudSaver()
    {
        ResetCloudSaver();
        Make(out CloudSaverInitializer init, "CloudSaverInitializer");
        init.StartSaverInitialazer(true);
        // Frames run until loading finishes, up to a limit of 20, and the assert fails if it never
        // finishes.
        Assert.True(EngineHost.RunUntil(() => init.FinishedLoading, 20));
        return init;
    }

    private static string Player => Social.localUser.id;

    [Fact]
    public void CloudSaveSendsTheGameAndAFreshDeviceLoadsItBack()
    {
        GameData data = GameData.GetGameData();
        StartCloudSaver();
        data.CurrentGold = 777;
        data.CurrentProgress = 5;
        data.TutorialProgress = 1;
        data.MainCharacter.MaxHealth = 12;
        ClothArmor cloth = RPGObjectsAsset.Instance.GetCloth(1);
        data.AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(2, WeaponType.twoHand));
        data.AddPurchasedItem(cloth);
        // The cloth is both bought and worn, so after loading its worn entry must point to the
        // purchased instance.
        data.MainCharacter.ClosedOnHuman.TryCarryObject(CarringType.onBody, cloth);
        var reward = new GameData.GoldRewardByDate(300, new DateTime(2031, 5, 6, 7, 8, 9), "pack");
        data.RewardsByDates.Add(reward);
        // Saving and then running two frames lets the upload finish before the store is read.
        data.Save();
        EngineHost.RunFrames(2);

        Dictionary<string, string> stored = PlayFabStandIn.GetStoredData(Player);
        // The first upload is expected to hold 11 fields at data version 2, with gold stored as
        // text.
        Assert.Equal(11, stored.Count);
        Assert.Equal(2u, PlayFabStandIn.GetDataVersion(Player));
        Assert.Equal("777", stored["gold"]);

        // Another device: nothing local, the same account.
        ResetCloudSaver();
        EngineHost.Reset();
        GameData.Unload();
        // Deleting the local save file means only the cloud copy can supply the data on the next
        // start.
        System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "gladiatorSaveFile_ver03.bin"));
        PlayFabStandIn.SetStoredData(Player, stored);
        StartCloudSaver();

        GameData loaded = GameData.GetGameData();
        Assert.NotSame(data, loaded);
        Assert.Equal(777, loaded.CurrentGold);
        Assert.Equal(5, loaded.CurrentProgress);
        Assert.Equal(1, loaded.TutorialProgress);
        Assert.Equal(12, loaded.MainCharacter.MaxHealth);
        // Weapons read as w<appearance>:<type> and cloth as c<appearance>. Three items come back:
        // a weapon besides the two bought here listed first, then those two.
        Assert.Equal(new[] { "w3:0", "w2:1", "c1" }, loaded.GetPurchasedItems().Select(o => (o is Weapon w ? "w" + w.Appearance + ":" + (int)w.Weapon_Type : "c" + o.Appearance)));
        Assert.Equal(new[] { CarringType.BackShort, CarringType.onBody }, loaded.MainCharacter.ClosedOnHuman.AllCarringObjects.Select(c => c.UsedClosingType));
        // The worn item is the same object as a purchased one, not a copy.
        Assert.Contains(loaded.MainCharacter.ClosedOnHuman.AllCarringObjects.Last().CarredRPGGameObject, loaded.GetPurchasedItems());
        Assert.Equal(new[] { reward }, loaded.RewardsByDates);
        // No non-consumable purchases were made, so none are restored.
        Assert.Empty(loaded.ComplitedNonConcumeblePurchases);
    }

    [Fact]
    public void CloudSaverSendsOnlyChangedFieldsAndNotTooOften()
    {
        GameData data = GameData.GetGameData();
        StartCloudSaver();
        data.Save();
        EngineHost.RunFrames(2);
        // One save after connecting brings the version to 2.
        Assert.Equal(2u, PlayFabStandIn.GetDataVersion(Player));

        // Another device changed the progress; this one changes only the gold.
        PlayFabStandIn.SetStoredData(Player, new Dictionary<string, string> { { "progress", "9" } });
        data.CurrentGold = 50;
        data.Save();
        EngineHost.RunFrames(2);
        // Two frames after the first upload the new gold is not sent yet, because saves too close
        // together are held back.
        Assert.Equal("0", PlayFabStandIn.GetStoredData(Player)["gold"]);

        EngineHost.RunFrames(30);
        data.Save();
        EngineHost.RunFrames(2);
        Dictionary<string, string> stored = PlayFabStandIn.GetStoredData(Player);
        // 30 frames later the gold goes up while the other device's progress is kept, so only
        // changed fields are written, and the version is now 4.
        Assert.Equal("50", stored["gold"]);
        Assert.Equal("9", stored["progress"]);
        Assert.Equal(4u, PlayFabStandIn.GetDataVersion(Player));

        EngineHost.RunFrames(30);
        data.Save();
        EngineHost.RunFrames(2);
        // With nothing changed, saving again sends nothing and the version stays 4.
        Assert.Equal(4u, PlayFabStandIn.GetDataVersion(Player));
    }

    [Fact]
    public void CloudSaverOfflineFinishesAndLeavesTheGameAlone()
    {
        PlayFabStandIn.Offline = true;
        GameData.GetGameData().CurrentGold = 10;
        StartCloudSaver();
        GameData.GetGameData().Save();
        EngineHost.RunFrames(2);

        // Offline, the local gold is left at 10, no save handler is hooked and no player is logged
        // in.
        Assert.Equal(10, GameData.GetGameData().CurrentGold);
        Assert.Null(GameData.OnSaved);
        Assert.Null(PlayFabStandIn.LoggedInPlayerId);
    }

    private static void ResetLanguage()
    {
        // _wasInit gates Languages.Init, so clearing it lets the next Init choose again.
        typeof(Languages).GetField("_wasInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        XLocalization.langIndex = 0;
        XLocalization.language = "English";
    }

    [Fact]
    public void LanguageIsChosenOnAwakeAndFontsFollowIt()
    {
        Application.systemLanguage = SystemLanguage.Russian;
        Make(out LanguageInitOnAwake _);
        // A Russian system language maps to Russian at index 1 during the component's Awake.
        Assert.Equal("Russian", XLocalization.language);
        Assert.Equal(1, XLocalization.langIndex);

        Font english = new Font(), russian = new Font();
        FontMap map = ScriptableObject.CreateInstance<FontMap>();
        map.langfontpairs = new List<LangFontPair>
        {
            new LangFontPair { lang = "English", font = english },
            new LangFontPair { lang = "Russian", font = russian },
        };
        Make(out Text label, "Label");
        Make(out Text logo, "Logo");
        label.font = logo.font = english;
        Make(out FontsManager fonts);
        fonts.fontMap = map;
        // Text on an object named Logo keeps its font, and other Text switches to the font mapped
        // to the current language.
        fonts.ignoredGameObjectsWithNames.Add("Logo");
        EngineHost.Step();

        Assert.Same(russian, label.font);
        Assert.Same(english, logo.font);
        // Russian is current, yet "confirm" is expected to read "Yes", falling back to English as
        // the last test describes.
        Assert.Equal("Yes", XLocalization.Get("confirm"));
    }

    [Theory]
    [InlineData(PrilaVo.AppInfo.LANGUAGE.None, SystemLanguage.ChineseTraditional, "Chinese", 3)]
    [InlineData(PrilaVo.AppInfo.LANGUAGE.None, SystemLanguage.Turkish, "Turkish", 4)]
    [InlineData(PrilaVo.AppInfo.LANGUAGE.None, SystemLanguage.Unknown, "English", 0)]
    [InlineData(PrilaVo.AppInfo.LANGUAGE.Portuguese, SystemLanguage.Russian, "Portuguese", 5)]
    public void LanguagesPrefersTheAppDefaultThenTheSystemThenEnglish(PrilaVo.AppInfo.LANGUAGE appDefault, SystemLanguage system, string language, int index)
    {
        // An app default other than None wins over the system language, as the Portuguese row
        // shows, and an unknown system language gives English at index 0.
        PrilaVo.AppInfo.Instance.DefaultLanguage = appDefault;
        Application.systemLanguage = system;
        Languages.Init();
        Application.systemLanguage = SystemLanguage.English;
        // A second Init with English must leave the first choice in place, so Init chooses only
        // once until _wasInit is cleared.
        Languages.Init();

        Assert.Equal(language, XLocalization.language);
        Assert.Equal(index, XLocalization.langIndex);
    }

    [Fact]
    public void LocalizationFallsBackToEnglishThenToTheKey()
    {
        XLocalization.langIndex = 2;
        // Index 2 has no "cancel" entry, so the English "No" is returned, and a key found nowhere
        // comes back unchanged.
        Assert.Equal("No", XLocalization.Get("cancel"));
        Assert.Equal("no-such-key", XLocalization.Get("no-such-key"));
        XLocalization.langIndex = 0;
        Assert.Equal("Please check your internet connection and try again.", XLocalization.Get("in-apps-internet-description"));
    }
}
