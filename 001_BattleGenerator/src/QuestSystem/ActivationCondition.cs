/*
 * Keeps a persisted flag showing that a Quest's activation condition has been met. Init finds the
 * Quest among the parents, restores the flag from PlayerPrefs and subscribes the subclass once. A
 * subclass calls Activate when its condition holds, and Activate sets, saves and announces the
 * flag a single time. Stop and destruction unsubscribe it.
 */
using System;
using UnityEngine;

namespace QuestSystem {
    public class ActivationCondition : MonoBehaviour {
        protected bool subscribed;
        private Quest quest;
        [SerializeField] private string conditionID = string.Empty;
        [SerializeField] private bool saveProgress = true;

        private const string fulfillSaveKey = "Fulfilled";

        public virtual bool Fulfilled {
            get;
            private set;
        }

        public event Action<ActivationCondition> OnConditionFulfilled;

        protected virtual void SubscribeToActivationCondition() {
            subscribed = true;
        }

        protected virtual void UnsubscribeToActivationCondition() {
            subscribed = false;
        }

        public virtual void Init() {
            quest = GetComponentInParent<Quest>();
            // Load builds its key from quest.ID, so the quest must be found first.
            Load();
            if (subscribed == false) {
                SubscribeToActivationCondition();
            }
        }

        /// <summary>
        /// Later calls do nothing once Fulfilled is true, so OnConditionFulfilled fires at most
        /// once, and never when the flag was loaded as already fulfilled.
        /// </summary>
        protected void Activate() {
            if (Fulfilled == false) {
                Fulfilled = true;
                Save();
                OnConditionFulfilled?.Invoke(this);
            }
        }

        public void Stop() {
            if (subscribed) {
                UnsubscribeToActivationCondition();
            }
        }

        #region Save/Load

        protected void Save() {
            SaveFulfilled();
        }

        protected void SaveFulfilled() {
            if (saveProgress) {
                // For example, quest ID q and conditionID win give the key qwinFulfilled. With
                // saveProgress off nothing is written, but Load still reads the key.
                PlayerPrefs.SetInt(quest.ID + conditionID + fulfillSaveKey, Fulfilled ? 1 : 0);
            }
        }

        protected void Load() {
            LoadFulfilled();
        }

        protected void LoadFulfilled() {
            Fulfilled = PlayerPrefs.GetInt(quest.ID + conditionID + fulfillSaveKey, 0) == 1;
        }

        #endregion
        
        
        private void OnDestroy() {
            Stop();
        }
    }
}
