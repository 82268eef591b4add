/*
 * Records how a battle ended and applies what follows from it. BattleResult is a read-only
 * snapshot of the start parameters, whether the player survived and the kill count.
 * BattleResultHandler is created with the reward and mode settings and sends a start analytics
 * event as it is built. Execute later takes a BattleResult: on a win it snapshots gold and
 * progress, adds the reward, may advance story progress and saves, and Reverse can restore that
 * snapshot once. A positive game progress selects story events, while zero selects deathmatch
 * events keyed by difficulty 1 to 3.
 */
namespace BattleGenerator
{
    public class BattleResult
    {
        private BattleStartParams _startParams;
        private bool _isPlayerAlive = true;
        private int _killingCount;

        public BattleResult(BattleStartParams startParams, bool isPlayerAlive, int killingCount)
        {
            _startParams = startParams;
            _isPlayerAlive = isPlayerAlive;
            _killingCount = killingCount;
        }

        public BattleStartParams StartParams { get { return _startParams; } }
        public bool IsPlayerAlive { get { return _isPlayerAlive; } }
        public int KillingCount { get { return _killingCount; } }
    }

    public class BattleResultHandler
    {
        protected int _fragsGoldMultiplier;
        protected int _goldForWin;
        private float _rewardMultiplier = 1f;
        private int _gameProgress;
        /// <summary>
        /// -1 means no snapshot is held. A winning Execute fills these, and Reverse sets _prevGold
        /// back to -1 after restoring, so Reverse acts at most once per win.
        /// </summary>
        private int _prevGold = -1;
        private int _prevProgress = -1;
        private int _prevAfterStoryProgress = -1;
        private bool _rewardForAllEnemies;
        private int _difficulty = 1;
        private bool _battleRestarted;
        /// <summary>
        /// Stays true only until the first Execute ends. Later Execute calls still pay gold and
        /// save on a win, but they send no win or lose analytics.
        /// </summary>
        private bool _notExecuted = true;

