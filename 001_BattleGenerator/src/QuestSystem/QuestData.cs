/*
 * Tracks one stage of a quest: its progress range, progression status, reward, double-reward flag,
 * last update time and whether it has been shown. Each value is stored in PlayerPrefs under the
 * stage id followed by a fixed suffix. The constructor copies the constant part and then loads any
 * saved values over it; each later change is saved to its own key at once, and most changes raise
 * an event. The static NotShownCount is shared by all instances and counts stages whose shown flag
 * is false; QuestSystem exposes it as NewQuests.
 */
using System;
using UnityEngine;

namespace QuestSystem
{
    public class QuestData
    {
        private const string increasedProgressKey = "CurrentProgress";
        private const string progressStatusKey = "ProgressStatus";
        private const string doubleRewardKey = "DoubleReward";
        private const string lastUpdatedKey = "LastUpdated";
        private const string shownKey = "Shown";

        /// <summary>
        /// The constructor replaces this initializer with the constant part's reward, so the field
        /// refers to that same object.
        /// </summary>
        private readonly RewardItem reward = new RewardItem();


        private float startProgress;
        private float finishProgress;
        private float increasedProgress;
        private QuestProgressionType progressStatus;
        /// <summary>
        /// Acts as the fallback when no time has been saved for this id.
        /// </summary>
        private DateTime lastUpdated = DateTime.Now;
        private bool doubleReward;
        private string dataID = string.Empty;
        /// <summary>
        /// Defaults to shown, and LoadShownStatus also defaults to 1, so a stage with no save does
        /// not count towards NotShownCount.
        /// </summary>
        private bool shown = true;

        public event Action<QuestData> OnProgressChanged;
        public event Action<QuestData, bool> OnChangedShownStatus;
        public event Action<QuestData> OnDoubleRewardEnabled;
        public event Action<QuestData> OnRewardCollected;

        public float StartProgress
        {
            get { return startProgress; }
        }

        public float FinishProgress
        {
            get { return finishProgress; }
        }

        /// <summary>
        /// Progress is stored as the gain above StartProgress: for example, start 10 with a saved
        /// gain of 15 gives 25.
        /// </summary>
        public float CurrentProgress
        {
            get { return StartProgress + increasedProgress; }
        }

        public RewardItem Reward
        {
            get { return reward; }
        }

        public QuestProgressionType ProgressStatus
        {
            get { return progressStatus; }
        }

        public DateTime LastUpdated
        {
            get { return lastUpdated; }
        }

        public bool DoubleReward
        {
            get { return doubleReward; }
        }

        public string DataID
        {
            get { return dataID; }
        }

        public string LocalizedTitle
        {
            get { return XLocalization.Get(string.Format("{0}Title", DataID)); }
        }

        public string LocalizedDescription
        {
            get { return XLocalization.Get(string.Format("{0}Desc", DataID)); }
        }

        public bool Shown
        {
            get { return shown; }
        }

        public bool NotStarted
        {
            get { return progressStatus == QuestProgressionType.notStarted; }
        }

        public bool InProgress
        {
            get { return progressStatus == QuestProgressionType.processing; }
        }

        public bool Completed
        {
            get { return progressStatus == QuestProgressionType.completed; }
        }

        public bool Collected
        {
            get { return progressStatus == QuestProgressionType.rewardCollected; }
        }

        /// <summary>
        /// Shared counter of hidden stages. It rises on load and when a stage is hidden, falls when
        /// a stage is shown or cleared, and Destroy resets it to zero.
        /// </summary>
        internal static int NotShownCount = 0;

        /// <summary>
        /// Status is set to notStarted before Load, so it acts as the default when no status key
        /// exists. The range must be set before Load because completed stages derive their progress
        /// from it.
        /// </summary>
        public QuestData(ConstantQuestDataPart constantPart)
        {
            startProgress = constantPart.startProgress;
            finishProgress = constantPart.finishProgress;
            reward = constantPart.reward;
            progressStatus = QuestProgressionType.notStarted;

            dataID = constantPart.id;

            increasedProgress = 0;

            Load(dataID);
        }

