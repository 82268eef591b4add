/*
 * Base for components on a Quest's object: Start runs Init, which finds the Quest, and destruction
 * calls Stop.
 */
using UnityEngine;

namespace QuestSystem {
    public class QuestComponent : MonoBehaviour {
        protected Quest quest;

        private void Start() {
            Init();
        }

        protected virtual void Init() {
            quest = GetComponent<Quest>();
        }

        public virtual void Stop() {}

        private void OnDestroy() {
            Stop();
        }
    }
}