        public BattleResultHandler(int fragsGoldMultiplier, int goldForWin, int difficulty, int gameProgress, bool restarted = false)
        {
            _battleRestarted = restarted;
            _fragsGoldMultiplier = fragsGoldMultiplier;
            _goldForWin = goldForWin;
            _gameProgress = gameProgress;
            _difficulty = difficulty;

            if (_gameProgress > 0)
            {

                // The event number is the stored progress plus one, so a CurrentProgress of 4
                // sends Story_Start_5.
                MediatorUnityAnalytics.SendEvent("Story_Start_" + (GameData.GetGameData().CurrentProgress + 1), AnalyticEventOnBtnUp.dictionryForAnalityc);

            }
            else
            {
                // Difficulties other than 1, 2 or 3 send nothing. BattleTutorial passes 0 for both
                // progress and difficulty, so it reports no start event.
                switch (_difficulty)
                {
                    case 1:
                        MediatorUnityAnalytics.SendEvent("DM_Start_low", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    case 2:
                        MediatorUnityAnalytics.SendEvent("DM_Start_medium", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                    case 3:
                        MediatorUnityAnalytics.SendEvent("DM_Start_high", AnalyticEventOnBtnUp.dictionryForAnalityc);
                        break;
                }
            }
        }

        public int FragsGoldMultiplier { get { return _fragsGoldMultiplier; } set { _fragsGoldMultiplier = value; } }
        public int GoldForWin { get { return _goldForWin; } }
        public float RewardMultiplier { get { return _rewardMultiplier; } set { _rewardMultiplier = value; } }
        public int GameProgress { get { return _gameProgress; } }

        public bool RewardForAllEnemies
        {
            get { return _rewardForAllEnemies; }
            set { _rewardForAllEnemies = value; }
        }

        public int Difficulty { get { return _difficulty; } }

        public bool BattleRestarted { get { return _battleRestarted; } }

        public virtual void Execute(BattleResult result)
        {
            if (result.IsPlayerAlive)
            {
                // Taken before the reward is added and before progress can change; Reverse writes
                // these values back.
                _prevGold = GameData.GetGameData().CurrentGold;
                _prevProgress = GameData.GetGameData().CurrentProgress;
                _prevAfterStoryProgress = GameData.GetGameData().AfterStoryProgress;
                GameData.GetGameData().CurrentGold += AllGoldForResult(result);

                if (_gameProgress > 0)
                {
                    
                    // A restarted story battle pays gold again but does not advance story
                    // progress.
                    if (!_battleRestarted)
                        TournamentAdapterStatic.IncreaseGameProgress(_gameProgress);

                    if(_notExecuted)
                        MediatorUnityAnalytics.SendEvent("Story_Win_" + (GameData.GetGameData().CurrentProgress), AnalyticEventOnBtnUp.dictionryForAnalityc);

                    
                }

                if(_gameProgress == 0 && _notExecuted)
                {
                    switch (_difficulty)
                    {
                        case 1:
                            MediatorUnityAnalytics.SendEvent("DM_Win_low", AnalyticEventOnBtnUp.dictionryForAnalityc);
                            break;
                        case 2:
                            MediatorUnityAnalytics.SendEvent("DM_Win_medium", AnalyticEventOnBtnUp.dictionryForAnalityc);
                            break;
                        case 3:
                            MediatorUnityAnalytics.SendEvent("DM_Win_high", AnalyticEventOnBtnUp.dictionryForAnalityc);
                            break;
                    }
                }
                

                GameData.GetGameData().Save();
            }
            else
            {
                if (_gameProgress > 0)
                {
                    if (_notExecuted)
                        MediatorUnityAnalytics.SendEvent("Story_Lose_" + (GameData.GetGameData().CurrentProgress + 1), AnalyticEventOnBtnUp.dictionryForAnalityc);
                }

                if (_gameProgress == 0 && _notExecuted)
                {
                    switch (_difficulty)
                    {
                        case 1:
                            MediatorUnityAnalytics.SendEvent("DM_Lose_low", AnalyticEventOnBtnUp.dictionryForAnalityc);
                            break;
                        case 2:
                            MediatorUnityAnalytics.SendEvent("DM_Lose_medium", AnalyticEventOnBtnUp.dictionryForAnalityc);
                            break;
                        case 3:
                            MediatorUnityAnalytics.SendEvent("DM_Lose_high", AnalyticEventOnBtnUp.dictionryForAnalityc);
                            break;
                    }
                }
            }

            _notExecuted = false;
        }

        /// <summary>
        /// Adds the kill reward and the win bonus, each scaled by RewardMultiplier and cut to int
        /// on its own. With multiplier 10, bonus 100 and RewardMultiplier 1.5, three kills give
        /// (int)(3*10*1.5)=45 plus (int)(100*1.5)=150, so 195. With RewardForAllEnemies and
        /// EnemiesCount 5 it gives 75+150=225.
        /// </summary>
        public virtual int AllGoldForResult(BattleResult result)
        {
            int goldForResult = 0;

            if (_rewardForAllEnemies)
            {
                // Pays for every enemy counted at start, however many were actually killed.
                goldForResult += (int)(result.StartParams.EnemiesCount * _fragsGoldMultiplier * _rewardMultiplier);
            }
            else
            {
                goldForResult += (int)(result.KillingCount * _fragsGoldMultiplier * _rewardMultiplier);
            }


            goldForResult += (int)(_goldForWin * _rewardMultiplier);
            return goldForResult;
        }

        /// <summary>
        /// Does nothing unless a winning Execute left a snapshot. Otherwise it restores gold, story
        /// progress and after-story progress, saves, and clears the snapshot.
        /// </summary>
        public virtual void Reverse()
        {
            if (_prevGold >= 0)
            {
                GameData.GetGameData().CurrentGold = _prevGold;
                GameData.GetGameData().CurrentProgress = _prevProgress;
                GameData.GetGameData().AfterStoryProgress = _prevAfterStoryProgress;
                GameData.GetGameData().Save();
                _prevGold = -1;
            }
        }
    }
}