        /// <summary>
        /// Zero or negative amounts are ignored. The value is not capped at FinishProgress, and the
        /// status does not change here.
        /// </summary>
        public void IncreaseProgress(float amount)
        {
            if (amount > 0)
            {
                increasedProgress += amount;
                SaveIncreasedProgress(dataID);

                SetLastUpdateTime();

                if (OnProgressChanged != null)
                {
                    OnProgressChanged(this);
                }
            }
        }

        /// <summary>
        /// Takes an absolute value rather than a gain, and ignores amounts below StartProgress: for
        /// example, start 10 and amount 25 store a gain of 15.
        /// </summary>
        public void SetProgress(float amount)
        {
            if (amount >= startProgress)
            {
                increasedProgress = amount - startProgress;
                SaveIncreasedProgress(dataID);

                SetLastUpdateTime();

                if (OnProgressChanged != null)
                {
                    OnProgressChanged(this);
                }
            }
        }

        /// <summary>
        /// No event is raised for a status change. Entering processing or completed hides the stage
        /// and raises NotShownCount, so the stage counts as new until SetShown is called.
        /// </summary>
        public void SetProgressStatus(QuestProgressionType newStatus)
        {
            if (progressStatus != newStatus)
            {
                progressStatus = newStatus;
                SaveProgressStatus(dataID);

                SetLastUpdateTime();

                if (newStatus == QuestProgressionType.processing)
                {
                    SetShownStatus(false);
                }

                if (newStatus == QuestProgressionType.completed)
                {
                    SetShownStatus(false);
                }
            }
        }

        /// <summary>
        /// OnDoubleRewardEnabled fires whenever the flag ends up true, even if it already was; only
        /// an actual change is saved.
        /// </summary>
        public void SetDoubleRewardAvailability(bool available)
        {
            if (DoubleReward != available)
            {
                doubleReward = available;
                SaveDoubleReward(dataID);
            }
            if (doubleReward)
            {
                if (OnDoubleRewardEnabled != null)
                {
                     OnDoubleRewardEnabled(this);
                }
            }
        }

        /// <summary>
        /// Calls the applier once, or twice when DoubleReward is set, then marks the stage
        /// rewardCollected and sends an analytics event named after the id.
        /// </summary>
        public void CollectReward(Action<RewardItem> applier)
        {
            applier(reward);

            if (DoubleReward)
            {
                applier(reward);
            }

            SetProgressStatus(QuestProgressionType.rewardCollected);
            SetLastUpdateTime();
            MediatorUnityAnalytics.SendEvent(dataID + "_reward", AnalyticEventOnBtnUp.dictionryForAnalityc);
            if (OnRewardCollected != null)
            {
                OnRewardCollected(this);
            }
        }

        /// <summary>
        /// Writes every key for this stage and sets the shared NotShownCount to zero.
        /// </summary>
        public void Destroy()
        {
            Save(dataID);
            NotShownCount = 0;
        }

        /// <summary>
        /// Deletes the saved keys and resets the in-memory values to a not-started, shown state.
        /// SetLastUpdateTime then writes lastUpdated again, so that one key exists after clearing.
        /// </summary>
        public void ClearProgress()
        {
            ClearSave(dataID);
            SetLastUpdateTime();
        }

        public void SetShown()
        {
            SetShownStatus(true);
        }

        /// <summary>
        /// The counter moves only on a real change, so repeated calls with the same value leave
        /// NotShownCount unchanged.
        /// </summary>
        private void SetShownStatus(bool newShownStatus)
        {
            if(shown != newShownStatus)
            {
                shown = newShownStatus;
                SaveShownStatus(dataID);

                NotShownCount += newShownStatus ? -1 : 1;

                if(OnChangedShownStatus != null)
                {
                    OnChangedShownStatus(this, shown);
                }
            }
        }

        private void SetLastUpdateTime()
        {
            lastUpdated = DateTime.Now;
            SaveLastUpdateTime(dataID);
        }

        private void Save(string id)
        {
            SaveIncreasedProgress(id);
            SaveProgressStatus(id);
            SaveDoubleReward(id);
            SaveLastUpdateTime(id);
            SaveShownStatus(id);
        }

        private void SaveIncreasedProgress(string id)
        {
            // Every save calls PlayerPrefs.Save, so each change is written to disk straight away.
            PlayerPrefs.SetFloat(string.Format("{0}{1}", id, increasedProgressKey), increasedProgress);
            PlayerPrefs.Save();
        }

