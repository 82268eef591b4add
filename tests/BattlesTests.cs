/*
 * Runs the game's battle flow end to end in a hosted engine and checks the results. Each test
 * writes a starting GameData save, builds the scenes it needs from code, drives buttons and
 * combat, and asserts on the battle parameters, gold, progress and recorded analytics events. The
 * constructor and Dispose both reset a long list of static singletons, events and registries
 * through reflection, so one test's leftovers never reach another. While an instance is alive,
 * every scene load goes to OnSceneLoading. Index 0 gets a built loader scene; any other index runs
 * the `_arena` builder, which a test installs by calling Arenas before starting a battle.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using BattleGenerator;
using DZ_RPG_Engine;
using AdapterRPGtoTPC;
using GGBoosters;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Reflect;

// Battles: the story tournament, boosters, deathmatch setup, the deathmatch and team
// match, the battle's end, revive, pause, debug launchers.
public class BattlesTests : GameTest
{
    // What the arena scene (build index 1..3) holds; the loader scene (0) is built by the test.
    private Action<int> _arena;

    /// <summary>
    /// Each xUnit test gets a fresh instance, so this setup runs once per test.
    /// </summary>
    public BattlesTests()
    {
        // Statics are cleared here as well as in Dispose, so each test starts from the same
        // defaults whatever ran before it in the process.
        ResetStatics();
        // From here on, each scene the engine loads is filled by OnSceneLoading.
        EngineHost.SceneLoading += OnSceneLoading;
    }

    public override void Dispose()
    {
        // Unsubscribed before the base teardown, so later loads never reach this instance's
        // handler or its `_arena` closure.
        EngineHost.SceneLoading -= OnSceneLoading;
        base.Dispose();
        // The second reset clears whatever this test's battle left behind, such as a time scale of
        // 0.3 after a win or 0 while paused.
        ResetStatics();
    }

    /// <summary>
    /// Writes each private static back to the default the tests rely on, through the reflection
    /// helper SetStatic. For example, a bet of 10 is what the deathmatch window first shows, and a
    /// difficulty multiplier of 1 is "Easy".
    /// </summary>
    private static void ResetStatics()
    {
        SetStatic(typeof(TournamentAsset), "_instance", null);
        SetStatic(typeof(TournamentAdapterStatic), "_indexAfterStory", 0);
        SetStatic(typeof(StaticBattleGenerator), "_currentBattleParams", null);
        SetStatic(typeof(StaticBattleGenerator), "_lastResult", null);
        SetStatic(typeof(StaticBattleGenerator), "OnFinish", null);
        // DeathmatchSetupStartsABattleWithTheBetAndDifficulty reads this 10 as the opening bet,
        // and Deathmatch adds `bet - 10` on top of it.
        SetStatic(typeof(DeathMatchSettings), "_currentBet", 10);
        SetStatic(typeof(DeathMatchSettings), "_difficultMultiplier", 1);
        // Casting 0 to the Scene enum clears any pending switch target.
        SetStatic(typeof(SceneSwitcher), "_sceneToSwitchTo", (Scene)0);
        SetStatic(typeof(GameEndController), "_fpsChecked", false);
        SetStatic(typeof(FpsWatcher), "_instance", null);
        SetStatic(typeof(AdsManager), "_instance", null);
        // The ad-completion callback is dropped, so an ad finishing in one test can't pay out in
        // the next.
        SetStatic(typeof(AdsEventAdapter), "_onAdCompleted", null);
        BoostersControllerOnSingleBtl.AttackMultiplier = 1f;
        BoostersControllerOnSingleBtl.BlockMultiplier = 1f;
        SetStatic(typeof(BoostersWindow), "_onGoToFightClick", null);
        SetStatic(typeof(BoostersWindow), "_onCloseClick", null);
        // The type is found by its full name in the boosters assembly, and its static
        // OnSomeChanges field is set to null, removing every subscriber.
        typeof(BoostersWindow).Assembly.GetType("GGBoosters.BuyedBoosters").GetField("OnSomeChanges").SetValue(null, null);
        ReviveCharacterDialog.OnRevivedStatic = null;
        InAppsManager.difficitGold = 0;
        InAppsManager.showDificitGoldMessage = false;
        InAppsManager.OnEndManager = null;
        AdapterRPGtoTPC.HumanAdapter.OnKillingHum = null;
        GameData.OnGoldChanged = null;
        GameData.OnSaved = null;
        GameData.OnRaitingChanged = null;
        // The interactive-object and RPG-object registries are emptied in place, so objects
        // registered by an earlier test don't carry over to the lookups that Body and Spawned
        // make.
        Type init = typeof(InteractiveObject).Assembly.GetType("TPC_Controller.DZInteractiveObject.Initializer");
        ((IList)init.GetField("_allObjects").GetValue(null)).Clear();
        ((IDictionary)typeof(InteractiveObject).GetField("_allIntrObjs", Any).GetValue(null)).Clear();
        ((IDictionary)typeof(RPGGOTransformsManager).GetField("_registeredRpgGOs", Any).GetValue(null)).Clear();
        // Combat events are cleared, so handlers wired during an earlier battle don't run on this
        // test's blows.
        TPCGlobalEventSystem.OnDamage = null;
        TPCGlobalEventSystem.OnBlock = null;
        ((IList)typeof(DZTimeScale.TimeScaleManager).GetField("_limits", Any).GetValue(null)).Clear();
        // A won battle leaves the time scale at 0.3 and a pause leaves it at 0, so it is put back
        // to normal speed.
        Time.timeScale = 1f;
        SetStatic(typeof(StaticCharacterCustomizator), "_human", null);
    }

    // ---- helpers ----

    private static GameData Saved(int gold, int progress = 0, int afterStory = -1)
    {
        // Writes the given gold and progress into the shared save data and persists it. Tests that
        // call GameData.Unload and then GetGameData read these values back from storage. An
        // afterStory of -1 is the state while the story runs:
        // StoryEndsIntoRandomAfterStoryBattlesWithGrowingGold sees -1 at progress 19 and 0 once
        // progress reaches 20.
        GameData data = GameData.GetGameData();
        data.CurrentGold = gold;
        data.CurrentProgress = progress;
        data.AfterStoryProgress = afterStory;
        data.Save();
        return data;
    }

    private static bool Sent(string eventName)
    {
        // True if any event with this name was recorded since the test began; it doesn't matter
        // how many times it was recorded.
        return Analytics.RecordedEvents.Any(e => e.name == eventName);
    }

    /// <summary>
    /// Scene 0 always gets the loader. Other indices are filled only when a test has installed
    /// `_arena`, so tests that never call Arenas get an empty arena.
    /// </summary>
    private void OnSceneLoading(int index)
    {
        if (index == 0)
        {
            Loader();
        }
        else if (_arena != null)
        {
            _arena(index);
        }
    }

    // The loader scene: SceneSwitcher with its progress bar, a finished saver and GDPR ready.
    private static void Loader()
    {
        // The progress bar needs a child Image cell. The saver is started before the switcher
        // receives it, and GdprReady is set to true, so scene switching isn't held back by either.
        GameObject bar = new GameObject("ProgressBar");
        new GameObject("Cell").AddComponent<Image>().transform.SetParent(bar.transform);
        ProgressBar progress = bar.AddComponent<ProgressBar>();
        Make(out CloudSaverInitializer saver, "Saver");
        saver.StartSaverInitialazer();
        Make(out SceneSwitcher switcher, "SceneSwitcher");
        switcher.LoadingProgress = progress;
        switcher.Saver = saver;
        switcher.GdprReady = true;
    }

    // A click on a shipped prefab's own button.
    private static void Click(Component root, string path)
    {
        // Invokes the button's onClick directly, with no pointer event. If the path is missing,
        // Find returns null and the call throws.
        root.transform.Find(path).GetComponent<Button>().onClick.Invoke();
    }

    private static bool SceneIs(int index)
    {
        // Runs the engine until the active scene has this build index, up to a limit of 300.
        // Returns false if the scene never arrives, which makes the calling Assert.True fail.
        return EngineHost.RunUntil(() => SceneManager.GetActiveScene().buildIndex == index, 300);
    }

    // ---- story tournament ----

    [Fact]
    public void TournamentButtonStartsTheCurrentStoryBattleInItsArena()
    {
        // Progress 1 selects the second story battle, which is why the start event asserted below
        // ends in 2.
        Saved(100, progress: 1);
        Make(out StartTournamentButton button, "Fight");
        // The first click opens the boosters window. Closing it destroys the window after one
        // step; Unity's overloaded `==` then compares the destroyed object equal to null.
        button.OnClick();
        BoostersWindow window = Object.FindObjectOfType<BoostersWindow>();
        Click(window, "Window/Close");
        EngineHost.Step();
        Assert.True(window == null);

        // The second click opens a fresh window, and its Fight button loads arena 1.
        button.OnClick();
        Click(Object.FindObjectOfType<BoostersWindow>(), "Window/Fight");
        Assert.True(SceneIs(1));

        var battle = Assert.IsType<BattleSPCommandMatch>(StaticBattleGenerator.CurrentBattleParams);
        Assert.Equal(60, battle.ResultHandler.GoldForWin);
        // Team 0 starts with the player-controlled character, followed by its ally; team 1 holds
        // the two enemies.
        Assert.True(battle.Wariors[0][0].ControlledByPlayer);
        Assert.Equal(new[] { "Marcus" }, battle.Wariors[0].Skip(1).Select(h => h.Name));
        Assert.Equal(new[] { "Titus", "Quintus" }, battle.Wariors[1].Select(h => h.Name));
        Assert.Equal(2, battle.EnemiesCount);
        Assert.True(Sent("Story_Start_2"));
    }

    [Fact]
    public void StoryDeathmatchBattleStartsAsADeathmatch()
    {
        // The story battle at progress 2 is a deathmatch rather than a team match. Starting it
        // also sets the revive price to 35.
        Saved(0, progress: 2);
        TournamentAdapterStatic.GetCurrentBattle().Start();
        Assert.True(SceneIs(1));
        var battle = Assert.IsType<BattleSPDeathMatch>(StaticBattleGenerator.CurrentBattleParams);
        Assert.Equal(3, battle.EnemiesCount);
        Assert.Equal(1, battle.ResultHandler.GameProgress);
        Assert.Equal(35, ReviveCharacterDialog.GoldCost);
    }

    /// <summary>
    /// Story leagues hold 7, 7 and 6 battles, which makes the 20 story battles. For example,
    /// progress 16 is 16 − 14 = 2 into league 2, so the fill is 2/6. After the story, leagues hold
    /// 20, 25 and 30 battles: after-story progress 21 is 21 − 20 = 1 into league 4 (1/25), and 50
    /// is 50 − 20 − 25 = 5 into league 5 (5/30).
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0, 0f, 0, 7)]
    [InlineData(8, 0, 1, 1f / 7, 1, 7)]
    [InlineData(16, 0, 2, 2f / 6, 2, 6)]
    [InlineData(20, 0, 3, 0f, 0, 20)]
    [InlineData(20, 20, 3, 1f, 20, 20)]
    [InlineData(20, 21, 4, 1f / 25, 1, 25)]
    [InlineData(20, 50, 5, 5f / 30, 5, 30)]
    public void LeagueNumberAndProgress(int progress, int afterStory, int league, float fill, int index, int count)
    {
        Saved(0, progress, afterStory);
        Assert.Equal(league, TournamentAdapterStatic.GetCurrentLigaNum());
        // Compared to 4 decimal places, since fractions such as 1/7 aren't exact floats.
        Assert.Equal(fill, TournamentAdapterStatic.GetCurrentLigaProgress(), 4);
        Assert.Equal(index, TournamentAdapterStatic.GetCurrentLigaBattleIndex());
        Assert.Equal(count, TournamentAdapterStatic.GetCurrentLigaBattlesCount());
    }

    [Fact]
    public void StoryEndsIntoRandomAfterStoryBattlesWithGrowingGold()
    {
        // The step from 19 to 20 ends the story and moves AfterStoryProgress from -1 to 0. After
        // that, each increase bumps only AfterStoryProgress.
        GameData data = Saved(0, progress: 18);
        TournamentAdapterStatic.IncreaseGameProgress(1);
        Assert.Equal((19, -1), (data.CurrentProgress, data.AfterStoryProgress));
        TournamentAdapterStatic.IncreaseGameProgress(1);
        Assert.Equal((20, 0), (data.CurrentProgress, data.AfterStoryProgress));
        TournamentAdapterStatic.IncreaseGameProgress(1);
        Assert.Equal((20, 1), (data.CurrentProgress, data.AfterStoryProgress));
        // Once the story is over, the battle index stays at 19.
        Assert.Equal(19, TournamentAdapterStatic.GetCurrentBattleIndex());

        // A fixed seed makes the randomizer's pick the same on every run.
        UnityEngine.Random.InitState(3);
        // Creating the randomizer stores its pick in `_indexAfterStory`. The pick is read back by
        // reflection and must select the battle GetCurrentBattle returns.
        Make(out TournamentAfterStoryIndexRandomizer _);
        int picked = (int)typeof(TournamentAdapterStatic).GetField("_indexAfterStory", Any).GetValue(null);
        TournamentAsset.BattleParameters battle = TournamentAdapterStatic.GetCurrentBattle();
        Assert.Same(TournamentAsset.Instance.BattlesAfterStory[picked], battle);
        // At after-story progress 1, the reward is expected to be 300 plus 40.
        Assert.Equal(300 + 40, battle.GoldReward);
    }

    [Fact]
    public void RemoteSettingsReplaceTheStoryBattles()
    {
        Saved(0);
        // Before any remote values exist, the asset holds the 20 built-in story battles.
        Assert.Equal(20, TournamentAsset.Instance.AllBattles.Length);
        // The remote values are set before Instance is read again, and the asset built after them
        // holds the remote battles in place of the built-in ones.
        RemoteSettings.SetForHost("remoteSettingsVersion", 1);
        RemoteSettings.SetForHost("battle0", "77|2||4:5|");
        RemoteSettings.SetForHost("battle1", "88|3|1|0|6:7");
        RemoteSettings.SetForHost("afterStoryRewardDelta", 9);
        RemoteSettings.SetForHost("battleCount", 2);

        TournamentAsset asset = TournamentAsset.Instance;
        // Each remote battle string must come back unchanged from Serialize, with a name and an
        // icon filled in from it.
        Assert.Equal(new[] { "77|2||4:5|", "88|3|1|0|6:7" }, asset.AllBattles.Select(b => b.Serialize()));
        Assert.Equal("arenaName02", asset.AllBattles[0].Name);
        Assert.NotNull(asset.AllBattles[1].Icon);
        Assert.Equal(9, asset.AfterStoryRewardDelta);
        Assert.Equal(3, asset.BattlesAfterStory.Length);
    }

    /// <summary>
    /// Builds a child of the card named after S, adds S first and then G, and returns G so its text
    /// or sprite can be checked.
    /// </summary>
    private static G Label<G, S>(GameObject card) where G : Component where S : Component
    {
        GameObject go = new GameObject(typeof(S).Name);
        go.transform.SetParent(card.transform);
        go.AddComponent<S>();
        return go.AddComponent<G>();
    }

    [Fact]
    public void TournamentLabelsShowTheCurrentBattle()
    {
        Saved(0, progress: 15);
        GameObject card = new GameObject("Card");
        // The card stays inactive while its labels and private fields are wired. Unity callbacks
        // don't run on inactive objects, so the components first act when the card is activated
        // below.
        card.SetActive(false);
        Text name = Label<Text, TournamentShowName>(card), gold = Label<Text, TournamentShowGold>(card);
        Text story = Label<Text, TournamentShowText>(card), theirs = Label<Text, TournamentShowCmdCount>(card);
        Text mine = Label<Text, TournamentShowCmdCount>(card), index = new GameObject().AddComponent<Text>(), count = new GameObject().AddComponent<Text>();
        // With `_cmd` set to 1 this counter reads a different team than the one left at its
        // default.
        Set(mine.GetComponent<TournamentShowCmdCount>(), "_cmd", 1);
        Image icon = Label<Image, TournamentShowIcon>(card), fill = Label<Image, TournamentLigaProgressShower>(card);
        // The league index and count texts live outside the card; they are reached only through
        // these private fields.
        Set(fill.GetComponent<TournamentLigaProgressShower>(), "_text", index);
        Set(fill.GetComponent<TournamentLigaProgressShower>(), "_text1", count);
        card.SetActive(true);

        Assert.Equal("Golden arena", name.text);
        // Progress 15 is 15 − 14 = 1 battle into league 2, which holds 6 battles. That gives a
        // fill of 1/6 and the "1" / "6" texts.
        Assert.Equal("260", gold.text);
        Assert.Equal("Lead Tiberius and Publius against three champions.", story.text);
        Assert.Equal("icon03", icon.sprite.name);
        Assert.Equal(("3", "3"), (mine.text, theirs.text));
        Assert.Equal(1f / 6, fill.fillAmount, 4);
        Assert.Equal(("1", "6"), (index.text, count.text));
    }

    // ---- the arena ----

    // An arena as the scene holds it: floor, the battle's spawn system with its points, the HUD with
    // the end controller, frag and enemy counters, the boosters controller.
    private void Arenas()
    {
        // Installs the builder that OnSceneLoading runs for each arena scene. The builder picks
        // its spawn system from the battle type already stored in StaticBattleGenerator, so the
        // battle must be started before its scene loads.
        _arena = index =>
        {
            Floor();

            GameObject points = new GameObject("SpawnPoints");
            // A deathmatch gets six points on a circle of radius 12, one every 60°. A team match
            // gets groups "Team1" and "Team2" of four points each, at x = 0, 2, 4, 6 and z = −3 or
            // 3.
            if (StaticBattleGenerator.CurrentBattleParams is BattleSPDeathMatch)
            {
                points.AddComponent<DeathMathSpawnSystem>().ReviveDialogPrefab = Resources.Load<GameObject>("Battle/ReviveDialog");
                for (int i = 0; i < 6; i++)
                {
                    Point(points.transform, Quaternion.Euler(0f, i * 60f, 0f) * new Vector3(0f, 0f, 12f));
                }
            }
            else
            {
                points.AddComponent<CommandMathSpawnSystem>().ReviveDialogPrefab = Resources.Load<GameObject>("Battle/ReviveDialog");
                for (int team = 0; team < 2; team++)
                {
                    Transform group = new GameObject("Team" + (team + 1)).transform;
                    group.SetParent(points.transform);
                    for (int i = 0; i < 4; i++)
                    {
                        Point(group, new Vector3(i * 2f, 0f, team * 6f - 3f));
                    }
                }
            }

            // The end controller's panel prefabs come from Resources. The counters are listed in
            // `_hideOnEnd`; TeamMatchIsWonByKillingTheEnemyTeam checks that they are hidden after
            // the win.
            Make(out GameEndController end, "HUD");
            Set(end, "_vctrPanelPrefub", Resources.Load<Transform>("Battle/VictoryPanel"));
            Set(end, "_deadPanelPrefub", Resources.Load<Transform>("Battle/DefeatPanel"));
            Set(end, "_pausePanelPrefub", Resources.Load<Transform>("Battle/PausePanel"));
            GameObject counters = new GameObject("Counters");
            counters.transform.SetParent(end.transform);
            Set(end, "_hideOnEnd", new[] { counters });
            // The Text helper later finds these counters by their names, "Enemies" and "Frags".
            new GameObject("Enemies").AddComponent<Text>().gameObject.AddComponent<ShowerCurrentEnemies>().transform.SetParent(counters.transform);
            new GameObject("Frags").AddComponent<Text>().gameObject.AddComponent<ShowerCurrentFrags>().transform.SetParent(counters.transform);
            end.gameObject.AddComponent<FpsWatcher>();
            end.gameObject.AddComponent<BoostersControllerOnSingleBtl>();
        };
    }

    private static void Floor()
    {
        GameObject floor = new GameObject("Floor");
        // A 100 × 100 box, 1 unit high and centred at y = −0.5, puts the floor's top surface at y
        // = 0.
        floor.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
    }

    // The tournament's current battle started and its fighters in the arena.
    private BattleStartParams StoryBattle(int gold, int progress, int afterStory = -1)
    {
        // Arenas is called before Start so the builder is in place when the arena scene loads. The
        // three frames afterwards let the battle spawn its fighters before the test looks them up.
        Saved(gold, progress, afterStory);
        Arenas();
        TournamentAdapterStatic.GetCurrentBattle().Start();
        // The arena index is taken from the tournament's current battle, so story battles in other
        // arenas also get their scene awaited.
        Assert.True(SceneIs(TournamentAdapterStatic.GetCurrentBattle().ArenaNum));
        EngineHost.RunFrames(3);
        return StaticBattleGenerator.CurrentBattleParams;
    }

    private static void Point(Transform parent, Vector3 position)
    {
        Transform point = new GameObject("Point").transform;
        point.SetParent(parent);
        point.position = position;
    }

    private static Human Body(HumanCharacter character)
    {
        // Goes from the RPG character to its transform, then to its interactive object. Returns
        // null if that object isn't a Human.
        return InteractiveObject.Get(RPGGOTransformsManager.GetTransform(character)) as Human;
    }

    private static HumanCharacter[] Spawned()
    {
        return RPGGOTransformsManager.GetAllRPG().OfType<HumanCharacter>().ToArray();
    }

    // A deadly blow through the combat's damage, as a weapon's hit gives it.
    private static void Kill(HumanCharacter killer, HumanCharacter victim)
    {
        // Applies 1000 damage from the killer's body at the victim's position. The tests treat
        // this as enough to kill any fighter they use.
        Human k = Body(killer);
        Human v = Body(victim);
        new DamageInteraction(null, new DamageParameters(k, 1000f, Vector3.forward, v.ObjTransform.position), k, v).Start();
    }

    private static string Text(string name)
    {
        // GameObject.Find sees only active objects and throws if the name isn't found.
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    // ---- team match, the battle's end ----

    [Fact]
    public void TeamMatchIsWonByKillingTheEnemyTeam()
    {
        var battle = (BattleSPCommandMatch)StoryBattle(0, 1);
        HumanCharacter player = battle.Wariors[0][0];
        Assert.Equal(4, Spawned().Length);
        // Team 0 fighters have fraction mask 1 and team 1 fighters have mask 2.
        Assert.Equal(new[] { 1, 1, 2, 2 }, battle.Wariors.SelectMany(t => t).Select(h => h.FractionMask));
        Assert.Equal("2", Text("Enemies"));

        // The player's kill drops the enemy count to 1 and raises the frag count to 1.
        Kill(player, battle.Wariors[1][0]);
        EngineHost.Step();
        Assert.Equal(("1", "1"), (Text("Enemies"), Text("Frags")));
        // The ally's kill ends the battle but doesn't count for the player, so KillingCount stays
        // at 1.
        Kill(battle.Wariors[0][1], battle.Wariors[1][1]);
        Assert.True(EngineHost.RunUntil(() => StaticBattleGenerator.LastResult != null, 120));

        BattleResult result = StaticBattleGenerator.LastResult;
        Assert.True(result.IsPlayerAlive);
        Assert.Equal(1, result.KillingCount);
        // Unloading and reloading proves the reward of 60 gold and the progress step were saved,
        // not only held in memory.
        GameData.Unload();
        GameData data = GameData.GetGameData();
        Assert.Equal((60, 2), (data.CurrentGold, data.CurrentProgress));
        Assert.True(Sent("Story_Win_2"));
        // The win slows time to 0.3; the victory panel appears later, and the counters are hidden
        // when it does.
        Assert.Equal(0.3f, Time.timeScale);
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("VictoryPanel(Clone)") != null, 300));
        Assert.False(GameObject.Find("HUD").transform.Find("Counters").gameObject.activeSelf);
        EngineHost.Step();
        // One step after the panel appears, its Menu button is clicked and returns to the main
        // menu.
        Click(GameObject.Find("VictoryPanel(Clone)").transform, "Menu");
        Assert.True(SceneIs((int)Scene.MainMenu));
    }

    // A deadly blow from no character (a loose blade) takes the enemy off the count, with no frag.
    [Fact]
    public void TeamMatchCountsADeathWithoutAKillerAsNoFrag()
    {
        var battle = (BattleSPCommandMatch)StoryBattle(0, 1);
        Human victim = Body(battle.Wariors[1][0]);
        // A weapon object becomes the damage source. The ally's body is still given as the
        // interaction's other party, yet the frag count stays at 0.
        InteractiveObject blade = SpawnerRPGObjects.Spawn(RPGObjectsAsset.Instance.GetWeapon(1));

        new DamageInteraction(null, new DamageParameters(blade, 1000f, Vector3.forward, victim.ObjTransform.position), Body(battle.Wariors[0][1]), victim).Start();
        EngineHost.Step();
        Assert.Equal(("1", "0"), (Text("Enemies"), Text("Frags")));
    }

    [Fact]
    public void DoubleGoldForAnAdAfterAnAfterStoryBattleDoublesOnlyTheGold()
    {
        // Starts at progress 20 with after-story progress 0, the first after-story battle. The win
        // pays 300 and moves after-story progress to 1.
        var battle = (BattleSPCommandMatch)StoryBattle(0, 20, 0);
        Kill(battle.Wariors[0][0], battle.Wariors[1][0]);
        Kill(battle.Wariors[0][0], battle.Wariors[1][1]);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BtnDoubleGoldForAds>() != null, 400));
        Assert.Equal((300, 20, 1), (GameData.GetGameData().CurrentGold, GameData.GetGameData().CurrentProgress, GameData.GetGameData().AfterStoryProgress));

        BtnDoubleGoldForAds button = Object.FindObjectOfType<BtnDoubleGoldForAds>();
        // Only gold doubles, from 300 to 600, once the ad completes within 10 steps. The button is
        // hidden and a "Doubled" object appears.
        button.OnPointerUp(null);
        Assert.True(EngineHost.RunUntil(() => Sent("RV_doubleBonus"), 10));
        EngineHost.Step();

        GameData.Unload();
        GameData data = GameData.GetGameData();
        Assert.Equal((600, 20, 1), (data.CurrentGold, data.CurrentProgress, data.AfterStoryProgress));
        Assert.False(button.gameObject.activeSelf);
        Assert.True(GameObject.Find("Doubled") != null);
    }

    // ---- revive ----

    private BattleSPCommandMatch PlayerKilledInFirstBattle(int gold)
    {
        // The first enemy kills the player in the progress-0 story battle. The extra step after
        // the revive dialog appears comes before tests read from it.
        var battle = (BattleSPCommandMatch)StoryBattle(gold, 0);
        Kill(battle.Wariors[1][0], battle.Wariors[0][0]);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ReviveCharacterDialog>() != null, 120));
        EngineHost.Step();
        return battle;
    }

    [Fact]
    public void RevivedForGoldThePlayerFightsOnAndWins()
    {
        // With 30 gold and a price of 25, paying leaves 5 gold. The price rises to 50 for the next
        // revive, and the battle has no result yet.
        var battle = PlayerKilledInFirstBattle(30);
        ReviveCharacterDialog dialog = Object.FindObjectOfType<ReviveCharacterDialog>();
        Assert.Equal("25", dialog.GoldCostText.text);
        Assert.True(Sent("Death_Window_Open_1"));

        Click(dialog, "ForGold");
        Assert.True(EngineHost.RunUntil(() => dialog == null, 60));
        HumanCharacter player = battle.Wariors[0][0];
        Assert.Equal(player.MaxHealth, player.CurrentHealth);
        Assert.Equal(50, ReviveCharacterDialog.GoldCost);
        Assert.True(Sent("Death_Window_1_Gold_50"));
        Assert.Null(StaticBattleGenerator.LastResult);

        // The wait comes before the next blow. The player's win then adds 50 gold to the 5 left,
        // for 55.
        EngineHost.RunFrames(30);
        Kill(player, battle.Wariors[1][0]);
        Assert.True(EngineHost.RunUntil(() => StaticBattleGenerator.LastResult != null, 120));
        Assert.True(StaticBattleGenerator.LastResult.IsPlayerAlive);
        Assert.Equal(5 + 50, GameData.GetGameData().CurrentGold);
    }

    [Fact]
    public void ReviveForAnAdOnceThenTooLittleGoldOpensTheStoreAndRefusingLoses()
    {
        // With 10 gold against a price of 25, the shortfall is 25 − 10 = 15. The store opens and
        // the player stays dead.
        var battle = PlayerKilledInFirstBattle(10);
        HumanCharacter player = battle.Wariors[0][0];
        ReviveCharacterDialog dialog = Object.FindObjectOfType<ReviveCharacterDialog>();
        Assert.True(dialog.ForAdsButton.gameObject.activeSelf);

        Click(dialog, "ForGold");
        Assert.Equal(15, InAppsManager.difficitGold);
        Assert.True(InAppsManager.showDificitGoldMessage);
        Assert.NotNull(Object.FindObjectOfType<InAppsManager>());
        Assert.True(player.CurrentHealth <= 0);

        // An ad revive restores full health and starts a positive UndeadDelay, which must run
        // below 0 before the player can be killed again.
        Click(dialog, "ForAds");
        Assert.True(EngineHost.RunUntil(() => dialog == null, 60));
        Assert.Equal(player.MaxHealth, player.CurrentHealth);
        Assert.True(Sent("Death_Window_Ads_1_1"));
        HumanAdapter adapter = Body(player).ObjTransform.GetComponent<HumanAdapter>();
        Assert.True(adapter.UndeadDelay > 0);

        Assert.True(EngineHost.RunUntil(() => adapter.UndeadDelay < 0, 600));
        Kill(battle.Wariors[1][0], player);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ReviveCharacterDialog>() != null, 120));
        EngineHost.Step();
        dialog = Object.FindObjectOfType<ReviveCharacterDialog>();
        // The second death offers no ad revive, since the ad revive was used once already in this
        // battle.
        Assert.False(dialog.ForAdsButton.gameObject.activeSelf);

        // Refusing loses the battle. Gold stays at 10 and progress stays at 0.
        Click(dialog, "Refuse");
        Assert.False(StaticBattleGenerator.LastResult.IsPlayerAlive);
        Assert.True(Sent("Death_Window_Close_1") && Sent("Story_Lose_1"));
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("DefeatPanel(Clone)") != null, 300));
        Assert.Equal((10, 0), (GameData.GetGameData().CurrentGold, GameData.GetGameData().CurrentProgress));
        EngineHost.Step();
        Click(GameObject.Find("DefeatPanel(Clone)").transform, "Menu");
        Assert.True(SceneIs((int)Scene.MainMenu));
    }

    // ---- deathmatch setup, the deathmatch ----

    // The deathmatch window as the menu holds it, opened (OnEnable) once its fields are set.
    private static DeathMatchSettings DeathmatchWindow()
    {
        // Builds the window inactive. Each instance field declared on DeathMatchSettings gets a
        // child named after it, holding a Text if the field is a Text and the GameObject
        // otherwise. Fields ending in "Dialog", and `_maxBetMessage`, start inactive. The window
        // is activated only after all fields are set, so its OnEnable sees them.
        GameObject window = new GameObject("Deathmatch");
        window.SetActive(false);
        DeathMatchSettings settings = window.AddComponent<DeathMatchSettings>();
        foreach (FieldInfo f in typeof(DeathMatchSettings).GetFields(Any | BindingFlags.DeclaredOnly).Where(f => !f.IsStatic && !f.IsLiteral))
        {
            GameObject go = new GameObject(f.Name);
            go.transform.SetParent(window.transform);
            go.SetActive(!f.Name.EndsWith("Dialog") && f.Name != "_maxBetMessage");
            f.SetValue(settings, f.FieldType == typeof(Text) ? go.AddComponent<Text>() : go);
        }
        // The Fight button gets an Image, whose alpha the broke-player test reads, and a child
        // Label text.
        GameObject fight = Get<GameObject>(settings, "_btnFight");
        fight.AddComponent<Image>();
        new GameObject("Label").AddComponent<Text>().transform.SetParent(fight.transform);
        window.SetActive(true);
        return settings;
    }

    [Fact]
    public void DeathmatchSetupStartsABattleWithTheBetAndDifficulty()
    {
        Saved(50);
        DeathMatchSettings settings = DeathmatchWindow();
        // The maximum win matches bet × difficulty × 5, the deathmatch's 5 enemies: 10 × 1 × 5 =
        // 50 at first, and 50 × 2 × 5 = 500 after the bet is capped at the 50 gold and the
        // difficulty is raised.
        Assert.Equal(("10", "50"), (Get<Text>(settings, "_text").text, Get<Text>(settings, "_maximumWinningCounterText").text));
        settings.AddBet(100);
        settings.GrowDifficult();
        Assert.Equal(("50", "500"), (Get<Text>(settings, "_text").text, Get<Text>(settings, "_maximumWinningCounterText").text));
        settings.ShowMaxBet();
        Assert.True(Get<GameObject>(settings, "_maxBetMessage").activeSelf);
        // The max-bet message hides itself within 200 frames.
        EngineHost.RunFrames(200);
        Assert.False(Get<GameObject>(settings, "_maxBetMessage").activeSelf);

        settings.StartDeathMatch();
        Assert.True(SceneIs(2));
        var battle = Assert.IsType<BattleSPDeathMatch>(StaticBattleGenerator.CurrentBattleParams);
        // The per-frag gold is bet × difficulty, 50 × 2 = 100. There is no win bonus and no story
        // progress.
        Assert.Equal((100, 0, 2, 0), (battle.ResultHandler.FragsGoldMultiplier, battle.ResultHandler.GoldForWin, battle.ResultHandler.Difficulty, battle.ResultHandler.GameProgress));
        Assert.Equal(5, battle.EnemiesCount);
        Assert.True(battle.Wariors[0].ControlledByPlayer);
        Assert.All(battle.Wariors.Skip(1), h => Assert.Contains(h.Name, new[] { "Servius", "Aulus", "Gnaeus", "Sextus", "Appius", "Spurius" }));
        Assert.True(Sent("DM_Start_medium"));
    }

    [Theory]
    [InlineData(5, 0, 10)]
    [InlineData(50, 100, 50)]
    [InlineData(500, 100, 100)]
    [InlineData(500, -100, 10)]
    public void BetStaysBetweenTenAndTheGoldUpToAHundred(int gold, int add, int bet)
    {
        // Rows: 5 gold keeps the minimum bet of 10 even though it exceeds the gold. With 50 gold
        // the bet is capped at the gold. With 500 gold it is capped at 100. Subtracting 100 stops
        // at the floor of 10.
        Saved(gold);
        DeathMatchSettings settings = DeathmatchWindow();
        settings.AddBet(add);
        Assert.Equal(bet, DeathMatchSettings.CurrentBet);
    }

    [Fact]
    public void DifficultyCyclesThroughThreeLevelsAndIsShownByName()
    {
        Saved(100);
        DeathMatchSettings settings = DeathmatchWindow();
        Text label = new GameObject("Difficulty").AddComponent<Text>();
        DeathmatchDificultShower shower = label.gameObject.AddComponent<DeathmatchDificultShower>();
        // Lowering from Easy (1) wraps around to Hard (3), for a maximum win of 10 × 3 × 5 = 150.
        // Raising from Hard wraps back to Easy.
        settings.DownDifficult();
        EngineHost.Step();
        Assert.Equal((3, "Hard", "150"), (DeathMatchSettings.DifficultMultiplier, label.text, Get<Text>(settings, "_maximumWinningCounterText").text));
        settings.GrowDifficult();
        // Show is called directly to refresh the label after the second change.
        shower.Show();
        Assert.Equal((1, "Easy"), (DeathMatchSettings.DifficultMultiplier, label.text));
    }

    [Fact]
    public void BrokePlayerGetsTenGoldForAnAd()
    {
        // With 5 gold, below the 10 minimum, the Fight button is drawn at half alpha, the bet
        // panel is hidden and the ad panel is shown.
        Saved(5);
        DeathMatchSettings settings = DeathmatchWindow();
        GameObject fight = Get<GameObject>(settings, "_btnFight");
        Assert.Equal(0.5f, fight.GetComponent<Image>().color.a);
        Assert.Equal((false, true), (Get<GameObject>(settings, "_betPanel").activeSelf, Get<GameObject>(settings, "_betForAdsPanel").activeSelf));
        Assert.Equal(10, InAppsManager.difficitGold);

        // Starting without enough gold opens a dialog in place of a battle.
        settings.StartDeathMatch();
        Assert.True(Get<GameObject>(settings, "_notEnoughGoldDialog").activeSelf);
        Assert.Null(StaticBattleGenerator.LastResult);

        // The ad completes within 10 steps and grants 10 gold. The window then restores the Fight
        // button and the bet panel and clears the shortfall.
        settings.ShowAd();
        Assert.True(EngineHost.RunUntil(() => Sent("RV_noMoneyDM"), 10));
        Assert.Equal(10, GameData.GetGameData().CurrentGold);
        Assert.Equal((false, true), (Get<GameObject>(settings, "_notEnoughGoldDialog").activeSelf, Get<GameObject>(settings, "_adWatchedDialog").activeSelf));
        Assert.Equal((1f, true, 0), (fight.GetComponent<Image>().color.a, Get<GameObject>(settings, "_betPanel").activeSelf, InAppsManager.difficitGold));
        settings.CloseDialog();
        Assert.False(Get<GameObject>(settings, "_adWatchedDialog").activeSelf);
    }

    private BattleSPDeathMatch Deathmatch(int gold, int bet)
    {
        Saved(gold);
        Arenas();
        DeathMatchSettings settings = DeathmatchWindow();
        // The bet starts at the reset value of 10, so adding `bet - 10` sets it to `bet`, within
        // the gold limit.
        settings.AddBet(bet - 10);
        settings.StartDeathMatch();
        Assert.True(SceneIs(1));
        EngineHost.RunFrames(3);
        return (BattleSPDeathMatch)StaticBattleGenerator.CurrentBattleParams;
    }

    [Fact]
    public void DeathmatchIsWonByKillingEveryWarriorAsTheyCome()
    {
        // The seed fixes the spawn order. At first only the player exists. Each step kills one
        // living enemy, while `most` records the largest number of enemies alive at the same time,
        // which must stay between 1 and 3.
        UnityEngine.Random.InitState(5);
        var battle = Deathmatch(100, 20);
        HumanCharacter player = battle.Wariors[0];
        Assert.Equal(new[] { player }, Spawned());
        int most = 0;
        Assert.True(EngineHost.RunUntil(() =>
        {
            HumanCharacter[] alive = Spawned().Where(h => h != player && h.CurrentHealth > 0).ToArray();
            most = Math.Max(most, alive.Length);
            foreach (HumanCharacter enemy in alive.Take(1))
            {
                Kill(player, enemy);
            }
            return StaticBattleGenerator.LastResult != null;
        }, 3000));
        Assert.True(most >= 1 && most <= 3);

        // Six characters in all: the player and the 5 enemies, who arrived over time.
        Assert.Equal(6, Spawned().Length);
        Assert.True(StaticBattleGenerator.LastResult.IsPlayerAlive);
        Assert.Equal(5, StaticBattleGenerator.LastResult.KillingCount);
        // The bet of 20 is taken at the start, and each of the 5 frags pays 20 at difficulty 1:
        // 100 − 20 + 100 = 180.
        Assert.Equal(100 - 20 + 5 * 20, GameData.GetGameData().CurrentGold);
        Assert.True(Sent("DM_Win_low"));
    }

    // A deathmatch's GoldForWin is 0, so the revive dialog (whose gold price divides by it) is never
    // offered there: the player's death ends the battle.
    [Fact]
    public void DeathmatchLossCostsTheBetWithoutARevive()
    {
        // This waits until one enemy has spawned; that enemy kills the player, and the bet of 30
        // is lost, leaving 70 gold.
        var battle = Deathmatch(100, 30);
        HumanCharacter player = battle.Wariors[0];
        Assert.True(EngineHost.RunUntil(() => Spawned().Length == 2, 600));
        Kill(Spawned().Single(h => h != player), player);
        Assert.False(StaticBattleGenerator.LastResult.IsPlayerAlive);
        Assert.Equal(70, GameData.GetGameData().CurrentGold);
        Assert.True(Sent("DM_Lose_low"));
        EngineHost.RunFrames(120);
        Assert.Null(Object.FindObjectOfType<ReviveCharacterDialog>());
    }

    // ---- boosters ----

    private static BoosterBtn Booster(BoostersTypes type)
    {
        // Single throws unless exactly one booster button of this type exists.
        return Object.FindObjectsOfType<BoosterBtn>().Single(b => Get<BoostersTypes>(b, "_bType") == type);
    }

    [Fact]
    public void BoostersForAnAdStrengthenThePlayerInTheFight()
    {
        // The ad booster grants the block booster, and its button disappears. In the arena, after
        // 70 frames, the player's block interaction carries a multiplier of 1.5.
        Saved(0, progress: 0);
        Arenas();
        Make(out StartTournamentButton button, "Fight");
        button.OnClick();
        EngineHost.Step();
        Object.FindObjectOfType<BoosterForAdsBtn>().OnPointerClick(null);
        Assert.True(EngineHost.RunUntil(() => Sent("Boost_Story_Ads_0"), 10));
        Assert.True(Booster(BoostersTypes.block).transform.Find("Completed").gameObject.activeSelf);
        Assert.Null(Object.FindObjectOfType<BoosterForAdsBtn>());

        Click(Object.FindObjectOfType<BoostersWindow>(), "Window/Fight");
        Assert.True(SceneIs(1));
        EngineHost.RunFrames(70);
        Human player = Body(((BattleSPCommandMatch)StaticBattleGenerator.CurrentBattleParams).Wariors[0][0]);
        BlockInteraction block = player.ActiveInteractions.OfType<BlockInteraction>().Single(b => b.MasterObject == player);
        Assert.Equal((0.5f, 1.5f), (block.ClothArmor.BlockPower, block.Multiplier));
        // The static attack multiplier stays at 1, while the controller's own
        // `_activeAttackMultiplier` reads 1.2.
        Assert.Equal(1f, BoostersControllerOnSingleBtl.AttackMultiplier);
        Assert.Equal(1.2f, Get<float>(Object.FindObjectOfType<BoostersControllerOnSingleBtl>(), "_activeAttackMultiplier"));
    }

    [Fact]
    public void BoosterForGoldOrTheStoreWhenGoldIsShort()
    {
        // The attack booster costs 12, so 20 gold drops to 8. The block booster then shows
        // NeedGold, and clicking it opens the store with a shortfall of 4, leaving gold untouched.
        Saved(20, progress: 0);
        bool fought = false, closed = false;
        BoostersWindow.Show(() => fought = true, () => closed = true);
        EngineHost.Step();
        BoosterBtn attack = Booster(BoostersTypes.attack), block = Booster(BoostersTypes.block);
        Assert.Equal("12", attack.GetComponentInChildren<BoosterPriceText>().GetComponent<Text>().text);

        attack.OnPointerClick(null);
        Assert.Equal(8, GameData.GetGameData().CurrentGold);
        Assert.True(attack.transform.Find("Completed").gameObject.activeSelf && Sent("Boost_Strength_Story_Gold_0"));
        Assert.True(block.transform.Find("NeedGold").gameObject.activeSelf);
        block.OnPointerClick(null);
        Assert.Equal((4, 8), (InAppsManager.difficitGold, GameData.GetGameData().CurrentGold));
        Assert.NotNull(Object.FindObjectOfType<InAppsManager>());

        BoostersWindow window = Object.FindObjectOfType<BoostersWindow>();
        // Close raises the close callback and shows the ClosePanel without destroying the window.
        // Fight still raises its own callback afterwards.
        Click(window, "Window/Close");
        Assert.True(closed && window.transform.Find("Window/ClosePanel").gameObject.activeSelf);
        Click(window, "Window/Fight");
        Assert.True(fought);
        // The bought attack booster sets the static multiplier to 1.2, and nothing is written to
        // PlayerPrefs for it. Ok on the ClosePanel destroys the window.
        Assert.Equal((1.2f, 1f), (BoostersControllerOnSingleBtl.AttackMultiplier, BoostersControllerOnSingleBtl.BlockMultiplier));
        Assert.Equal(0, PlayerPrefs.GetInt("BoostersTypeattack", 0));
        Click(window, "Window/ClosePanel/Ok");
        EngineHost.Step();
        Assert.True(window == null);
    }

    // ---- pause ----

    [Fact]
    public void PauseStopsTheFightAndItsMenuButtonLeavesTheStoryBattle()
    {
        var battle = (BattleSPCommandMatch)StoryBattle(0, 0);
        // The player's UndeadDelay serves as a clock: it must stay frozen while paused and go down
        // after Back resumes the fight.
        HumanAdapter clock = Body(battle.Wariors[0][0]).ObjTransform.GetComponent<HumanAdapter>();
        GameEndController end = Object.FindObjectOfType<GameEndController>();
        end.TogglePause();
        float paused = clock.UndeadDelay;
        EngineHost.RunFrames(120);
        Assert.Equal((0f, paused), (Time.timeScale, clock.UndeadDelay));
        Click(end, "PausePanel(Clone)/Buttons/Back");
        EngineHost.RunFrames(120);
        Assert.Null(Object.FindObjectOfType<GamePauseBackBtn>());
        Assert.True(Time.timeScale == 1f && clock.UndeadDelay < paused);

        end.TogglePause();
        // Both the analytics component and the menu button record "Menu_Story_1", so it is counted
        // twice.
        Object.FindObjectOfType<AnalyticEventMenuFromPause>().OnPointerUp(null);
        Object.FindObjectOfType<GamePauseMenuBtn>().OnPointerUp(null);
        Assert.True(SceneIs((int)Scene.MainMenu));
        Assert.Equal(2, Analytics.RecordedEvents.Count(e => e.name == "Menu_Story_1"));
    }

    [Fact]
    public void LeavingADeathmatchFromPauseCostsTheBet()
    {
        // The bet of 40 is lost on leaving, leaving 60 gold. The menu button first shows a
        // confirmation in place of the Buttons; No brings the Buttons back, and the confirm button
        // leaves for the main menu.
        Deathmatch(100, 40);
        GameEndController end = Object.FindObjectOfType<GameEndController>();
        end.TogglePause();
        Object.FindObjectOfType<GamePauseMenuBtn>().OnPointerUp(null);
        Assert.False(GameObject.Find("Buttons") != null);
        Click(end, "PausePanel(Clone)/LeaveDmConfirm/No");
        Assert.True(GameObject.Find("Buttons") != null && GameObject.Find("LeaveDmConfirm") == null);
        Object.FindObjectOfType<GamePauseMenuBtn>().OnPointerUp(null);
        Object.FindObjectOfType<GamePauseLeaveDmConfirmBtn>().OnPointerClick(null);
        Assert.True(SceneIs((int)Scene.MainMenu));
        Assert.Equal(60, GameData.GetGameData().CurrentGold);
        Assert.True(Sent("Menu_DM_low"));
    }

    [Fact]
    public void ButtonAnalyticsEventOncePerUserIsSentOnce()
    {
        // `_oncePerUser` is set while the object is inactive. After the first press the component
        // disables itself, and it stays disabled when the object is re-enabled, so "Open_Story" is
        // recorded once.
        GameObject go = new GameObject("Button");
        go.SetActive(false);
        AnalyticEventOnBtnUp analytic = go.AddComponent<AnalyticEventOnBtnUp>();
        Set(analytic, "_oncePerUser", true);
        go.SetActive(true);
        analytic.OnPointerUp(null);
        Assert.False(analytic.enabled);
        go.SetActive(false);
        go.SetActive(true);
        Assert.False(analytic.enabled);
        Assert.Single(Analytics.RecordedEvents, e => e.name == "Open_Story");
    }

    // ---- debug launchers and cheats ----

    [Fact]
    public void DebugLaunchersStartTutorialTeamMatchAndDeathmatch()
    {
        Saved(0);
        Arenas();
        Make(out GenerateBattle generate, "Debug");
        generate.Tutorial();
        Assert.True(SceneIs((int)Scene.TutorialArena));
        Assert.IsType<BattleTutorial>(StaticBattleGenerator.CurrentBattleParams);

        // A new launcher is created for each battle type.
        generate = new GameObject("Debug").AddComponent<GenerateBattle>();
        // Two warriors per side for the team match in arena 3, which makes 4 spawned.
        generate.SetWarriorsCount(2);
        generate.CommandMatch(3);
        Assert.True(SceneIs(3));
        EngineHost.RunFrames(3);
        var team = (BattleSPCommandMatch)StaticBattleGenerator.CurrentBattleParams;
        Assert.Equal(4, Spawned().Length);
        Kill(team.Wariors[0][0], team.Wariors[1][0]);
        Kill(team.Wariors[0][0], team.Wariors[1][1]);
        Assert.True(EngineHost.RunUntil(() => StaticBattleGenerator.LastResult != null, 120));
        Assert.True(StaticBattleGenerator.LastResult.IsPlayerAlive);

        generate = new GameObject("Debug").AddComponent<GenerateBattle>();
        // The loop's exit checks StartParams because LastResult still holds the team match's
        // result when this deathmatch begins.
        generate.DeathMatch(2);
        Assert.True(SceneIs(2));
        var deathmatch = (BattleSPDeathMatch)StaticBattleGenerator.CurrentBattleParams;
        Assert.Equal(4, deathmatch.EnemiesCount);
        EngineHost.RunFrames(150);
        // After 150 frames the player and one enemy are present; the 4 enemies are killed as they
        // come.
        Assert.Equal(2, Spawned().Length);
        Assert.True(EngineHost.RunUntil(() =>
        {
            foreach (HumanCharacter enemy in Spawned().Where(h => h != deathmatch.Wariors[0] && h.CurrentHealth > 0).Take(1))
            {
                Kill(deathmatch.Wariors[0], enemy);
            }
            return StaticBattleGenerator.LastResult?.StartParams == deathmatch;
        }, 3000));
        Assert.True(StaticBattleGenerator.LastResult.IsPlayerAlive);
        Assert.Equal(4, StaticBattleGenerator.LastResult.KillingCount);
    }

    [Fact]
    public void SpawnPointSpawnsItsFraction()
    {
        // A spawn point with fraction 2 at x = 10 spawns two characters of that fraction, each
        // within 5 units of it.
        Floor();
        Make(out SpawnPoint point, "SpawnPoint");
        Set(point, "_fraction", 2);
        point.transform.position = new Vector3(10f, 0f, 0f);
        EngineHost.Step();
        Assert.Equal(2, Spawned().Length);
        Assert.All(Spawned(), h => Assert.Equal(2, h.FractionMask));
        Assert.All(Spawned(), h => Assert.True(Vector3.Distance(h.Position, point.transform.position) < 5f));
    }

    [Theory]
    [InlineData(10, true)]
    [InlineData(9, false)]
    public void TenQuickClicksAddGoldOrProgress(int clicks, bool added)
    {
        // Ten presses on each cheat, one step apart, add 10000 gold and 1 progress; nine presses
        // add nothing.
        Saved(0, progress: 0);
        Make(out AddGoldForSomeClicks gold, "Gold");
        AddProgressForSomeClicks progress = gold.gameObject.AddComponent<AddProgressForSomeClicks>();
        for (int i = 0; i < clicks; i++)
        {
            gold.OnPointerDown(null);
            progress.OnPointerDown(null);
            EngineHost.Step();
        }
        EngineHost.RunFrames(70);
        Assert.Equal(added ? (10000, 1) : (0, 0), (GameData.GetGameData().CurrentGold, GameData.GetGameData().CurrentProgress));
    }

    [Fact]
    public void TestCharacterDressesTheMenuCharacterInCatalogueItems()
    {
        // The character's carried items are recorded before the test character runs and compared
        // after 70 frames, by which time exactly one character has spawned.
        Saved(0);
        var before = GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects.Select(c => c.CarredRPGGameObject).ToArray();
        Make(out TestCharacterC _, "Character");
        EngineHost.RunFrames(70);
        Assert.Single(Spawned());
        var after = GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects.Select(c => c.CarredRPGGameObject).ToArray();
        Assert.NotEqual(before, after);
    }

    // ---- result rules ----

    [Theory]
    [InlineData(20, 0, false, 3, 1f, 60)]
    [InlineData(20, 0, true, 3, 1f, 100)]
    [InlineData(0, 50, false, 3, 2f, 100)]
    [InlineData(7, 10, false, 1, 1.5f, 25)]
    public void GoldForAResultPaysFragsOrAllEnemiesPlusTheWin(int perFrag, int forWin, bool allEnemies, int kills, float multiplier, int gold)
    {
        // The rows expect (frag gold × kills, or × 5 enemies when all enemies are paid, plus the
        // win gold) × the multiplier, with the fraction dropped. For example, (7 × 1 + 10) × 1.5 =
        // 25.5 is paid as 25, and 20 × 5 = 100 when all enemies are paid.
        var handler = new BattleResultHandler(perFrag, forWin, 1, 0) { RewardForAllEnemies = allEnemies, RewardMultiplier = multiplier };
        var battle = new BattleSPDeathMatch(1, handler, new HumanCharacter[6]);
        Assert.Equal(gold, handler.AllGoldForResult(new BattleResult(battle, true, kills)));
    }

    [Fact]
    public void ExecutePaysAndAdvancesTheStoryAndReverseTakesItBack()
    {
        // A win pays 50 and raises progress from 3 to 4. Reverse undoes this only once, since the
        // second call changes nothing.
        GameData data = Saved(10, progress: 3);
        var handler = new BattleResultHandler(0, 50, 1, 1);
        var win = new BattleResult(new BattleSPDeathMatch(2, handler, new HumanCharacter[2]), true, 1);
        handler.Execute(win);
        Assert.Equal((60, 4), (data.CurrentGold, data.CurrentProgress));
        handler.Reverse();
        handler.Reverse();
        Assert.Equal((10, 3), (data.CurrentGold, data.CurrentProgress));
        // Executing the win again doesn't record a second "Story_Win_" event.
        handler.Execute(win);
        Assert.Single(Analytics.RecordedEvents, e => e.name.StartsWith("Story_Win_"));

        // A restarted handler pays nothing for a loss. For a win it pays the 50 gold but leaves
        // progress at 4.
        handler = new BattleResultHandler(0, 50, 1, 1, restarted: true);
        handler.Execute(new BattleResult(win.StartParams, false, 0));
        Assert.Equal((60, 4), (data.CurrentGold, data.CurrentProgress));
        handler.Execute(win);
        Assert.Equal((110, 4), (data.CurrentGold, data.CurrentProgress));
    }
}
