using System;
using System.Linq;
using System.Reflection;
using QuestSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Quests = QuestSystem.QuestSystem;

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

    public static Quest AddQuest<TTracker>(GameObject root, string id, params (int finish, int gold)[] stages)
        where TTracker : ProgressTracker
    {
        GameObject go = new GameObject(id);
        go.transform.SetParent(root.transform);
        Quest quest = go.AddComponent<Quest>();
        go.AddComponent<TTracker>();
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
        b.RewardButton = Child<Image>(go, "RewardButton").gameObject;
        b.RewardBlock = Child<Image>(go, "RewardBlock").gameObject;
        b.RewardText = Child<Text>(go, "RewardText");
        b.ProgressBar = Child<Image>(go, "ProgressBar");
        b.CompletedIcon = Child<Image>(go, "CompletedIcon").gameObject;
        b.Stars = new Image[0];
        return b;
    }

    // The scene wires the button's onClick to ClaimReward; a click goes through the Button.
    public static void Click(QuestButton button)
    {
        Button b = button.GetComponent<Button>();
        b.onClick.AddListener(button.ClaimReward);
        b.OnPointerClick(new PointerEventData(null));
    }

    public static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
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
        Quest quest = QuestScene.AddQuest<ReviveProgressTracker>(root, "Revive", (2, 10), (5, 20));
        QuestScene.Start(root);
        QuestButton prefab = QuestScene.ButtonPrefab();
        QuestList list = new GameObject("List").AddComponent<QuestList>();
        list.ButtonPrefab = prefab;
        QuestFinishedNotifier notifier = new GameObject("Notifier").AddComponent<QuestFinishedNotifier>();
        notifier.AchieveAnimation = notifier.gameObject.AddComponent<Animator>();
        GameObject flasher = new GameObject("QuestsMenuButton");
        flasher.AddComponent<Image>();
        flasher.AddComponent<Animator>();
        flasher.AddComponent<QuestMenuButtonFlasher>();
        EngineHost.Step();

        Assert.True(quest.Processing);
        Assert.False(flasher.GetComponent<Image>().enabled);
        QuestButton button = list.GetComponentInChildren<QuestButton>();
        Assert.Equal("0/2", button.ProgressText.text);
        Assert.False(button.GetComponent<Button>().interactable);

        // Three revives: the first stage is done and the third revive carries into the second.
        Revive(3);
        EngineHost.Step();
        Assert.True(quest.Data[0].Completed);
        Assert.True(quest.Data[1].InProgress);
        Assert.Equal(3, quest.Data[1].CurrentProgress);
        Assert.True(notifier.AchieveAnimation.GetBool("play"));
        InAppsManager.OnEndManager();
        Assert.True(flasher.GetComponent<Image>().enabled);
        button = list.GetComponentsInChildren<QuestButton>().Single();
        Assert.Equal("10", button.RewardText.text);

        int gold = Gold;
        QuestScene.Click(button);
        Assert.True(quest.Data[0].Collected);
        GameData.Unload();
        Assert.Equal(gold + 10, Gold);

        // The last stage with double reward: finishing it finishes the quest and pays twice.
        // The list is rebuilt when the quests window opens again.
        quest.Data[1].SetDoubleRewardAvailability(true);
        Revive(2);
        Assert.Contains(quest, Quests.Instance.GetAllFinishedQuests());
        UnityEngine.Object.Destroy(list.gameObject);
        list = new GameObject("List").AddComponent<QuestList>();
        list.ButtonPrefab = prefab;
        EngineHost.Step();
        QuestScene.Click(list.GetComponentsInChildren<QuestButton>().Single());
        EngineHost.Step();
        Assert.True(quest.Collected);
        Assert.Equal(gold + 50, Gold);
        Assert.True(list.GetComponentsInChildren<QuestButton>().Single().CompletedIcon.activeSelf);
        InAppsManager.OnEndManager();
        Assert.False(flasher.GetComponent<Image>().enabled);
    }
}
