/*
 * Runs one multi-step quest in which each step is a QuestData built from a ConstantQuestDataPart,
 * and progress from the attached ProgressTracker flows into whichever step is current. Init must
 * run first: it initialises the activation conditions, chains each step's start to the previous
 * step's finish, builds the steps and relays their reward events. When a step reaches its finish
 * value, it is marked completed, the next step is activated and any surplus is carried over. Once
 * no step is left, Finish stops the tracker and raises OnFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuestSystem {
    public class Quest : MonoBehaviour {
        public Sprite Icon;
        
        private ActivationCondition[] conditions;
        [SerializeField] private string id = string.Empty;
        private List<QuestData> data = new List<QuestData>();
        private ProgressTracker tracker;

        [SerializeField] protected ConstantQuestDataPart[] questConstantDatas = new ConstantQuestDataPart[0];

        private QuestData currentData;
        
        public string ID => id;
        public List<QuestData> Data => data;

        /// <summary>
        /// Cached lookup of the active step: a processing step first, otherwise the first
        /// not-started one, otherwise null. A cached step that has become completed or
        /// rewardCollected is dropped, and the getter calls itself to search again, so for steps
        /// [completed, processing, notStarted] it returns the second. When every step is done it
        /// returns null, which Activate treats as the end of the quest.
        /// </summary>
        public QuestData CurrentData {
            get {
                if (currentData == null) {
                    currentData = data.Find(x => x.ProgressStatus == QuestProgressionType.processing);
                    if (currentData == null) {
                        currentData = data.Find(x => x.ProgressStatus == QuestProgressionType.notStarted);
                    }
                } else {
                    if (currentData.ProgressStatus == QuestProgressionType.completed || 
                        currentData.ProgressStatus == QuestProgressionType.rewardCollected) {
                        currentData = null;
                        currentData = CurrentData;
                    }
                }

                return currentData;
            }
        }

        /// <summary>
        /// Reflects the first step's state only.
        /// </summary>
        public bool NotStarted => data[0].NotStarted;
        public bool Processing => data.Any(x => x.ProgressStatus == QuestProgressionType.processing);

        /// <summary>
        /// True once any step is completed or has had its reward collected.
        /// </summary>
        public bool PartiallyCompleted {
            get {
                if (data.Find(x => x.ProgressStatus == QuestProgressionType.completed) != null) {
                    return true;
                }

                return PartiallyCollected;
            }
        }

        /// <summary>
        /// True when every step is completed or collected; an empty step list also counts as
        /// completed.
        /// </summary>
        public bool Completed {
            get {
                foreach (var item in data) {
                    if (item.Completed == false && item.Collected == false) {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool PartiallyCollected =>
            data.Find(x => x.ProgressStatus == QuestProgressionType.rewardCollected) != null;

        /// <summary>
        /// True only when every step has reached rewardCollected; like Completed, it is true for an
        /// empty list.
        /// </summary>
        public bool Collected {
            get {
                bool allCollected = true;
                foreach (var item in data) {
                    if (item.ProgressStatus != QuestProgressionType.rewardCollected) {
                        allCollected = false;
                        break;
                    }
                }

                return allCollected;
            }
        }

        public event Action<Quest> OnActivated;
        public event Action<Quest> OnProgressChanged;
        public event Action<Quest, QuestData> OnStepFinished;
        public event Action<Quest> OnFinished;
        public event Action<Quest, QuestData> OnDoubleRewardEnabled;
        public event Action<Quest, QuestData> OnRewardCollected;

        /// <summary>
        /// The order matters: conditions and the tracker are found first, the constant parts are
        /// chained and given IDs before CreateData builds a QuestData from each, and reward events
        /// can be relayed only once the steps exist.
        /// </summary>
        public void Init() {
            Validate();
            FixConstantDataNoRemote();
            CreateData();
            SubscribeToData();
        }

        private void Validate() {
            tracker = GetComponent<ProgressTracker>();
            conditions = GetComponents<ActivationCondition>();
            // Initialising each ActivationCondition here loads its saved Fulfilled flag.
            foreach (var condition in conditions) condition.Init();

            if (tracker == null) {
                Debug.LogError($"quest {gameObject.name} has no tracker, attached to it");
            }
        }

        private void FixConstantDataNoRemote() {
            for (var i = 0; i < questConstantDatas.Length; i++) {
                // The first part gets -1 so it keeps its own startProgress; finish values 10 and
                // 25 give the second part a start of 10. IDs are the quest ID followed by the
                // index.
                int previousDataFinishProgress = i != 0 ? questConstantDatas[i - 1].finishProgress : -1;
                questConstantDatas[i].id = $"{ID}{i}";
                questConstantDatas[i].FixConstantData(previousDataFinishProgress);
            }
        }

        /// <summary>
        /// Remote variant: when remote settings hold finish values the parts are rebuilt from them,
        /// otherwise the serialized parts are chained as in FixConstantDataNoRemote.
        /// </summary>
        private void FixConstantData() {
            int[] finishProgresses = LoadRemoteData();
            float[] rewards = LoadRemoteRewards();
            bool createdNewData = CreateNewConstantData(questConstantDatas[0].startProgress, finishProgresses, rewards);
            if (createdNewData == false) {
                for (var i = 0; i < questConstantDatas.Length; i++) {
                    int previousDataFinishProgress = i != 0 ? questConstantDatas[i - 1].finishProgress : -1;
                    questConstantDatas[i].id = $"{ID}{i}";
                    questConstantDatas[i].FixConstantData(previousDataFinishProgress);
                }

                ApplyNewReward(rewards);
            }
        }

        private bool ApplyNewReward(float[] rewards) {
            if (rewards.Length == 0) return false;

            float currentTaskGold = 0;
            float finalStageGold = 0;
            
            for (var i = 0; i < questConstantDatas.Length; i++) {
                
            }

            return true;
        }

        /// <summary>
        /// Returns true when there are no conditions at all, since All over an empty array is true.
        /// </summary>
        public bool AllConditionsFulfilled() {
            return conditions.All(condition => condition.Fulfilled);
        }

        /// <summary>
        /// Builds one part per remote finish value, with the first starting at the given
        /// startProgress and each later part starting at its predecessor's finish; start 0 with
        /// [10;30] gives parts 0 to 10 and 10 to 30. Returns false and leaves the parts unchanged
        /// when no remote values exist.
        /// </summary>
        private bool CreateNewConstantData(int startProgress, int[] finishProgresses, float[] rewards) {
            if (finishProgresses.Length == 0) return false;

            questConstantDatas = new ConstantQuestDataPart[finishProgresses.Length];
            float currentTaskGold = 0;
            float finalStageGold = 0;

            for (var i = 0; i < questConstantDatas.Length; i++) {
                questConstantDatas[i] = new ConstantQuestDataPart();
                questConstantDatas[i].id = $"{ID}{i}";
                if (i == 0) {
                    questConstantDatas[i].startProgress = startProgress;
                }
                else {
                    questConstantDatas[i].startProgress = finishProgresses[i-1];
                }
                questConstantDatas[i].finishProgress = finishProgresses[i];
            }
            
            return true;
        }

        private void CreateData() {
            int i = 0;
            for (i = 0; i < questConstantDatas.Length; i++) {
                QuestData data = new QuestData(questConstantDatas[i]);
                this.data.Add(data);
            }
            // After the loop i equals the number of parts, so this clears saved step data for IDs
            // past the current list, such as the quest ID followed by 3, then 4, until one has no
            // saves.
            while (QuestData.HasSaves($"{ID}{i}")) {
                QuestData.ClearSaveKeys($"{ID}{i}");
                i++;
            }

            // Replaying the restored progress of the current step notifies listeners and advances
            // a step that already reached its finish value.
            if (CurrentData != null) {
                SetProgress(CurrentData.CurrentProgress);
            }
        }

        private void SubscribeToData() {
            foreach (var questData in data) {
                questData.OnRewardCollected += Data_OnRewardCollected;
                questData.OnDoubleRewardEnabled += Data_OnDoubleRewardEnabled;
            }
        }

        private void Data_OnDoubleRewardEnabled(QuestData data) {
            OnDoubleRewardEnabled?.Invoke(this, data);
        }

        private void Data_OnRewardCollected(QuestData data) {
            OnRewardCollected?.Invoke(this, data);
        }

        /// <summary>
        /// OnActivated fires only while the first step has not started, and waiting trackers rely
        /// on it to subscribe. With no current step left, the quest finishes instead.
        /// </summary>
        public void Activate() {
            if (CurrentData != null) {
                if (NotStarted) {
                    SetState(QuestProgressionType.processing);
                    OnActivated?.Invoke(this);
                }
                else {
                    SetState(QuestProgressionType.processing);
                }
            }
            else {
                Finish();
            }
        }

        /// <summary>
        /// CurrentData must not be null here.
        /// </summary>
        public void IncreaseProgress(float amount) {
            SetProgress(CurrentData.CurrentProgress + amount);
        }

        /// <summary>
        /// With FinishProgress 10 and an amount of 13, progressLeft is 3: OnStepFinished fires, an
        /// analytics event named DataID plus _success is sent, the step is completed, the next step
        /// is activated, and 3 is added to it. The carry-over recurses, so one call can finish
        /// several steps, and it stops once Completed is true.
        /// </summary>
        public void SetProgress(float amount) {
            if (CurrentData != null) {
                CurrentData.SetProgress(amount);
                OnProgressChanged?.Invoke(this);
                var progressLeft = CurrentData.CurrentProgress - CurrentData.FinishProgress;
                if (progressLeft >= 0) {
                    OnStepFinished?.Invoke(this, CurrentData);
                    MediatorUnityAnalytics.SendEvent(CurrentData.DataID + "_success", AnalyticEventOnBtnUp.dictionryForAnalityc);

                    StartNext();
                    if (Completed == false) {
                        IncreaseProgress(progressLeft);
                    }
                }
            }
        }

        private void SetState(QuestProgressionType newState) {
            CurrentData.SetProgressStatus(newState);
        }

        /// <summary>
        /// Completing the step makes CurrentData move on, so Activate then targets the next step
        /// or, if none is left, finishes the quest.
        /// </summary>
        private void StartNext() {
            SetState(QuestProgressionType.completed);
            Activate();
        }

        private void Finish() {
            tracker.Stop();
            OnFinished?.Invoke(this);
        }

        private void OnDestroy() {
            DestroyData();
        }

        private void DestroyData() {
            for (var i = data.Count - 1; i >= 0; i--) {
                data[i].Destroy();
            }
        }

        private int[] LoadRemoteData() {
            return ConstantQuestDataPart.LoadRemoteData(ID);
        }

        private float[] LoadRemoteRewards() {
            return ConstantQuestDataPart.LoadRemoteRewards(ID);
        }
    }
}
