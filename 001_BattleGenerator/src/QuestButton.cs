/*
 * Fills one quest row in the UI from a Quest's list of stages, and lets the player claim the gold
 * of a finished stage. SetQuest picks which stage to show, sets the reward block and the button
 * state, and shows stars only for quests with at least five stages. ClaimReward later uses the
 * quest stored by SetQuest: it collects the reward and then refills the quest pool.
 */
using UnityEngine;
using UnityEngine.UI;
using QuestSystem;
using System.Linq;

public class QuestButton : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Text Description;
    public Text ProgressText;
    public GameObject RewardButton;
    public GameObject RewardBlock;
    public Text RewardText;
    public Image ProgressBar;
    public Image[] Stars;
    public Sprite ActiveStar;
    public Sprite InactiveStar;
    public Sprite StarlessBackground;
    public GameObject CompletedIcon;

    /// <summary>
    /// Set by SetQuest; ClaimReward does nothing until it has been set.
    /// </summary>
    Quest _quest;

    public void SetQuest(Quest quest)
    {
        _quest = quest;
        Icon.sprite = _quest.Icon;

        //  Bar & Reward
        // Collected
        if (quest.Collected)
        {
            // When the quest reports Collected, the last stage is displayed and the bar is forced
            // full.
            var lastStage = quest.Data.Last();
            Title.text = lastStage.LocalizedTitle;
            Description.text = lastStage.LocalizedDescription;
            ProgressText.text = $"{lastStage.CurrentProgress}/{lastStage.FinishProgress}";
            ProgressBar.fillAmount = 1;

            CompletedIcon.SetActive(true);
        }
        else
        {
            // Not Collected
            var firstUnCompleted = quest.Data.First(d => !d.Collected);

            Title.text = firstUnCompleted.LocalizedTitle;
            Description.text = firstUnCompleted.LocalizedDescription;
            ProgressText.text = $"{firstUnCompleted.CurrentProgress}/{firstUnCompleted.FinishProgress}";
            // The bar shows how much of this stage's own range is covered: with start 10, finish
            // 30 and current 25, it fills to (25-10)/(30-10) = 0.75.
            ProgressBar.fillAmount = (firstUnCompleted.CurrentProgress - firstUnCompleted.StartProgress) / (firstUnCompleted.FinishProgress - firstUnCompleted.StartProgress);

            CompletedIcon.SetActive(false);
        }

        // A Completed stage is finished but not yet collected. If one exists, the row becomes
        // clickable and shows that stage's gold; otherwise the gold of the stage in progress, if
        // any, is previewed with the button disabled.
        var completed = quest.Data.FirstOrDefault(d => d.Completed);

        if (completed != null)
        {
            GetComponent<Button>().interactable = true;
            RewardButton.SetActive(true);

            RewardText.text = (completed.Reward.GoldAmount).ToString();
            RewardBlock.SetActive(true);
        }
        else
        {
            GetComponent<Button>().interactable = false;
            RewardButton.SetActive(false);

            var inProgress = quest.Data.FirstOrDefault(d => d.InProgress);

            if(inProgress != null)
            {
                RewardText.text = (inProgress.Reward.GoldAmount).ToString();
                RewardBlock.SetActive(true);
            }
            else
            {
                RewardBlock.SetActive(false);
            }
        }

        // Quests with fewer than five stages get the starless background. Otherwise star i is lit
        // when stage i is collected, so the stars follow stage order.
        if (quest.Data.Count < 5)
        {
            GetComponent<Image>().sprite = StarlessBackground;
            foreach (var obj in Stars)
            {
                obj.gameObject.SetActive(false);
            }

        }
        else
        {
            for (int i = 0; i < Stars.Length; i++)
            {
                var stage = quest.Data[i];
                Stars[i].sprite = stage.Collected ? ActiveStar : InactiveStar;
            }
        }
    }

    /// <summary>
    /// SetQuest makes the row's Button interactable only when a Completed stage exists. This method
    /// collects the first such stage, then asks QuestSystem to activate any quests that have become
    /// eligible.
    /// </summary>
    public void ClaimReward() 
    {
        if (_quest == null)
            return;

        _quest.Data.First(d => d.Completed).CollectReward(ApplyReward);
        QuestSystem.QuestSystem.Instance.FillQuestPool();
    }

    /// <summary>
    /// A doubled reward reaches this method twice, because QuestData.CollectReward calls the
    /// applier again when DoubleReward is set; each call saves the game data.
    /// </summary>
    private static void ApplyReward(RewardItem item)
    {
        GameData.GetGameData().CurrentGold += item.GoldAmount;
        GameData.GetGameData().Save();
    }

}
