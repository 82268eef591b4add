namespace BattleGenerator
{
    public class BattleTutorial : BattleStartParams
    {
        public BattleTutorial()
            : base(2, new BattleResultHandler(0, 0, 0, 0))
        {

        }
    }
}
