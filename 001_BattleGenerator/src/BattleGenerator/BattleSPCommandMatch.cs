/*
 * Start parameters for a team battle. Warriors arrive as groups, and the enemy count is the total
 * size of every group with no player-controlled member.
 */
namespace BattleGenerator
{
    public class BattleSPCommandMatch : BattleStartParams
    {
        private DZ_RPG_Engine.HumanCharacter[][] _wariors;

        public BattleSPCommandMatch(int sceneID, BattleResultHandler resultHandler, DZ_RPG_Engine.HumanCharacter[][] wariors)
            : base(sceneID, resultHandler)
        {
            _wariors = wariors;
            int count = 0;
            // Groups [player, ally], [a, b, c] and [d] give 4 enemies; the player's group, allies
            // included, never counts.
            foreach (DZ_RPG_Engine.HumanCharacter[] items in _wariors)
            {
                bool ignore = false;
                foreach (DZ_RPG_Engine.HumanCharacter item in items)
                {
                    if (item.ControlledByPlayer)
                    {
                        ignore = true;
                        break;
                    }
                }
                if (!ignore)
                {
                    count += items.Length;
                }
            }
            _enemiesCount = count;
        }

        public DZ_RPG_Engine.HumanCharacter[][] Wariors { get { return _wariors; } }
    }
}
