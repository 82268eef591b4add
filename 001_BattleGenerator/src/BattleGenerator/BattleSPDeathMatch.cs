/*
 * Start parameters for a free-for-all in which every warrior but one, taken as the player, is an
 * enemy, so five warriors give four.
 */
namespace BattleGenerator
{
    public class BattleSPDeathMatch : BattleStartParams
    {
        private DZ_RPG_Engine.HumanCharacter[] _wariors;

        public BattleSPDeathMatch(int sceneID, BattleResultHandler resultHandler, DZ_RPG_Engine.HumanCharacter[] wariors)
            : base(sceneID, resultHandler)
        {
            _wariors = wariors;
            _enemiesCount = _wariors.Length - 1;
        }

        public DZ_RPG_Engine.HumanCharacter[] Wariors { get { return _wariors; } }
    }
}
