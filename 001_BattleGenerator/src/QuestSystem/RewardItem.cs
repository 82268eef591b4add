/*
 * Gold paid each time a quest stage's reward is applied; Serializable lets Unity serialize it
 * inside other objects.
 */
using System;

namespace QuestSystem
{
    [Serializable]
    public class RewardItem
    {
        public int GoldAmount;
    }
}
