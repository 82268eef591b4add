/*
 * Decides whether two taking types compete for the same slot: equal types always do, and
 * inBothHands competes with inRightHand and inLeftHand in either order; every other pair returns
 * false.
 */
namespace TPC_Controller.DZInteractiveObject
{
    public static class Extension
    {
        public static bool IsCompetitiv(this TakingTypes t1, TakingTypes t2)
        {
            if (t1 == t2) return true;

            switch (t1)
            {
                case TakingTypes.inBothHands:
                    if (t2 == TakingTypes.inRightHand || t2 == TakingTypes.inLeftHand)
                    {
                        return true;
                    }
                    break;
            }

            if (t1 == TakingTypes.inLeftHand && t2 == TakingTypes.inBothHands)
                return true;

            if (t1 == TakingTypes.inRightHand && t2 == TakingTypes.inBothHands)
                return true;

            return false;
        }
    }
}
