/*
 * Tutorial battle on the tutorial arena; its all-zero handler pays no gold.
 */
namespace BattleGenerator
{
    public class BattleTutorial : BattleStartParams
    {
        public BattleTutorial()
            : base((int)Scene.TutorialArena, new BattleResultHandler(0, 0, 0, 0))
        {

        }
    }
}
