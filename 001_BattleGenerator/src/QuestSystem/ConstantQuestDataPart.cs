/*
 * Holds one quest step's fixed settings, namely its start progress, finish progress and gold
 * reward, and parses optional remote overrides. Remote values are read from keys of the form
 * quest_{id}_Progress and quest_{id}_Rewards as semicolon-separated lists, with optional square
 * brackets around them.
 */
using System;
using System.Linq;
using UnityEngine;

namespace QuestSystem {
    [Serializable]
    public class ConstantQuestDataPart {
        [HideInInspector] public string id = string.Empty;
        private const string remotePreffix = "quest";
        private const string progressKey = "Progress";
        private const string rewardKey = "Rewards";

        [SerializeField] public int startProgress;
        [SerializeField] public int finishProgress;
        [SerializeField] public RewardItem reward = new RewardItem();

        /// <summary>
        /// A negative value, which Quest passes for the first step, keeps the serialized
        /// startProgress; a negative gold reward is clamped to 0.
        /// </summary>
        public void FixConstantData(int previousDataFinishProgress) {
            if (previousDataFinishProgress >= 0) {
                startProgress = previousDataFinishProgress;
            }

            if (reward.GoldAmount < 0) {
                reward.GoldAmount = 0;
            }
        }

        public void SetReward(int goldAmount) {
            reward.GoldAmount = goldAmount;
        }

        #region Remote

        public static int[] LoadRemoteData(string id) {
            string progress = RemoteSettings.GetString(
                $"{remotePreffix}_{id}_{progressKey}", string.Empty);

            // An unset key yields an empty array.
            if (progress != string.Empty) {
                return StringToIntArray(progress);
            }
            return new int[0];
        }

        private static int[] StringToIntArray(string str) {
            // A value such as [10;25;40] becomes {10, 25, 40}, while a malformed entry makes
            // int.Parse throw.
            str = str.Trim(']', '[');
            return str.Split(';').Select(int.Parse).ToArray();
        }

        public static float[] LoadRemoteRewards(string id) {
            string reward = RemoteSettings.GetString(
                $"{remotePreffix}_{id}_{rewardKey}", string.Empty);

            if (reward != string.Empty) {
                return StringToFloatArray(reward);
            }
            return new float[0];
        }

        /// <summary>
        /// Uses the same format as the progress list, with each entry parsed as a float.
        /// </summary>
        private static float[] StringToFloatArray(string str) {
            str = str.Trim(']', '[');
            return str.Split(';').Select(float.Parse).ToArray();
        }

        #endregion
    }
}
