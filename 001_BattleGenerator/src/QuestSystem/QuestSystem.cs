/*
 * Runs the single quest manager. It gathers the Quest components under its object and keeps their
 * stage data, and it relays each quest's events through its own events, sending an analytics event
 * for most of them. It also activates quests whose conditions are met. Awake keeps the first
 * instance and removes later duplicate components, then Init runs InitQuests, LoadFirstLaunch,
 * SubscribeToQuests and FillQuestPool in that order. UI components reach the manager through
 * Instance and listen to its events instead of to individual quests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace QuestSystem
{
    public class QuestSystem : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other components should read it from Start onwards; the order in
        /// which Awake runs across objects is not fixed.
        /// </summary>
        public static QuestSystem Instance = null;

        public event Action<Quest> OnQuestActivated;
        public event Action<Quest> OnQuestProgressChanged;
        public event Action<Quest> OnQuestFinished;
        public event Action<Quest, QuestData> OnQuestStepFinished;
        public event Action<Quest, QuestData> OnQuestDoubleRewardEnabled;
        public event Action<Quest, QuestData> OnQuestRewardCollected;

        private List<Quest> allRegular = new List<Quest>();

        private List<QuestData> regularData = new List<QuestData>();

        private const string firstLaunchTimeKey = "FirstLaunchTime";
        private DateTime firstLaunch = DateTime.Now;
        /// <summary>
        /// Counts the hidden stages across all QuestData instances.
        /// </summary>
        public int NewQuests => QuestData.NotShownCount;

        private void Awake()
        {
            if (Instance == null) Instance = this;
            else
            {
                // Destroy(this) removes only the duplicate component, not its GameObject, and the
                // return skips Init so its quests are not set up twice.
                Destroy(this);
                return;
            }

            Init();
        }

        /// <summary>
        /// Each pass picks one random quest among those not yet started whose conditions are all
        /// met. The loop ends once Activate has taken every eligible quest out of NotStarted, so
        /// eligible quests are all activated and only their order is random.
        /// </summary>
        public void FillQuestPool()
        {
            while (true)
            {
                Quest[] potentialQuests = allRegular.Where(q => q.NotStarted && q.AllConditionsFulfilled()).ToArray();

                if (potentialQuests.Length == 0) break;

                // The int overload of Random.Range excludes its upper bound, so the index stays
                // inside the array.
                Quest selectedQuest = potentialQuests[UnityEngine.Random.Range(0, potentialQuests.Length)];
                selectedQuest.Activate();
            }
        }

        public IEnumerable<Quest> GetAllProcessingQuests()
        {
            return allRegular.Where(x => x.Processing);
        }

        public IEnumerable<Quest> GetAllFinishedQuests()
        {
            return allRegular.Where(x => x.Completed);
        }

        public IEnumerable<Quest> GetAllCollectedQuests()
        {
            return allRegular.Where(x => x.Collected);
        }

        /// <summary>
        /// First throws InvalidOperationException when no quest has this id.
        /// </summary>
        public Quest GetRegularQuest(string id)
        {
            return allRegular.First(x => x.ID == id);
        }

        /// <summary>
        /// Returns the live list, so callers share it with this manager.
        /// </summary>
        public List<QuestData> GetRegularData()
        {
            return regularData;
        }

        /// <summary>
        /// Returns a copy, so callers can sort or change the list without touching allRegular; the
        /// Quest objects themselves are shared.
        /// </summary>
        public List<Quest> GetAllRegularQuests()
        {
            List<Quest> result = new List<Quest>();
            result.AddRange(allRegular);
            return result;
        }

        public bool IsRegular(Quest quest)
        {
            if (allRegular.Contains(quest))
            {
                return true;
            }
            return false;
        }

        private void Init()
        {
            InitQuests();

            LoadFirstLaunch();

            SubscribeToQuests();

            FillQuestPool();
        }

        private void InitQuests()
        {
            // By default GetComponentsInChildren includes this object's own components and skips
            // inactive children.
            var quests = GetComponentsInChildren<Quest>();

            foreach (var quest in quests)
            {
                // Init runs before Data is read, so each quest's stages are ready when they are
                // added to regularData.
                quest.Init();
                allRegular.Add(quest);
                regularData.AddRange(quest.Data);
            }
        }

        private void SubscribeToQuests()
        {
            foreach(var quest in allRegular)
            {
                quest.OnActivated += QuestActivated;
                quest.OnProgressChanged += QuestChangedProgress;
                quest.OnFinished += QuestFinished;
                quest.OnStepFinished += QuestStepFinished;
                quest.OnDoubleRewardEnabled += QuestEnabledDoubleReward;
                quest.OnRewardCollected += QuestRewardCollected;
            }
        }

        private void QuestActivated(Quest quest)
        {
            if (OnQuestActivated != null)
            {
                OnQuestActivated(quest);
            }

            MediatorUnityAnalytics.SendEvent(string.Format("QuestActivated_{0}", quest.ID), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        private void QuestChangedProgress(Quest quest)
        {
            if (OnQuestProgressChanged != null)
            {
                OnQuestProgressChanged(quest);
            }
        }

        private void QuestStepFinished(Quest quest, QuestData questData)
        {
            if (OnQuestStepFinished != null)
            {
                OnQuestStepFinished(quest, questData);
            }

            MediatorUnityAnalytics.SendEvent(string.Format("QuestStepFinished_{0}", quest.ID), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        private void QuestFinished(Quest quest)
        {
            if (OnQuestFinished != null)
            {
                OnQuestFinished(quest);
            }

            MediatorUnityAnalytics.SendEvent(string.Format("QuestFinished_{0}", quest.ID), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        private void QuestEnabledDoubleReward(Quest quest, QuestData data)
        {
            if (OnQuestDoubleRewardEnabled != null)
            {
                OnQuestDoubleRewardEnabled(quest, data);
            }

            MediatorUnityAnalytics.SendEvent(string.Format("QuestEnableDoubleReward_{0}", quest.ID), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        // Обработчик события сбора награды из квеста
        private void QuestRewardCollected(Quest quest, QuestData data)
        {
            if (OnQuestRewardCollected != null)
            {
                OnQuestRewardCollected(quest, data);
            }

            MediatorUnityAnalytics.SendEvent(string.Format("QuestRewardCollected_{0}", quest.ID), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        /// <summary>
        /// Returns a random quest from getFrom that is not in differentFrom, or null when there is
        /// none. For an empty candidate list, Random.Range(0, 0) gives 0, and the zero check
        /// returns null instead of indexing.
        /// </summary>
        private Quest GetRandomDifferentQuest(List<Quest> getFrom, List<Quest> differentFrom)
        {
            List<Quest> differentQuests = new List<Quest>();

            foreach (var quest in getFrom)
            {
                if (!differentFrom.Contains(quest)) differentQuests.Add(quest);
            }

            int randomID = UnityEngine.Random.Range(0, differentQuests.Count);
            Quest result = null;

            if(randomID == 0) result = differentQuests.Count > 0 ? differentQuests[randomID] : null;
            else result = differentQuests[randomID];

            return result;
        }

        private void SaveFirstLaunch()
        {
            // The invariant culture keeps the stored text independent of the device locale;
            // LoadFirstLaunch parses it with the same culture.
            string forSave = firstLaunch.ToString(CultureInfo.InvariantCulture);

            PlayerPrefs.SetString(firstLaunchTimeKey, forSave);
        }

        /// <summary>
        /// A missing key means this is the first run, so the current time is recorded and saved. A
        /// stored value that fails to parse leaves firstLaunch at DateTime.MinValue.
        /// </summary>
        private void LoadFirstLaunch()
        {
            string forLoad = PlayerPrefs.GetString(firstLaunchTimeKey, string.Empty);

            if(forLoad == string.Empty)
            {
                firstLaunch = DateTime.Now;
                SaveFirstLaunch();
                return;
            }

            if(!DateTime.TryParse(forLoad, CultureInfo.InvariantCulture, DateTimeStyles.None, out firstLaunch))
            {
                Debug.LogError("Can't load first launch time");
            }
        }
    }
}
