/*
 * Serves as the base for quest trackers: it sits beside a Quest, forwards progress to it, and
 * subscribes to game events only while the quest is processing. If the quest is not processing at
 * Init, it waits for OnActivated and then runs Init again to subscribe.
 */
namespace QuestSystem {
    public class ProgressTracker : QuestComponent {
        private bool _subscribed;

        protected virtual void SubscribeToProgressIncrease() {
            _subscribed = true;
        }

        protected virtual void UnsubscribeToProgressIncrease() {
            _subscribed = false;
        }

        protected override void Init() {
            base.Init();
            // Processing reads the Quest's steps, so Quest.Init must have run before this
            // tracker's Start.
            if (quest.Processing && _subscribed == false) {
                SubscribeToProgressIncrease();
            }
            else {
                quest.OnActivated += StartTracking;
            }
        }
        
        protected void IncreaseProgress(float amount = 1) {
            quest.IncreaseProgress(amount);
        }

        protected void SetProgress(float amount) {
            quest.SetProgress(amount);
        }

        public override void Stop() {
            if (_subscribed) {
                UnsubscribeToProgressIncrease();
            }
        }

        private void StartTracking(Quest quest) {
            quest.OnActivated -= StartTracking;
            Init();
        }
    }
}
