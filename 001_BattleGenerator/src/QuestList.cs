/*
 * Keeps the quest buttons under this transform in step with QuestSystem. It builds the buttons on
 * Start and subscribes to four quest events, rebuilding the whole list from scratch whenever any
 * of them fires. Quests are sorted so that those with a claimable stage come first, and all four
 * handlers are removed again in OnDestroy.
 */
using QuestSystem;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestList : MonoBehaviour
{
    public QuestButton ButtonPrefab;

    private void Start()
    {
        SpawnButtons();
        // Subscribing in Start relies on QuestSystem.Instance having been assigned in that
        // component's Awake.
        QuestSystem.QuestSystem.Instance.OnQuestRewardCollected += OnQuestRewardCollected;
        QuestSystem.QuestSystem.Instance.OnQuestActivated += OnQuestActivated;
        QuestSystem.QuestSystem.Instance.OnQuestStepFinished += OnQuestRewardCollected;
        QuestSystem.QuestSystem.Instance.OnQuestProgressChanged += OnQuestActivated;
    }

    private void OnDestroy()
    {
        QuestSystem.QuestSystem.Instance.OnQuestRewardCollected -= OnQuestRewardCollected;
        QuestSystem.QuestSystem.Instance.OnQuestActivated -= OnQuestActivated;
        QuestSystem.QuestSystem.Instance.OnQuestStepFinished -= OnQuestRewardCollected;
        QuestSystem.QuestSystem.Instance.OnQuestProgressChanged -= OnQuestActivated;
    }

    /// <summary>
    /// Shared by the activation and progress events; the quest argument is ignored because every
    /// button is rebuilt.
    /// </summary>
    private void OnQuestActivated(Quest quest)
    {
        foreach(Transform child in transform)
        {
            // Destroy takes effect at the end of the frame, so the old buttons are still children
            // while the new ones are spawned next to them.
            Destroy(child.gameObject);
        }
        SpawnButtons();
    }

    private void OnQuestRewardCollected(Quest quest, QuestData questData)
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        SpawnButtons();
    }

    private void SpawnButtons()
    {
        // OrderByDescending is a stable sort, so quests with equal completion keep QuestSystem's
        // order.
        var quests = QuestSystem.QuestSystem.Instance.GetAllRegularQuests().OrderByDescending(GetQuestCompletion);
        foreach (var quest in quests)
        {
            var newButon = Instantiate(ButtonPrefab, transform);
            newButon.SetQuest(quest);
        }
    }

    /// <summary>
    /// The sort key is 1 when a stage awaits collection and 0.999 when the quest reports Completed,
    /// so such a quest sorts just below. Otherwise it is the current stage's fraction: for example,
    /// start 0, finish 50 and current 20 give 0.4.
    /// </summary>
    private float GetQuestCompletion(Quest quest)
    {
        if (quest.Data.Any(d => d.Completed))
        {
            return 1;
        }
        if (quest.Completed)
        {
            return 0.999f;
        }
        return (quest.CurrentData.CurrentProgress - quest.CurrentData.StartProgress) / (quest.CurrentData.FinishProgress - quest.CurrentData.StartProgress);
    }
}
