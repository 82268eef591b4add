/*
 * Numbers the controller's ability kinds, partly implicitly, and its action kinds, which use
 * sparse explicit codes 1, 4, 7, 9 and 10.
 */
namespace TPC_Controller
{
    enum AbilityTypes
    {
        manager,

         freeMoving,

        moveOnGround,

        jumping,

        attackByRightHandMeeleWeapon,
        attackByHands = 21,

        blockingByMeeleWeapon = 20,
        fightingAnimationMode = 5,

        /// <summary>
        /// Counting resumes after 5, so this is 6 and climbingOnCornerFromWalk ends at 13.
        /// </summary>
        globalGravityFalling,

        animatorMoveParametersController,

        detectOnGround,
        humanCornerClimbingDetectFromFalling,
        connectedToBody,
        climbingOnCornerFromHang,
        humanCornerClimbingDetectFromWalking,
        climbingOnCornerFromWalk,

        ragdollController = 15,

        /// <summary>
        /// Implicitly 16, one after ragdollController.
        /// </summary>
        ragdollInStandingState ,
        autoMoveToTarget = 30,
    }

    public enum TPCActionTypes
    {

        move = 1,


        inputJump = 4,

        attack = 7,


        ragdollToDead = 9,

        ragdollToStand = 10,
    }
}
