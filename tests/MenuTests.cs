/*
 * Exercises the menu, message, settings, quality, rate-app and notification components by building
 * bare GameObjects, setting their private fields through reflection, and advancing simulated
 * frames with EngineHost.Step or RunFrames. Assertions read the resulting scene hierarchy,
 * PlayerPrefs, QualitySettings, opened URLs and recorded analytics events. Some state outlives a
 * single menu or controller: the static window stack, the cached quality level and the last battle
 * result. The tests clear that state themselves so that one case does not leak into the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Menus, messages, settings and quality, rate-app dialog, notifications.
public class MenuTests : GameTest
{
    /// <summary>
    /// Writes a private instance field by name. These flags do not reach private fields declared on
    /// a base class. A misspelled name makes GetField return null, so the call fails with a
    /// NullReferenceException.
    /// </summary>
    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>
    /// Looks up the instantiated MessagesManager copy by its scene name, then walks a
    /// slash-separated child path under it. Every dialog, message and reward check goes through
    /// this lookup.
    /// </summary>
    private static T Child<T>(string path) where T : Component
    {
        return GameObject.Find("MessagesManager(Clone)").transform.Find(path).GetComponent<T>();
    }

    /// <summary>
    /// A bare RectTransform used as a window prefab. Later checks compare against its name with
    /// Unity's "(Clone)" suffix added.
    /// </summary>
    private static RectTransform Window(string name)
    {
        return new GameObject(name).AddComponent<RectTransform>();
    }

    /// <summary>
    /// The object stays inactive while the private fields are injected. Unity therefore runs the
    /// manager's Awake and OnEnable only after activation, once the fields already hold real
    /// references. The out values let callers assert on the back button, the settings object and
    /// the title.
    /// </summary>
    private static GladiatorMainMenu.MainMenuManager MakeMainMenu(RectTransform home, out Button back, out GameObject settings, out Text title)
    {
        GameObject go = new GameObject("MainMenu");
        back = new GameObject("Back").AddComponent<Button>();
        settings = new GameObject("Settings");
        title = new GameObject("Title").AddComponent<Text>();
        go.SetActive(false);
        var menu = go.AddComponent<GladiatorMainMenu.MainMenuManager>();
        SetField(menu, "_defaultWindow", home);
        SetField(menu, "_containerForWindow", new GameObject("Container").AddComponent<RectTransform>());
        SetField(menu, "_backButton", back.gameObject);
        SetField(menu, "_settingButton", settings);
        SetField(menu, "_titleText", title);
        go.SetActive(true);
        return menu;
    }

    /// <summary>
    /// Each button carries a ShowMenuWindowBtn whose _windowPrefub points at the given window.
    /// Invoking onClick opens that window.
    /// </summary>
    private static Button MenuButton(RectTransform window)
    {
        Make(out Button button, "Open" + window.name);
        SetField(button.gameObject.AddComponent<GladiatorMainMenu.ShowMenuWindowBtn>(), "_windowPrefub", window);
        return button;
    }

    /// <summary>
    /// Appends "?" when the active window is not parented under the "Container" object. An expected
    /// name such as "Home(Clone)" then fails both for the wrong window and for one placed outside
    /// the container.
    /// </summary>
    private static string Shown(GladiatorMainMenu.MainMenuManager menu)
    {
        var active = (RectTransform)typeof(GladiatorMainMenu.MainMenuManager).GetField("_activeWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        return active.name + (active.parent.name == "Container" ? "" : "?");
    }

    [Fact]
    public void MainMenuWindowsStackAndGoBack()
    {
        // WindowPrefubsStack is static and outlives any one menu, as the next case depends on, so
        // it is emptied before building.
        GladiatorMainMenu.MainMenuManager.WindowPrefubsStack.Clear();
        RectTransform home = Window("Home"), armory = Window("Armory"), shop = Window("Shop");
        var menu = MakeMainMenu(home, out Button back, out GameObject settings, out Text title);
        Button openArmory = MenuButton(armory), openShop = MenuButton(shop);
        // After the first frame the default window is shown and Back stays hidden, because there
        // is nothing to return to yet.
        EngineHost.Step();
        Assert.Equal("Home(Clone)", Shown(menu));
        Assert.False(back.gameObject.activeSelf);

        // Opening Armory and then Shop leaves only the Shop instance alive. Its title shows the
        // window name without "(Clone)", Back appears and the settings button hides.
        openArmory.onClick.Invoke();
        openShop.onClick.Invoke();
        EngineHost.Step();
        Assert.Equal("Shop(Clone)", Shown(menu));
        Assert.Equal("Shop", title.text);
        Assert.True(back.gameObject.activeSelf);
        Assert.False(settings.activeSelf);
        Assert.DoesNotContain(GameObject.FindObjectsOfType<RectTransform>(), t => t.name == "Armory(Clone)");

        // Each Back press returns exactly one level: Shop to Armory, then Armory to Home. At Home,
        // Back hides again and settings returns.
        back.onClick.Invoke();
        EngineHost.Step();
        Assert.Equal("Armory(Clone)", Shown(menu));
        back.onClick.Invoke();
        EngineHost.Step();
        Assert.Equal("Home(Clone)", Shown(menu));
        Assert.False(back.gameObject.activeSelf);
        Assert.True(settings.activeSelf);

        // Escape on the default window opens the shared dialog with the choose row, and its OK
        // button reads "Yes". Pressing it sets Application.QuitRequested.
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Assert.True(Child<RectTransform>("Dialog/ButtonsChoose").gameObject.activeInHierarchy);
        Assert.Equal("Yes", Child<Text>("Dialog/ButtonsChoose/OkButton/Text").text);
        Child<Button>("Dialog/ButtonsChoose/OkButton").onClick.Invoke();
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void MainMenuReopensTheLastWindowWhenTheMenuLoadsAgain()
    {
        GladiatorMainMenu.MainMenuManager.WindowPrefubsStack.Clear();
        RectTransform home = Window("Home"), armory = Window("Armory");
        var first = MakeMainMenu(home, out _, out _, out _);
        Button open = MenuButton(armory);
        EngineHost.Step();
        open.onClick.Invoke();
        // The menu is destroyed while Armory is open. A second menu built afterwards reopens
        // Armory from the static stack instead of its default window.
        UnityEngine.Object.Destroy(first.gameObject);
        EngineHost.Step();

        var again = MakeMainMenu(home, out Button back, out _, out _);
        EngineHost.Step();
        Assert.Equal("Armory(Clone)", Shown(again));
        Assert.True(back.gameObject.activeSelf);
        // No Step is needed here: Back switches to Home at once, and the stack ends empty.
        back.onClick.Invoke();
        Assert.Equal("Home(Clone)", Shown(again));
        Assert.Empty(GladiatorMainMenu.MainMenuManager.WindowPrefubsStack);
    }

    [Fact]
    public void OldMainMenuShowsOnePanelAtATime()
    {
        // Kept inactive for the same reason as MakeMainMenu: the panel fields must be set before
        // MainMenuManager's Awake runs.
        GameObject go = new GameObject("OldMenu");
        go.SetActive(false);
        var menu = go.AddComponent<MainMenuManager>();
        GameObject[] panels = { new GameObject("Main"), new GameObject("FightPit"), new GameObject("Armory"), new GameObject("Preferences") };
        SetField(menu, "_playerSpawnPoint", new GameObject("Spawn").transform);
        SetField(menu, "_mainMenu", panels[0]);
        SetField(menu, "_fightPit", panels[1]);
        SetField(menu, "_armory", panels[2]);
        SetField(menu, "_preferences", panels[3]);
        // Gold is set before activation and checked after it. This shows that enabling the old
        // menu leaves CurrentGold at 500.
        GameData.GetGameData().CurrentGold = 500;
        go.SetActive(true);
        Assert.Same(menu, MainMenuManager.Instance);
        Assert.Equal(500, GameData.GetGameData().CurrentGold);

        // Handlers run in reverse order. For i = 0, OnPreferences leaves only panel 3 active; for
        // i = 3, OnMainMenu leaves only panel 0. Each handler therefore shows its own panel and
        // hides the other three.
        Action[] handlers = { menu.OnMainMenu, menu.OnFightPit, menu.OnArmory, menu.OnPreferences };
        for (int i = 0; i < 4; i++)
        {
            handlers[3 - i]();
            Assert.Equal(new[] { 3 - i }, Enumerable.Range(0, 4).Where(p => panels[p].activeSelf));
        }
    }

    [Fact]
    public void MessagesManagerShowsMessagesDialogsAndRewards()
    {
        MessagesManager.ShowMessage("Saved");
        // The spot is switched after ShowMessage, and the already-shown text appears under
        // SecondarySpot.
        MessagesManager.SetMessageSpot(MessagesManager.MessageSpot.Secondary);
        Assert.Equal("Saved", Child<Text>("SecondarySpot/Message/Content").text);
        Assert.True(Child<RectTransform>("SecondarySpot/Message").gameObject.activeSelf);
        // The 1-second delayed hide has not fired after 30 simulated frames but has fired by 70.
        MessagesManager.HideMessage(1f);
        EngineHost.RunFrames(30);
        Assert.True(Child<RectTransform>("SecondarySpot/Message").gameObject.activeSelf);
        EngineHost.RunFrames(40);
        Assert.False(Child<RectTransform>("SecondarySpot/Message").gameObject.activeSelf);

        // The two-argument dialog shows only the close row, labelled "OK". Pressing it deactivates
        // the whole dialog.
        MessagesManager.ShowDialog("Title", "Text");
        Assert.Equal("OK", Child<Text>("Dialog/ButtonsClose/OkButton/Text").text);
        Assert.Equal("Title", Child<Text>("Dialog/Title").text);
        Assert.True(Child<RectTransform>("Dialog/ButtonsClose").gameObject.activeSelf);
        Child<Button>("Dialog/ButtonsClose/OkButton").onClick.Invoke();
        Assert.False(Child<RectTransform>("Dialog").gameObject.activeSelf);

        var answers = new List<bool>();
        // The choose form reports the pressed button through the callback: Cancel gives false and
        // OK gives true. Collecting both answers checks the order and that each dialog hides
        // afterwards.
        MessagesManager.ShowDialog("Sure?", "Really", "Go", "Stay", answers.Add);
        Assert.False(Child<RectTransform>("Dialog/ButtonsClose").gameObject.activeSelf);
        Assert.Equal("Stay", Child<Text>("Dialog/ButtonsChoose/CancelButton/Text").text);
        Child<Button>("Dialog/ButtonsChoose/CancelButton").onClick.Invoke();
        MessagesManager.ShowDialog("Sure?", "Again", "Go", "Stay", answers.Add);
        Child<Button>("Dialog/ButtonsChoose/OkButton").onClick.Invoke();
        Assert.Equal(new[] { false, true }, answers);
        Assert.False(Child<RectTransform>("Dialog").gameObject.activeSelf);

        Sprite gold = new Sprite();
        // Passing true shows AdRewardText. CheckButton then takes it out of the active hierarchy.
        MessagesManager.ShowReward(gold, "+100", true);
        Assert.Equal("+100", Child<Text>("RewardPanel/Text").text);
        Assert.Same(gold, Child<Image>("RewardPanel/Image").sprite);
        Assert.True(Child<Text>("RewardPanel/AdRewardText").gameObject.activeSelf);
        Child<Button>("RewardPanel/CheckButton").onClick.Invoke();
        Assert.False(Child<Text>("RewardPanel/AdRewardText").gameObject.activeInHierarchy);
        // All the static calls above share a single MessagesManager instance.
        Assert.Single(GameObject.FindObjectsOfType<MessagesManager>());
    }

    [Fact]
    public void MessageShownAgainCancelsAPendingHide()
    {
        // A second ShowMessage cancels the 0.5-second hide queued for the first, so the message is
        // still shown 60 frames later. HideMessage with no delay hides it at once.
        MessagesManager.ShowMessage("One");
        MessagesManager.HideMessage(0.5f);
        MessagesManager.ShowMessage("Two");
        EngineHost.RunFrames(60);
        Assert.True(Child<RectTransform>("PrimarySpot/Message").gameObject.activeSelf);
        MessagesManager.HideMessage();
        Assert.False(Child<RectTransform>("PrimarySpot/Message").gameObject.activeSelf);
    }

    [Fact]
    public void SmallDialogPartsCloseThemselves()
    {
        // ShowInfoPanel places its instance under the object named "mainWindow", which is why
        // GetChild(0) finds it. The prefab is inactive, so the copy is activated by hand.
        GameObject mainWindow = new GameObject("mainWindow");
        GameObject infoPrefab = new GameObject("Info");
        infoPrefab.SetActive(false);
        infoPrefab.AddComponent<InfoPanelBase>();
        Make(out InfoPanelButton info);
        SetField(info, "_infoPanelPrefab", infoPrefab);
        info.ShowInfoPanel();
        Transform shown = mainWindow.transform.GetChild(0);
        shown.gameObject.SetActive(true);
        EngineHost.Step();
        // A mouse press while the panel is open removes it within two frames, leaving mainWindow
        // with no children.
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        EngineHost.Step();
        Assert.Equal(0, mainWindow.transform.childCount);

        GameObject root = new GameObject("Popup");
        Make(out DestroyRootBtn close).transform.SetParent(root.transform);
        // OnPointerUp destroys the button's root object. The destroyed root then compares equal to
        // null through Unity's overloaded equality.
        close.OnPointerUp(null);
        // The CanvasBlocker removes its own object at a time between 20 and 35 frames after
        // creation.
        Make(out CanvasBlocker _, "Blocker");
        EngineHost.RunFrames(20);
        Assert.True(root == null);
        Assert.NotNull(GameObject.Find("Blocker"));
        EngineHost.RunFrames(15);
        Assert.Null(GameObject.Find("Blocker"));
    }

    [Fact]
    public void KeyboardBackPressesTheNewestEnabledButton()
    {
        var pressed = new List<string>();
        Make(out Button window, "Window");
        window.onClick.AddListener(() => pressed.Add("Window"));
        window.gameObject.AddComponent<KeyboardBackButton>();
        Make(out Button popup, "Popup");
        popup.onClick.AddListener(() => pressed.Add("Popup"));
        popup.gameObject.AddComponent<KeyboardBackButton>();
        EngineHost.Step();

        // Only the newest enabled button, Popup, is clicked on the first press. The key is
        // released before the second press so that press registers anew, and by then Popup is
        // disabled, so Window gets it.
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        popup.gameObject.SetActive(false);
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Assert.Equal(new[] { "Popup", "Window" }, pressed);
    }

    // A button closed while a newer one is open leaves the chain: Escape stays with the newest,
    // and once that closes, goes to the oldest still open.
    [Fact]
    public void KeyboardBackSkipsAButtonClosedBelowTheNewest()
    {
        var pressed = new List<string>();
        // Each foreach iteration has its own name variable, so every listener records its own
        // button's name.
        foreach (string name in new[] { "Window", "Dialog", "Popup" })
        {
            Make(out Button button, name);
            button.onClick.AddListener(() => pressed.Add(name));
            button.gameObject.AddComponent<KeyboardBackButton>();
        }
        EngineHost.Step();

        // Dialog is disabled before any press, so it never receives Escape and cannot return to
        // the chain.
        GameObject.Find("Dialog").SetActive(false);
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        GameObject.Find("Popup").SetActive(false);
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Assert.Equal(new[] { "Popup", "Window" }, pressed);
    }

    /// <summary>
    /// A fresh mixer per group, so music and effect volumes are read separately.
    /// </summary>
    private static AudioMixerGroup Mixer()
    {
        return new AudioMixerGroup { audioMixer = new AudioMixer() };
    }

    private static float Volume(AudioMixerGroup group, string name)
    {
        // Asserting on GetFloat's result makes an unset parameter fail the check rather than read
        // as 0.
        Assert.True(group.audioMixer.GetFloat(name, out float value));
        return value;
    }

    [Fact]
    public void SettingsLoadAndSaveSensitivityCameraAndSound()
    {
        // In this mapping, a saved music value of 0 loads as a toggle that is on with its Image
        // disabled.
        PlayerPrefs.SetFloat("_sensitivity", 0.4f);
        PlayerPrefs.SetFloat("_musicSaveString", 0);
        Make(out GladiatorMenuSetting settings);
        settings.MusicMixer = Mixer();
        settings.EffectMixer = Mixer();
        settings.SensitivitySlider = new GameObject("Sensitivity").AddComponent<Slider>();
        settings.CameraAngleSlider = new GameObject("Angle").AddComponent<Slider>();
        settings.MusicToggle = new GameObject("Music").AddComponent<Toggle>();
        settings.EffectsToggle = new GameObject("Effects").AddComponent<Toggle>();
        settings.MusicToggle.gameObject.AddComponent<Image>();
        settings.EffectsToggle.gameObject.AddComponent<Image>();
        EngineHost.Step();
        Assert.Equal(0.4f, settings.SensitivitySlider.value);
        Assert.True(settings.MusicToggle.isOn);
        Assert.False(settings.MusicToggle.GetComponent<Image>().enabled);

        // Changes are written to PlayerPrefs and the mixers without a frame step. Toggle off saves
        // 1 and sets 0 dB; toggle on saves 0 and sets -80 dB, the mixer's floor.
        settings.CameraAngleSlider.value = 0.7f;
        settings.MusicToggle.isOn = false;
        settings.EffectsToggle.isOn = true;
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("_cameraAngle"));
        Assert.Equal(new[] { 1f, 0f }, new[] { PlayerPrefs.GetFloat("_musicSaveString"), PlayerPrefs.GetFloat("_effectSaveString") });
        Assert.Equal(new[] { 0f, -80f }, new[] { Volume(settings.MusicMixer, "musicVolume"), Volume(settings.EffectMixer, "effectVolume") });

        // AudioSetterOnStart applies the just-saved values at Start: music at 0 dB and effects at
        // -80 dB.
        Make(out AudioSetterOnStart onStart);
        SetField(onStart, "_musicMixer", Mixer());
        SetField(onStart, "_effectMixer", Mixer());
        EngineHost.Step();
        Assert.Equal(0f, Volume((AudioMixerGroup)typeof(AudioSetterOnStart).GetField("_musicMixer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(onStart), "musicVolume"));
        Assert.Equal(-80f, Volume((AudioMixerGroup)typeof(AudioSetterOnStart).GetField("_effectMixer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(onStart), "effectVolume"));
    }

    private static void ForgetQuality()
    {
        // Resetting the static cache to -1 makes QualityAutoSetter decide again. This is done
        // before and after each quality case so the cache does not leak into another one.
        typeof(QualitySettingsParam).GetField("_savedQualitySetting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
    }

    [Fact]
    public void QualityDropdownListsLevelsAndAppliesTheChoice()
    {
        ForgetQuality();
        // A saved level of 2 makes the dropdown list the six names, select index 2 and apply level
        // 2.
        PlayerPrefs.SetInt("QualitySettings", 2);
        Make(out Dropdown dropdown);
        dropdown.gameObject.AddComponent<QualityDropdown>();
        Make(out QualityAutoSetter setter);
        EngineHost.Step();
        Assert.Equal(new[] { "Very low", "Low", "Medium", "High", "Very high", "Ultra" }, dropdown.options.Select(o => o.text));
        Assert.Equal(2, dropdown.value);
        Assert.Equal(2, QualitySettings.GetQualityLevel());

        // ChangeValue applies the level and saves it in the same call.
        dropdown.GetComponent<QualityDropdown>().ChangeValue(4);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(4, PlayerPrefs.GetInt("QualitySettings"));
        UnityEngine.Object.Destroy(setter.gameObject);
        EngineHost.Step();
        ForgetQuality();
    }

    /// <summary>
    /// Rows list memory, cores, level count, platform and expected level. On Android, 512/8 gives
    /// 0, 2000/2 gives 1, 2000/4 gives 2 and 4000/8 gives 3. With only two levels, 4000/8 gives 1,
    /// the last index. On iPhone, 512/2 still gives 5.
    /// </summary>
    [Theory]
    [InlineData(512, 8, 6, RuntimePlatform.Android, 0)]
    [InlineData(2000, 2, 6, RuntimePlatform.Android, 1)]
    [InlineData(2000, 4, 6, RuntimePlatform.Android, 2)]
    [InlineData(4000, 8, 6, RuntimePlatform.Android, 3)]
    [InlineData(4000, 8, 2, RuntimePlatform.Android, 1)]
    [InlineData(512, 2, 6, RuntimePlatform.IPhonePlayer, 5)]
    public void QualityIsChosenFromTheMachineWhenNoneIsSaved(int memory, int cores, int levels, RuntimePlatform platform, int level)
    {
        ForgetQuality();
        SystemInfo.SetForHost(memory, cores);
        QualitySettings.SetNamesForHost(new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }.Take(levels).ToArray());
        Application.platform = platform;
        Make(out QualityAutoSetter setter);
        EngineHost.Step();
        // Cleanup runs before the asserts because ForgetQuality clears only the cache. The applied
        // level and the saved PlayerPrefs value remain readable afterwards.
        UnityEngine.Object.Destroy(setter.gameObject);
        EngineHost.Step();
        ForgetQuality();

        Assert.Equal(level, QualitySettings.GetQualityLevel());
        Assert.Equal(level, PlayerPrefs.GetInt("QualitySettings"));
    }

    // A battle scene's GameEndController with its end panels and the shipped rate-app dialog prefab;
    // the battle finishes and the win panel comes.
    private static int RateDialogsAfterBattle(bool alive)
    {
        // The end panels are bare transforms, but the rate dialog is the prefab loaded from
        // Resources.
        Make(out GameEndController end);
        SetField(end, "_vctrPanelPrefub", new GameObject("Victory").transform);
        SetField(end, "_deadPanelPrefub", new GameObject("Defeat").transform);
        end.RateAppDialogPrefab = Resources.Load<GameObject>("Battle/RateAppDialog");
        EngineHost.Step();
        BattleGenerator.StaticBattleGenerator.Finish(new BattleGenerator.BattleResult(new BattleGenerator.BattleTutorial(), alive, 3));
        EngineHost.RunFrames(240);
        // Dialogs are counted before the controller is destroyed. The dialog itself survives, so
        // callers can still find it. Clearing _lastResult stops the next battle from seeing this
        // result.
        int count = GameObject.FindObjectsOfType<RateAppDialog>().Length;
        UnityEngine.Object.Destroy(end.gameObject);
        EngineHost.Step();
        typeof(BattleGenerator.StaticBattleGenerator).GetField("_lastResult", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return count;
    }

    [Fact]
    public void RateAppDialogAfterAWinRatesInTheStore()
    {
        // Progress 14 with no remote setting yields one dialog after a win.
        GameData.GetGameData().CurrentProgress = 14;
        Assert.Equal(1, RateDialogsAfterBattle(true));
        RateAppDialog dialog = GameObject.FindObjectOfType<RateAppDialog>();
        // Pointing at Star3 lights the first three of the five stars.
        dialog.transform.Find("Stars/Star3").GetComponent<EventTrigger>().OnPointerDown(null);
        Assert.Equal(new[] { true, true, true, false, false }, dialog.LayoutStars.GetComponentsInChildren<Image>().Select(i => i.sprite == dialog.StarActive));

        // Clicking Star4 opens the store URL built from Application.identifier, saves AppRated = 1
        // and destroys the dialog. It also records an event that carries the progress (14) and the
        // mark (4).
        dialog.transform.Find("Stars/Star4").GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
        Assert.Equal("market://details?id=" + Application.identifier, Application.OpenedUrls.Single());
        Assert.Equal(1, PlayerPrefs.GetInt("AppRated"));
        Assert.True(dialog == null);
        Assert.Contains(UnityEngine.Analytics.Analytics.RecordedEvents, e => e.name == "Rating_Story_14_Mark_4");
    }

    /// <summary>
    /// Progress 20 with no remote value asks. RateAppBattle1 = 7 asks at progress 7 but not at 14,
    /// even though 14 asks without the remote value. An earlier rating or a lost battle gives no
    /// dialog.
    /// </summary>
    [Theory]
    [InlineData(20, 0, false, true, 1)]
    [InlineData(7, 7, false, true, 1)]
    [InlineData(14, 7, false, true, 0)]
    [InlineData(14, 0, true, true, 0)]
    [InlineData(14, 0, false, false, 0)]
    public void RateAppIsAskedAfterWinsAtTheRemoteBattleNumbers(int progress, int remoteFirst, bool rated, bool alive, int shown)
    {
        GameData.GetGameData().CurrentProgress = progress;
        // The remote value is set only for rows that give one. A 0 means it stays unset.
        if (remoteFirst > 0)
        {
            RemoteSettings.SetForHost("RateAppBattle1", remoteFirst);
        }
        PlayerPrefs.SetInt("AppRated", rated ? 1 : 0);
        Assert.Equal(shown, RateDialogsAfterBattle(alive));
    }

    [Fact]
    public void RateAppDialogCloses()
    {
        GameData.GetGameData().CurrentProgress = 20;
        Assert.Equal(1, RateDialogsAfterBattle(true));
        RateAppDialog dialog = GameObject.FindObjectOfType<RateAppDialog>();
        // Closing destroys the dialog and records exactly the open event, then the close event,
        // each tagged with progress 20.
        dialog.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
        Assert.True(dialog == null);
        Assert.Equal(new[] { "Rating_Open_Story_20", "Rating_Close_Story_20" }, UnityEngine.Analytics.Analytics.RecordedEvents.Select(e => e.name).Where(n => n.StartsWith("Rating_")));
    }

    [Fact]
    public void NotificationsAreScheduledWhileThePlayerIsAwayAndCancelledOnReturn()
    {
        // Only adsInApp remains after the cancel. Its due time is about 3600 seconds from now.
        NotifyController.SetNotificationStatic(NotificationType.adsInApp, 3600);
        NotifyController.SetNotificationStatic(NotificationType.starterPackInApp, 60);
        NotifyController.CancelNotificationStatic(NotificationType.starterPackInApp);
        EngineHost.Step();
        Assert.Null(NotifyController.GetNotificationStatic(NotificationType.starterPackInApp));
        DateTime due = NotifyController.GetNotificationStatic(NotificationType.adsInApp).DateTimeNotification;
        Assert.InRange((due - DateTime.Now).TotalSeconds, 3590, 3600);

        // Pausing schedules each stored reminder as a system notification. Its Id is the enum
        // value, with fixed title and text.
        Application.SetPausedForHost(true);
        LocalNotification.Notification sent = LocalNotification.Scheduled.Values.Single();
        Assert.Equal((int)NotificationType.adsInApp, sent.Id);
        Assert.Equal("Free gold", sent.Title);
        Assert.Equal("A new video with free gold is waiting for you.", sent.Message);

        // Resuming clears the scheduled system notifications but keeps the controller's own
        // record.
        Application.SetPausedForHost(false);
        Assert.Empty(LocalNotification.Scheduled);
        Assert.NotNull(NotifyController.GetNotificationStatic(NotificationType.adsInApp));
    }

    // Focus lost and regained without a pause (a system dialog) keeps a reminder set since the
    // last pause; a reminder cancelled after it was stored stays cancelled on return and restart.
    [Fact]
    public void NotificationsSetOrCancelledSinceTheLastPauseSurviveFocusAndRestart()
    {
        NotifyController.SetNotificationStatic(NotificationType.starterPackInApp, 600);
        EngineHost.Step();
        // The pause stores starterPackInApp. The cancel and the new adsInApp that follow happen
        // after that pause.
        Application.SetPausedForHost(true);
        Application.SetPausedForHost(false);
        NotifyController.CancelNotificationStatic(NotificationType.starterPackInApp);
        NotifyController.SetNotificationStatic(NotificationType.adsInApp, 3600);
        GameObject controller = GameObject.Find("NotificationController");
        // Focus changes are sent directly to the controller object, without a pause in between.
        controller.SendMessage("OnApplicationFocus", false);
        controller.SendMessage("OnApplicationFocus", true);
        Assert.NotNull(NotifyController.GetNotificationStatic(NotificationType.adsInApp));
        Assert.Null(NotifyController.GetNotificationStatic(NotificationType.starterPackInApp));

        // Destroying the controller and stepping stands in for a restart. The starter pack stays
        // cancelled after it.
        UnityEngine.Object.Destroy(controller);
        EngineHost.Step();
        Assert.Null(NotifyController.GetNotificationStatic(NotificationType.starterPackInApp));
    }

    [Fact]
    public void PendingNotificationsSurviveARestartAndPastOnesAreDropped()
    {
        NotifyController.SetNotificationStatic(NotificationType.adsInApp, 600);
        EngineHost.Step();
        Application.SetPausedForHost(true);
        // A stored time one minute in the past, under the key "TimeNotify_" followed by the type
        // name.
        PlayerPrefs.SetString("TimeNotify_starterPackInApp", DateTime.Now.AddMinutes(-1).ToString());
        UnityEngine.Object.Destroy(GameObject.Find("NotificationController"));
        EngineHost.Step();

        var restored = NotifyController.GetNotificationStatic(NotificationType.adsInApp);
        EngineHost.Step();
        // After the restart, adsInApp keeps its original due time, 590 to 600 seconds ahead, while
        // the past entry is dropped.
        Assert.InRange((restored.DateTimeNotification - DateTime.Now).TotalSeconds, 590, 600);
        Assert.Null(NotifyController.GetNotificationStatic(NotificationType.starterPackInApp));
    }
}
