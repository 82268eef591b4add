/*
 * Builds quest scenes out of plain GameObjects and drives them with the game's own events to check
 * quest stages, rewards, activation conditions and saved state. QuestScene assembles the
 * hierarchy. Root creates an inactive QuestSystem, AddQuest attaches a Quest, its tracker and its
 * stage table by reflection, and Start activates the root and runs one frame. Quests and their
 * conditions must therefore be added before Start. The tests then fire revive and purchase events,
 * click list buttons to claim rewards, and rebuild the scene with Reload to read back what was
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuestSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Quests = QuestSystem.QuestSystem;
using static Reflect;

// A quest scene as the menu holds it: a QuestSystem with Quest children (each with its tracker and
// conditions), the quest list with its button prefab, the notifier and the menu button flasher.
public static class QuestScene
{
    // The root stays inactive while its children are added, so QuestSystem wakes with them in place.
    public static GameObject Root()
    {
        GameObject root = new GameObject("QuestSystem");
        root.SetActive(false);
        root.AddComponent<Quests>();
        return root;
    }

    /// <summary>
    /// Each tuple becomes one stage, in order: finish is the running total at which that stage
    /// completes, and gold is its reward. For example, (2, 10), (5, 20) gives a stage done at 2
    /// that pays 10 and one done at a total of 5 that pays 20.
    /// </summary>
    public static Quest AddQuest<TTracker>(GameObject root, string id, params (int finish, int gold)[] stages)
        where TTracker : ProgressTracker
    {
        GameObject go = new GameObject(id);
        go.transform.SetParent(root.transform);
        Quest quest = go.AddComponent<Quest>();
        go.AddComponent<TTracker>();
        // Set while the root is still inactive, so these serialized fields are in place before the
        // quest wakes.
        Set(quest, "id", id);
        Set(quest, "questConstantDatas", stages.Select(s => new ConstantQuestDataPart
        {
            finishProgress = s.finish,
            reward = new RewardItem { GoldAmount = s.gold }
        }).ToArray());
        return quest;
    }

    // Wakes the system (Awake fills the pool) and runs a frame so the trackers start.
    public static void Start(GameObject root)
    {
        root.SetActive(true);
        EngineHost.Step();
    }

    /// <summary>
    /// Points each reference assigned here at a child of the button, so the list and SetQuest can
    /// write texts, images and reward blocks without a scene.
    /// </summary>
    public static QuestButton ButtonPrefab()
    {
        GameObject go = new GameObject("QuestButton");
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        QuestButton b = go.AddComponent<QuestButton>();
        b.Icon = Child<Image>(go, "Icon");
        b.Title = Child<Text>(go, "Title");
        b.Description = Child<Text>(go, "Description");
        b.ProgressText = Child<Text>(go, "ProgressText");
        // RewardButton, RewardBlock and CompletedIcon are GameObjects, so an Image child is made
        // and its gameObject is kept. The tests read CompletedIcon.activeSelf.
        b.RewardButton = Child<Image>(go, "RewardButton").gameObject;
        b.RewardBlock = Child<Image>(go, "RewardBlock").gameObject;
        b.RewardText = Child<Text>(go, "RewardText");
        b.ProgressBar = Child<Image>(go, "ProgressBar");
        b.CompletedIcon = Child<Image>(go, "CompletedIcon").gameObject;
        // An empty Stars array, so there are no star images to update.
        b.Stars = new Image[0];
        return b;
    }

    // The scene wires the button's onClick to ClaimReward; a click goes through the Button.
    public static void Click(QuestButton button)
    {
        Button b = button.GetComponent<Button>();
        b.onClick.AddListener(button.ClaimReward);
        // Button.OnPointerClick invokes onClick only when the button is active and interactable,
        // so clicking a button with no reward ready does nothing.
        b.OnPointerClick(new PointerEventData(null));
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }
}

public class QuestTests : GameTest
{
    /// <summary>
    /// Read anew each time, because GameData.Unload replaces the instance that GetGameData returns.
    /// </summary>
    private static int Gold => GameData.GetGameData().CurrentGold;

    private static void Revive(int times)
    {
        for (int i = 0; i < times; i++)
        {
            ReviveCharacterDialog.OnRevivedStatic();
        }
    }

    [Fact]
    public void QuestStagesProgressAndPayTheirRewardsInTheList()
    {
        GameObject root = QuestScene.Root();
        // Two stages: one done at 2 revives paying 10 gold, and one at 5 revives in total paying
        // 20.
        Quest quest = QuestScene.AddQuest<ReviveProgressTracker>(root, "Revive", (2, 10), (5, 20));
        QuestScene.Start(root);
        QuestButton prefab = QuestScene.ButtonPrefab();
        // The Step below runs start-up for the list, the notifier and the flasher. After it, the
        // list holds one button copied from the prefab.
        QuestList list = new GameObject("List").AddComponent<QuestList>();
        list.ButtonPrefab = prefab;
        QuestFinishedNotifier notifier = new GameObject("Notifier").AddComponent<QuestFinishedNotifier>();
        // The notifier's AchieveAnimation is the Animator whose "play" flag is read once a stage
        // completes.
        notifier.AchieveAnimation = notifier.gameObject.AddComponent<Animator>();
        GameObject flasher = new GameObject("QuestsMenuButton");
        flasher.AddComponent<Image>();
        flasher.AddComponent<Animator>();
        flasher.AddComponent<QuestMenuButtonFlasher>();
        EngineHost.Step();

        Assert.True(quest.Processing);
        // With no stage completed, the menu button image stays hidden.
        Assert.False(flasher.GetComponent<Image>().enabled);
        QuestButton button = list.GetComponentInChildren<QuestButton>();
        // 0 of the first stage's 2. The button is not interactable while there is no reward to
        // claim.
        Assert.Equal("0/2", button.ProgressText.text);
        Assert.False(button.GetComponent<Button>().interactable);

        // Three revives: the first stage is done and the third revive carries into the second.
        Revive(3);
        EngineHost.Step();
        Assert.True(quest.Data[0].Completed);
        Assert.True(quest.Data[1].InProgress);
        Assert.Equal(3, quest.Data[1].CurrentProgress);
        Assert.True(notifier.AchieveAnimation.GetBool("play"));
        // The flasher is checked after OnEndManager fires. With a stage waiting to be collected,
        // it shows the menu button image.
        InAppsManager.OnEndManager?.Invoke();
        Assert.True(flasher.GetComponent<Image>().enabled);
        button = list.GetComponentsInChildren<QuestButton>().Single();
        Assert.Equal("10", button.RewardText.text);

        // Gold before the claim, the base for both later sums.
        int gold = Gold;
        QuestScene.Click(button);
        Assert.True(quest.Data[0].Collected);
        // Unload drops the in-memory GameData, so the next Gold read comes from the save. This
        // proves the reward was stored and not only held in memory.
        GameData.Unload();
        Assert.Equal(gold + 10, Gold);

        // The last stage with double reward: finishing it finishes the quest and pays twice.
        // The list is rebuilt when the quests window opens again.
        quest.Data[1].SetDoubleRewardAvailability(true);
        // Two more revives bring the total to 5, the second stage's finish, which finishes the
        // quest.
        Revive(2);
        Assert.Contains(quest, Quests.Instance.GetAllFinishedQuests());
        // Destroy takes effect at the end of the frame. The new list builds its buttons on the
        // next Step.
        UnityEngine.Object.Destroy(list.gameObject);
        list = new GameObject("List").AddComponent<QuestList>();
        list.ButtonPrefab = prefab;
        EngineHost.Step();
        // Claiming the doubled last stage pays 2 × 20 = 40, so the total is 10 + 40, which is gold
        // + 50.
        QuestScene.Click(list.GetComponentsInChildren<QuestButton>().Single());
        EngineHost.Step();
        Assert.True(quest.Collected);
        Assert.Equal(gold + 50, Gold);
        Assert.True(list.GetComponentsInChildren<QuestButton>().Single().CompletedIcon.activeSelf);
        InAppsManager.OnEndManager?.Invoke();
        // With nothing left to collect, OnEndManager leaves the menu button image off.
        Assert.False(flasher.GetComponent<Image>().enabled);
    }

    // A and B are plain quests; "AfterAB" waits for A and B to finish (Any or All), "AfterA" for A's
    // rewards to be collected.
    private static Quest[] ConditionScene(QuestFinishedActivationCondition.Mode mode)
    {
        GameObject root = QuestScene.Root();
        Quest a = QuestScene.AddQuest<ReviveProgressTracker>(root, "A", (1, 5));
        // B uses the purchase tracker, so a purchase finishes it without touching A, and a revive
        // finishes A without touching B.
        Quest b = QuestScene.AddQuest<BuyInappProgressTracker>(root, "B", (1, 5));
        Quest afterAB = QuestScene.AddQuest<SpendMoneyProgressTracker>(root, "AfterAB", (1, 5));
        // This condition names its quests by id, while the collected condition below holds the
        // Quest object itself.
        QuestFinishedActivationCondition finished = afterAB.gameObject.AddComponent<QuestFinishedActivationCondition>();
        finished.mode = mode;
        finished.QuestIds = new List<string> { "A", "B" };
        Quest afterA = QuestScene.AddQuest<SpendMoneyProgressTracker>(root, "AfterA", (1, 5));
        afterA.gameObject.AddComponent<QuestCollectedActivationCondition>().Quest = a;
        QuestScene.Start(root);
        return new[] { a, b, afterAB, afterA };
    }

    /// <summary>
    /// Destroys the whole QuestSystem root above the given quest, steps a frame so the destruction
    /// completes, then builds the scene again. The new quests start from what was saved.
    /// </summary>
    private static Quest[] Reload(Quest any, Func<Quest[]> build)
    {
        UnityEngine.Object.Destroy(any.transform.parent.gameObject);
        EngineHost.Step();
        return build();
    }

    [Theory]
    [InlineData(QuestFinishedActivationCondition.Mode.Any)]
    [InlineData(QuestFinishedActivationCondition.Mode.All)]
    public void GatedQuestsActivateWhenTheirConditionsHold(QuestFinishedActivationCondition.Mode mode)
    {
        Quest[] q = ConditionScene(mode);
        // A and B have no conditions and start processing, while both gated quests wait.
        Assert.True(q[0].Processing && q[1].Processing);
        Assert.True(q[2].NotStarted && q[3].NotStarted);

        // One revive finishes A's single stage. Claiming it through a standalone button collects
        // A, which activates AfterA.
        Revive(1);
        QuestButton button = QuestScene.ButtonPrefab();
        button.SetQuest(q[0]);
        QuestScene.Click(button);
        Assert.True(q[3].Processing);
        // With A finished and B not, Any already activates AfterAB and All does not.
        Assert.Equal(mode == QuestFinishedActivationCondition.Mode.Any, q[2].Processing);

        // The fulfilled condition is saved, so the next start activates the gated quest.
        InAppsManager.OnEndPurchase?.Invoke(1);
        // The purchase finishes B, so All holds as well. After the reload, AfterAB is processing
        // in either mode.
        q = Reload(q[0], () => ConditionScene(mode));
        Assert.True(q[2].Processing);
    }

    [Fact]
    public void QuestStateSurvivesAReload()
    {
        // Builds a fresh scene with one purchase-tracked quest "Gold", whose stages finish at the
        // given totals and each pay 1 gold.
        Func<int[], Quest> build = finishes =>
        {
            GameObject root = QuestScene.Root();
            Quest quest = QuestScene.AddQuest<BuyInappProgressTracker>(root, "Gold", finishes.Select(f => (f, 1)).ToArray());
            QuestScene.Start(root);
            return quest;
        };
        Quest q = build(new[] { 10, 30, 60 });
        // 15 passes the first stage's 10 and leaves the second at 15 of 30.
        InAppsManager.OnEndPurchase?.Invoke(15);
        q.Data[1].SetDoubleRewardAvailability(true);

        q = Reload(q, () => new[] { build(new[] { 10, 30, 60 }) })[0];
        Assert.True(q.Data[0].Completed);
        Assert.Equal(10, q.Data[0].CurrentProgress);
        Assert.True(q.Data[1].InProgress && q.Data[1].DoubleReward);
        // 20 more brings the total to 35, past the second stage's 30, so the count carries on in
        // the third stage.
        InAppsManager.OnEndPurchase?.Invoke(20);
        Assert.Equal(35, q.Data[2].CurrentProgress);

        // A stage dropped from the quest loses its saves.
        Assert.True(QuestData.HasSaves("Gold2"));
        q = Reload(q, () => new[] { build(new[] { 10, 30 }) })[0];
        Assert.False(QuestData.HasSaves("Gold2"));
        // With the third stage gone, both remaining stages are done at 35, so the quest is
        // complete.
        Assert.True(q.Completed);
    }

    /// <summary>
    /// Stages finish at 10 and 30. For example, gold 25 completes the first and leaves the second
    /// processing at 25, while gold 9 leaves the first at 9 and the second not started.
    /// </summary>
    [Theory]
    [InlineData(9, QuestProgressionType.processing, QuestProgressionType.notStarted, 9)]
    [InlineData(10, QuestProgressionType.completed, QuestProgressionType.processing, 10)]
    [InlineData(25, QuestProgressionType.completed, QuestProgressionType.processing, 25)]
    [InlineData(30, QuestProgressionType.completed, QuestProgressionType.completed, 30)]
    public void ProgressFillsStagesUpToTheirBoundaries(int gold, QuestProgressionType first, QuestProgressionType second, float progress)
    {
        GameObject root = QuestScene.Root();
        Quest quest = QuestScene.AddQuest<BuyInappProgressTracker>(root, "Gold", (10, 1), (30, 2));
        QuestScene.Start(root);

        InAppsManager.OnEndPurchase?.Invoke(gold);
        Assert.Equal(first, quest.Data[0].ProgressStatus);
        Assert.Equal(second, quest.Data[1].ProgressStatus);
        // Below 10 the running total sits in the first stage, otherwise in the second.
        Assert.Equal(progress, quest.Data[gold < 10 ? 0 : 1].CurrentProgress);
        // A finished quest stops its tracker.
        InAppsManager.OnEndPurchase?.Invoke(1);
        // One more purchase adds 1 only while the quest is unfinished. For 9, 10 and 25 some stage
        // reaches progress + 1; for 30 the quest is done and none does.
        Assert.Equal(gold < 30, quest.Data.Any(d => d.CurrentProgress == progress + 1));
    }
}