        private void SaveProgressStatus(string id)
        {
            PlayerPrefs.SetInt(string.Format("{0}{1}", id, progressStatusKey), (int)progressStatus);
            PlayerPrefs.Save();
        }

        private void SaveDoubleReward(string id)
        {
            PlayerPrefs.SetInt(string.Format("{0}{1}", id, doubleRewardKey), doubleReward?1:0);
            PlayerPrefs.Save();
        }

        private void SaveLastUpdateTime(string id)
        {
            // Written in the current culture's date format, which LoadLastUpdateTime also uses
            // when parsing.
            PlayerPrefs.SetString(string.Format("{0}{1}", id, lastUpdatedKey), lastUpdated.ToString());
            PlayerPrefs.Save();
        }

        private void SaveShownStatus(string id)
        {
            PlayerPrefs.SetInt(string.Format("{0}{1}", id, shownKey), shown ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Status is loaded first because LoadCurrentProgress chooses its source by status.
        /// </summary>
        private void Load(string id)
        {
            LoadProgressStatus(id);
            LoadCurrentProgress(id);
            LoadDoubleReward(id);
            LoadLastUpdateTime(id);
            LoadShownStatus(id);
        }

        private void LoadProgressStatus(string id)
        {
            progressStatus = (QuestProgressionType)PlayerPrefs.GetInt(string.Format("{0}{1}", id, progressStatusKey), (int)progressStatus);
        }

        /// <summary>
        /// Stages that are not started or in progress read the saved gain. Completed or collected
        /// stages take the full range: for example, start 10 and finish 30 give a gain of 20 and a
        /// CurrentProgress of 30.
        /// </summary>
        private void LoadCurrentProgress(string id)
        {
            if (NotStarted || InProgress)
            {
                increasedProgress = PlayerPrefs.GetFloat(string.Format("{0}{1}", id, increasedProgressKey), increasedProgress);
            }
            if (Completed || Collected)
            {
                increasedProgress = finishProgress - startProgress;
            }
        }

        private void LoadDoubleReward(string id)
        {
            doubleReward = PlayerPrefs.GetInt(string.Format("{0}{1}", id, doubleRewardKey), 0) == 1;
        }

        private void LoadLastUpdateTime(string id)
        {
            string toParse = PlayerPrefs.GetString(string.Format("{0}{1}", id, lastUpdatedKey), lastUpdated.ToString());
            // When parsing fails, TryParse sets lastUpdated to DateTime.MinValue, and that value
            // is kept.
            if(!DateTime.TryParse(toParse, out lastUpdated))
            {
                Debug.LogError("Can't load last update time");
            }
        }

        private void LoadShownStatus(string id)
        {
            shown = (PlayerPrefs.GetInt(string.Format("{0}{1}", id, shownKey), 1) == 1 ? true : false);
            // Each hidden stage that is loaded adds one to the shared counter.
            NotShownCount += (shown ? 0 : 1);
        }

        private void ClearSave(string id)
        {
            ClearSaveKeys(id);

            increasedProgress = 0;
            progressStatus = QuestProgressionType.notStarted;
            doubleReward = false;
            NotShownCount += (shown ? 0 : -1);
            shown = true;
        }

        /// <summary>
        /// A saved status key is what counts as having saves for this id.
        /// </summary>
        public static bool HasSaves(string id)
        {
            return PlayerPrefs.HasKey(string.Format("{0}{1}", id, progressStatusKey));
        }

        /// <summary>
        /// Static, so the saves for an id can be wiped without building a QuestData; it does not
        /// change NotShownCount.
        /// </summary>
        public static void ClearSaveKeys(string id)
        {
            PlayerPrefs.DeleteKey(string.Format("{0}{1}", id, increasedProgressKey));
            PlayerPrefs.DeleteKey(string.Format("{0}{1}", id, progressStatusKey));
            PlayerPrefs.DeleteKey(string.Format("{0}{1}", id, doubleRewardKey));
            PlayerPrefs.DeleteKey(string.Format("{0}{1}", id, shownKey));
            PlayerPrefs.DeleteKey(string.Format("{0}{1}", id, lastUpdatedKey));
        }
    }
}
