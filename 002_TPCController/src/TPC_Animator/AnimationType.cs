/*
 * Gives animation states explicit integer codes in bands: attacks and blocks 5 to 14, climbing in
 * the 20s, dodges in the 30s, damage in the 50s, death from 60, taunt at 70.
 */
namespace TPC_Animator
{
    public enum AnimationType
    {
        /// <summary>
        /// The only negative code, one below none.
        /// </summary>
        blocked = -1,

        none = 0,
        falling = 1,
        jumpIdle = 2,
        jumpRunRU = 3,
        jumpRunLU = 4,

        landingIdleHard = 5,

        attackBySwordToLeft = 6,
        attackBySwordToRight = 7,
        attackBySwordToForward = 9,
        attackKickByRightLeg = 14,
        preparingAttackBySword = 12,
        preparingAttackBySwordExit = 13,

        blockBySword = 8, 
         
        /// <summary>
        /// Sits apart from the other block codes, at 109.
        /// </summary>
        blockByShield = 109,

        blockBySwordExit = 11,
        blockBySwordReaction = 10,

        climbingHumanNoHands = 20,

        climbingHumanUp = 21,

        climbingHumanStay = 22,

        climbingHumanUpFromStay = 23,

        dodgeRight = 30,
        dodgeLeft = 31,
        dodgeBack = 32,
        dodgeForward = 33, 

        reciveDamage = 50,
        reciveBigDamage = 51,
        reciveMediumDamage = 52,

        death = 60,
        /// <summary>
        /// Takes implicit values 61 and 62, following death at 60.
        /// </summary>
        death1,
        death2,
         tauntBattlecry =70,
 
    }
 
}
