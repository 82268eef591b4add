/*
 * Maps the saved progress counters in GameData onto TournamentAsset battles. While CurrentProgress
 * is below the story battle count, battles and leagues come from AllBattles, grouped by ArenaNum.
 * Past that count, an after-story mode picks a BattlesAfterStory entry through the shared
 * _indexAfterStory and builds leagues from AfterStoryProgress in blocks of growing size.
 * RandomizeIndexAfterStory sets that index, and IncreaseGameProgress advances both counters and
 * saves them.
 */
using UnityEngine;

namespace BattleGenerator
{
    public class TournamentAdapterStatic {

        /// <summary>
        /// Size of the first after-story league; each following league holds 5 more battles (20,
        /// 25, 30, ...).
        /// </summary>
        const int _afterStoryBaseBatlsCount = 20;

        static int _indexAfterStory = 0;

        /// <summary>
        /// Clamps progress to the last story battle, e.g. 35 with 30 battles gives 29.
        /// </summary>
        public static int GetCurrentBattleIndex()
        {
            int index = GameData.GetGameData().CurrentProgress;

            if (index >= TournamentAsset.Instance.AllBattles.Length)
            {                
                index = TournamentAsset.Instance.AllBattles.Length - 1;
            }

            return index;
        }

        public static void RandomizeIndexAfterStory()
        {            
            _indexAfterStory = Random.Range(0, TournamentAsset.Instance.BattlesAfterStory.Length);
        }

        /// <summary>
        /// After the story, offset is ignored, and the chosen entry's GoldReward is overwritten
        /// with the last story reward plus AfterStoryProgress times the delta: 500 + 3 × 40 = 620.
        /// During the story, offset shifts the index, clamped to the list.
        /// </summary>
        public static TournamentAsset.BattleParameters GetCurrentBattle(int offset = 0)
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                var addGold = (GameData.GetGameData().AfterStoryProgress * TournamentAsset.Instance.AfterStoryRewardDelta);

                var battle = TournamentAsset.Instance.BattlesAfterStory[_indexAfterStory];
                battle.GoldReward = TournamentAsset.Instance.AllBattles[TournamentAsset.Instance.AllBattles.Length - 1].GoldReward + addGold;

                return battle;
            }

            var index = GetCurrentBattleIndex() + offset;
            index = Mathf.Clamp(index, 0, TournamentAsset.Instance.AllBattles.Length - 1);
            return TournamentAsset.Instance.AllBattles[index];
        }

        /// <summary>
        /// Zero does nothing and skips the save. From the last story battle on, each call adds one
        /// to AfterStoryProgress whatever the amount, while CurrentProgress grows only while it is
        /// below the story count. With 10 battles and progress 9, a call with 1 gives
        /// AfterStoryProgress 1 and CurrentProgress 10; later calls raise only AfterStoryProgress.
        /// </summary>
        public static void IncreaseGameProgress(int progress)
        {
            if (progress == 0)
                return;

            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length - 1)
            {
                GameData.GetGameData().AfterStoryProgress++;
            }

            if (GameData.GetGameData().CurrentProgress < TournamentAsset.Instance.AllBattles.Length)
            {
                GameData.GetGameData().CurrentProgress += progress;
            }

            GameData.GetGameData().Save();
        }

        public static int GetCurrentLigaNum()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                // The league number is block size / 5 − 1: a 20-battle block gives 3 and a
                // 25-battle block gives 4.
                return GetCurrentLigaBattlesCount() / 5 - 1;
            }

            return GetCurrentBattle().ArenaNum - 1;
        }

        public static float GetCurrentLigaProgress()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                return (float)GetCurrentLigaBattleIndex() / GetCurrentLigaBattlesCount();
            }

            // Story progress is the position within the span from the first to the last battle
            // sharing the current ArenaNum: span 4..7 and index 6 give (6 − 4) / 4 = 0.5.
            var start = -1;
            var end = 0;
            for (int i = 0; i < TournamentAsset.Instance.AllBattles.Length; i++)
            {
                if (TournamentAsset.Instance.AllBattles[GetCurrentBattleIndex()].ArenaNum == TournamentAsset.Instance.AllBattles[i].ArenaNum)
                {
                    if (start == -1)
                        start = i;

                    end = i;
                }
            }
            end++;

            return (GetCurrentBattleIndex() - start) / (float)(end - start);
        }

        public static int GetCurrentLigaBattlesCount()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                var breakNum = _afterStoryBaseBatlsCount;                

                // Subtracts block sizes 20, 25, 30, ... while progress exceeds the current block,
                // then returns the block reached: 50 → 30 (block 25) → 5 (block 30), so the result
                // is 30.
                for (int i = GameData.GetGameData().AfterStoryProgress; i > breakNum ; i-= breakNum, breakNum += 5)
                {
                }

                return breakNum;
            }


            var inLeague = 0;
            for (int i = 0; i < TournamentAsset.Instance.AllBattles.Length; i++)
            {
                if (TournamentAsset.Instance.AllBattles[GetCurrentBattleIndex()].ArenaNum == TournamentAsset.Instance.AllBattles[i].ArenaNum)
                {
                    inLeague ++;
                }
            }
            return inLeague;
        }

        public static int GetCurrentLigaBattleIndex()
        {
            if (GameData.GetGameData().CurrentProgress >= TournamentAsset.Instance.AllBattles.Length)
            {
                var val = GameData.GetGameData().AfterStoryProgress;
                var breakNum = _afterStoryBaseBatlsCount;

                // Same walk as the count, but returns the remainder: 50 gives 5, and exactly 20
                // stays 20, a full first block.
                for (; val > breakNum; val -= breakNum, breakNum += 5)
                {
                }
                return val;
            }


            // Counts the battles with the current ArenaNum that come before the current index.
            var index = 0;
            for (int i = 0; i < TournamentAsset.Instance.AllBattles.Length; i++)
            {
                if (TournamentAsset.Instance.AllBattles[GetCurrentBattleIndex()].ArenaNum == TournamentAsset.Instance.AllBattles[i].ArenaNum 
                    && GetCurrentBattleIndex() > i)
                {
                    index ++;
                }
            }
            return index;
        }
    }
}
