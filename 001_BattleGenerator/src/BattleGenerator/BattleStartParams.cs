/*
 * Base for battle start parameters. It keeps the scene id and result handler given at
 * construction, plus an enemy count that stays 0 unless a subclass sets it.
 */
namespace BattleGenerator
{
    public abstract class BattleStartParams
    {
        private int _sceneID = 1;
        protected int _enemiesCount = 0;
        private BattleResultHandler _resultHandler;


        public BattleStartParams(int sceneID, BattleResultHandler resultHandler)
        {
            _resultHandler = resultHandler;
            _sceneID = sceneID;
        }

        public int SceneID { get { return _sceneID; } }
        public int EnemiesCount { get { return _enemiesCount; } }
        public BattleResultHandler ResultHandler { get { return _resultHandler; } }
    }
}
