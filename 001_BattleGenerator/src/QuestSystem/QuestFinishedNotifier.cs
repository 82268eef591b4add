/*
 * Plays the achievement animation by setting its play trigger whenever QuestSystem reports a
 * finished quest stage, subscribing on Start and unsubscribing on destroy.
 */
using UnityEngine;

namespace QuestSystem
{
    public class QuestFinishedNotifier : MonoBehaviour
    {
        public Animator AchieveAnimation;
        private void Start()
        {
            QuestSystem.Instance.OnQuestStepFinished += OnQuestStepFinished;
        }

        private void OnDestroy()
        {
            QuestSystem.Instance.OnQuestStepFinished -= OnQuestStepFinished;
        }

        private void OnQuestStepFinished(Quest quest, QuestData questData)
        {
            AchieveAnimation.SetTrigger("play");
        }
    }
}
