/*
 * Checks each ProgressTracker type against the game event it counts. It builds a quest with one
 * very large stage per tracker and reads that stage's progress. The constructor and Dispose reset
 * the asset singletons, interactive-object registries, kill callback and battle generator results,
 * because these live in statics across tests. StoryAndMarket installs a two-battle tournament and
 * a two-item market through remote settings. Battles end through StaticBattleGenerator.Finish with
 * a hand-made result, except the team match. That match is started, spawned into a built arena and
 * played out by landing damage interactions directly.
 */
using System;
using System.Collections;
using System.Reflection;
using AdapterRPGtoTPC;
using BattleGenerator;
using DZ_RPG_Engine;
using QuestSystem;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using Xunit;
using static Reflect;

public class QuestTrackerTests : GameTest
{
    /// <summary>
    /// Resetting before each test as well as after it also clears state left by earlier test
    /// classes.
    /// </summary>
    public QuestTrackerTests()
    {
        ResetAssets();
    }

    public override void Dispose()
    {
        base.Dispose();
        ResetAssets();
    }

    // The tournament and item assets and the fighters' registries are kept in statics.
    private static void ResetAssets()
    {
        SetStatic(typeof(TournamentAsset), "_instance", null);
        SetStatic(typeof(ItemManagerAsset), "_instance", null);
        // Initializer is found by name in InteractiveObject's assembly. Its _allObjects list and
        // the two registries below are emptied in place rather than replaced.
        Type init = typeof(InteractiveObject).Assembly.GetType("TPC_Controller.DZInteractiveObject.Initializer");
        ((IList)init.GetField("_allObjects").GetValue(null)).Clear();
        ((IDictionary)typeof(InteractiveObject).GetField("_allIntrObjs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        ((IDictionary)typeof(RPGGOTransformsManager).GetField("_registeredRpgGOs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        // Drops any handlers left on the kill callback by earlier tests.
        HumanAdapter.OnKillingHum = null;
        // Clearing _lastResult makes the team match's RunUntil wait for this test's own battle
        // result.
        SetStatic(typeof(StaticBattleGenerator), "_lastResult", null);
        SetStatic(typeof(StaticBattleGenerator), "_currentBattleParams", null);
    }

    // A story of two battles, and a market of two items (one of them the sword a new game owns).
    private static void StoryAndMarket()
    {
        TournamentAsset tournament = ScriptableObject.CreateInstance<TournamentAsset>();
        Set(tournament, "_battles", new TournamentAsset.BattleParameters[2]);
        SetStatic(typeof(TournamentAsset), "_instance", tournament);
        // The market is read from remote settings: a version, one pipe-separated string per item,
        // and the item count.
        RemoteSettings.SetForHost("remoteSettingsVersion", 1);
        RemoteSettings.SetForHost("item0", "0|0|0|sword|0");
        RemoteSettings.SetForHost("item1", "3|0|0|cloth|100");
        RemoteSettings.SetForHost("itemCount", 2);
    }

    /// <summary>
    /// The single stage finishes at 1000000, far above any count here, so progress is read back raw
    /// and is not capped by completion. setup runs before Start, so the tracker's settings are in
    /// place when it begins.
    /// </summary>
    private static Quest Track<T>(GameObject root, Action<T> setup = null) where T : ProgressTracker
    {
        Quest quest = QuestScene.AddQuest<T>(root, typeof(T).Name, (1000000, 1));
        setup?.Invoke(quest.GetComponent<T>());
        return quest;
    }

    private static float Progress(Quest quest)
    {
        return quest.Data[0].CurrentProgress;
    }

    // The result a battle's end hands to StaticBattleGenerator.Finish.
    private static BattleResult Result(int gameProgress, bool alive, bool restarted = false)
    {
        BattleResultHandler handler = new BattleResultHandler(10, 50, 1, gameProgress, restarted);
        return new BattleResult(new BattleSPDeathMatch(1, handler, new HumanCharacter[3]), alive, 1);
    }

    private static void Revive(int times)
    {
        for (int i = 0; i < times; i++)
        {
            // With no subscriber, a revive does nothing.
            ReviveCharacterDialog.OnRevivedStatic?.Invoke();
        }
    }

    [Fact]
    public void EveryTrackerCountsItsEvent()
    {
        StoryAndMarket();
        GameData data = GameData.GetGameData();
        data.CurrentGold = 500;
        data.CurrentProgress = 2;
        GameObject root = QuestScene.Root();
        Quest battles = Track<CompleteBattlesProgressTracker>(root);
        Quest game = Track<CompleteGameProgressTracker>(root);
        Quest revives = Track<ReviveProgressTracker>(root);
        Quest revivesInBattle = Track<RevivePerGameProgressTracker>(root);
        Quest spent = Track<SpendMoneyProgressTracker>(root);
        Quest inapp = Track<BuyInappProgressTracker>(root);
        Quest allItems = Track<BuyAllItemsProgressTracker>(root);
        Quest parameters = Track<CharacterParameterTracker>(root);
        // All eight quests share one root and start together, so each tracker sees every event
        // below and must count only its own.
        QuestScene.Start(root);

        StaticBattleGenerator.Finish(Result(1, true));
        // For the per-game tracker, these seven revives come with no battle end between them and
        // count once.
        Revive(7);
        // A 200 drop in gold is what the spend tracker counts.
        data.CurrentGold -= 200;
        InAppsManager.OnEndPurchase?.Invoke(1000);
        // Owning the cloth as well as the new game's sword completes the two-item market, so
        // OnItemBougth counts 1 for the all-items tracker.
        data.AddPurchasedItem(RPGObjectsAsset.Instance.GetCloth(0));
        ItemCardBase.OnItemBougth?.Invoke();
        data.MainCharacter.MaxHealth = 14;
        data.MainCharacter.MaxSterngth = 12;
        data.MainCharacter.MaxEndurence = 13;
        // Maxima of 14, 12 and 13 are set before the upgrade event, and the tracker reports 12.
        CharacterParamsCard.OnParameterUpgraded?.Invoke();

        Assert.Equal(1, Progress(battles));
        Assert.Equal(1, Progress(game));
        Assert.Equal(7, Progress(revives));
        Assert.Equal(1, Progress(revivesInBattle));
        Assert.Equal(200, Progress(spent));
        Assert.Equal(1000, Progress(inapp));
        Assert.Equal(1, Progress(allItems));
        Assert.Equal(12, Progress(parameters));
    }

    /// <summary>
    /// Each row gives the type, victories only, game progress, alive, restarted and the expected
    /// count. A restarted battle counts 0 even under All.
    /// </summary>
    [Theory]
    [InlineData(CompleteBattlesProgressTracker.CountType.All, false, 0, false, false, 1)]
    [InlineData(CompleteBattlesProgressTracker.CountType.OnlyStory, false, 0, true, false, 0)]
    [InlineData(CompleteBattlesProgressTracker.CountType.OnlyStory, false, 3, true, false, 1)]
    [InlineData(CompleteBattlesProgressTracker.CountType.OnlyArena, false, 3, true, false, 0)]
    [InlineData(CompleteBattlesProgressTracker.CountType.OnlyArena, true, 0, false, false, 0)]
    [InlineData(CompleteBattlesProgressTracker.CountType.All, false, 3, true, true, 0)]
    public void BattleTrackerCountsOnlyItsKindOfBattle(CompleteBattlesProgressTracker.CountType type, bool onlyVictories,
        int gameProgress, bool alive, bool restarted, float expected)
    {
        GameObject root = QuestScene.Root();
        Quest quest = Track<CompleteBattlesProgressTracker>(root, t =>
        {
            t.Type = type;
            t.CountOnlyVictories = onlyVictories;
        });
        QuestScene.Start(root);

        StaticBattleGenerator.Finish(Result(gameProgress, alive, restarted));
        Assert.Equal(expected, Progress(quest));
    }

    [Fact]
    public void TrackersSkipWhatTheyDoNotCount()
    {
        StoryAndMarket();
        GameData data = GameData.GetGameData();
        data.CurrentGold = 500;
        data.CurrentProgress = 1;
        GameObject root = QuestScene.Root();
        Quest game = Track<CompleteGameProgressTracker>(root);
        Quest revivesInBattle = Track<RevivePerGameProgressTracker>(root);
        Quest spent = Track<SpendMoneyProgressTracker>(root);
        Quest allItems = Track<BuyAllItemsProgressTracker>(root);
        QuestScene.Start(root);

        // The story is not over; seven revives over two battles are not seven in one.
        Revive(6);
        StaticBattleGenerator.Finish(Result(1, true));
        Revive(6);
        Assert.Equal(0, Progress(game));
        Assert.Equal(0, Progress(revivesInBattle));

        // Gold gained is not spent, and spending counts from the new amount.
        data.CurrentGold += 300;
        data.CurrentGold -= 100;
        // 500 + 300 = 800, then 800 − 100 = 700. Only the 100 drop counts.
        Assert.Equal(100, Progress(spent));

        // One of two items owned.
        ItemCardBase.OnItemBougth?.Invoke();
        Assert.Equal(0, Progress(allItems));
    }

    private static HumanCharacter Fighter(bool player)
    {
        HumanCharacter human = new HumanCharacter(Vector3.zero, Quaternion.identity, 0, 20f);
        human.ControlledByPlayer = player;
        return human;
    }

    private static Human HumanOf(HumanCharacter data)
    {
        // Maps the character data to its spawned transform, then to the Human registered there, so
        // this works only after the arena has spawned the fighters.
        return (Human)InteractiveObject.Get(RPGGOTransformsManager.GetTransform(data));
    }

    // A hit as an attack lands it.
    private static void Hit(HumanCharacter from, HumanCharacter to, float damage)
    {
        Human attacker = HumanOf(from);
        Human victim = HumanOf(to);
        // Starts a DamageInteraction directly, with the attacker's forward as the direction and
        // the victim's position as the point.
        new DamageInteraction(null, new DamageParameters(attacker, damage, attacker.ObjTransform.forward, victim.ObjTransform.position), attacker, victim).Start();
    }

    // A team match (player and ally against two) started as the story starts it, with the quests in the arena.
    [Fact]
    public void BattleTrackersCountKillsAlliesDamageAndTheWin()
    {
        HumanCharacter player = Fighter(true), ally = Fighter(false), enemy1 = Fighter(false), enemy2 = Fighter(false);
        DZ_RPG_Engine.ClothArmor armor = RPGObjectsAsset.Instance.GetCloth(0);
        // The player wears cloth 0, so the blocked damage asserted below is that cloth's
        // ArmorPower.
        player.ClosedOnHuman.TryCarryObject(armor.CarringTypes[0], armor);
        HumanCharacter[][] teams = { new[] { player, ally }, new[] { enemy1, enemy2 } };
        StaticBattleGenerator.Start(new BattleSPCommandMatch(3, new BattleResultHandler(10, 50, 1, 1), teams));
        EngineHost.Step();

        GameObject root = QuestScene.Root();
        Quest kills = Track<KillEnemiesProgressTracker>(root);
        Quest allEnemies = Track<KillAllEnemiesProgressTracker>(root);
        Quest allies = Track<SaveAllAlliesProgressTracker>(root);
        Quest almostDead = Track<WinAlmostDeadProgressTracker>(root);
        Quest blocked = Track<BlockDamageProgressTracker>(root);
        Quest dealt = Track<DoDamageProgressTracker>(root);
        Quest battles = Track<CompleteBattlesProgressTracker>(root);
        // Two teams of two spawn points, 4 apart within a team and with the teams 8 apart, for
        // CommandMathSpawnSystem to place the four fighters.
        GameObject arena = new GameObject("CommandMatch");
        for (int team = 0; team < 2; team++)
        {
            Transform group = new GameObject("Team").transform;
            group.SetParent(arena.transform);
            for (int i = 0; i < 2; i++)
            {
                Transform point = new GameObject("Point").transform;
                point.SetParent(group);
                point.position = new Vector3(i * 4f, 0f, team * 8f);
            }
        }
        arena.AddComponent<CommandMathSpawnSystem>();
        QuestScene.Start(root);
        // The AI components are removed so no fighter acts on its own, and only the hits below
        // deal damage.
        foreach (AICharacterAdapter ai in UnityEngine.Object.FindObjectsOfType<AICharacterAdapter>())
        {
            UnityEngine.Object.Destroy(ai.GetComponent<TPC_Controller.AI.AIController>());
            UnityEngine.Object.Destroy(ai);
        }
        EngineHost.RunFrames(5);

        // Part of the enemy's 12 damage is taken by the player's armour, which the block tracker
        // counts.
        Hit(enemy1, player, 12f);
        // Two hits of 25 make the dealt total 50 and bring down both enemies, giving the two kills
        // asserted below.
        Hit(player, enemy1, 25f);
        Hit(player, enemy2, 25f);
        // The player ends at 1 health for the almost-dead win.
        player.CurrentHealth = 1f;
        // Runs frames, up to the given 120, until the match hands its result to the generator.
        Assert.True(EngineHost.RunUntil(() => StaticBattleGenerator.LastResult != null, 120));

        Assert.Equal(2, Progress(kills));
        Assert.Equal(1, Progress(allEnemies));
        Assert.Equal(1, Progress(allies));
        Assert.Equal(1, Progress(almostDead));
        // Compared to 3 decimal places because the blocked amount is a float.
        Assert.Equal(armor.ArmorPower, Progress(blocked), 3);
        Assert.Equal(50, Progress(dealt));
        Assert.Equal(1, Progress(battles));
    }
}
