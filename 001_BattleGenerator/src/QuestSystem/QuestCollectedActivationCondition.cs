/*
 * Fulfilled exactly when the referenced quest's Collected flag is set, read fresh on each access.
 */
using UnityEngine;

namespace QuestSystem
{
    public class QuestCollectedActivationCondition : ActivationCondition
    {
        public Quest Quest;

        public override bool Fulfilled
        {
            get { return Quest.Collected; }
        }
    }
}
