/*
 * Activation condition that fires when listed quests finish. In Any mode the first listed quest to
 * finish activates it, and in All mode activation waits until every listed quest reports
 * Completed. It listens to the quest system's finish event, and Validate logs ids that match no
 * regular quest.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace QuestSystem
{
    public class QuestFinishedActivationCondition : ActivationCondition 
    {
        public enum Mode { Any, All }

        public Mode mode;

        public List<string> QuestIds = new List<string>();

        protected override void SubscribeToActivationCondition()
        {
            base.SubscribeToActivationCondition();
            // If no QuestSystem instance exists when subscribing, no handler is attached and the
            // finish event cannot activate this condition.
            if (QuestSystem.Instance != null)
            {
                QuestSystem.Instance.OnQuestFinished += ActivateQuest;
            }
        }

        protected override void UnsubscribeToActivationCondition()
        {
            base.UnsubscribeToActivationCondition();
            if (QuestSystem.Instance != null)
            {
                QuestSystem.Instance.OnQuestFinished -= ActivateQuest;
            }
        }

        public override void Init()
        {
            base.Init();
        }

        void Validate()
        {
            var isSuccess = true;
            foreach (var questId in QuestIds)
            {
                if (!QuestSystem.Instance.GetAllRegularQuests().Any(x => x.ID == questId))
                {
                    isSuccess = false;
                    Debug.LogError(string.Format("{0} quest requred incorrect quest {1} to complete for activation", gameObject.name, questId));
                }
            }
            if (isSuccess)
            {
                Debug.Log(string.Format("{0} quest validation have completed successfully", gameObject.name));
            }
        }

        void ActivateQuest(Quest finished)
        {
            // Finishes of quests not in QuestIds are ignored in both modes.
            if (QuestIds.Contains(finished.ID))
            {
                switch (mode)
                {
                    case Mode.Any:
                        Activate();
                        Debug.Log("ASDASD");
                        break;
                    case Mode.All:
                        // For example, with ids A and B, A finishing while B is incomplete does
                        // nothing, and B finishing later activates the condition.
                        if (AllQuestsFinished())
                        {
                            Activate();
                            Debug.Log("ASDASD");
                        }
                        break;
                }
            }
        }

        bool AllQuestsFinished()
        {
            // An empty list yields true, and the loop stops at the first incomplete quest.
            var res = true;
            foreach (var questId in QuestIds)
            {
                var quest = QuestSystem.Instance.GetRegularQuest(questId);
                if (!quest.Completed)
                {
                    res = false;
                    break;
                }
            }
            return res;
        }
    }
}
