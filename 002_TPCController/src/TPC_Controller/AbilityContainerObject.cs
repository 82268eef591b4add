/*
 * Builds a tree of ability objects that mirrors the transform hierarchy. The serialized `_type`
 * picks which ability class is constructed around the shared `DataTPC`. Then every direct child
 * transform that carries this same component is built the same way, recursively, and attached as a
 * sub-ability. Because one `DataTPC` instance is handed down the whole tree, every ability reads
 * and writes the same character state.
 */
namespace TPC_Controller
{
    
    public class AbilityContainerObject : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector; the switch below maps it to exactly one ability class.
        /// </summary>
        [UnityEngine.SerializeField]
        AbilityTypes _type;
        /// <summary>
        /// Recursive: the returned ability already contains its whole subtree, built depth-first in
        /// child order.
        /// </summary>
        public TPCAbstractAbility InitAbility(DataTPC data)
        {
            TPCAbstractAbility result = null;
            switch (_type)
            {
                case AbilityTypes.moveOnGround:
                    result = new TPCAbilityOnGroundMove(data);
                    break;
                case AbilityTypes.jumping:
                    result = new TPCAbilityJumping(data);
                    break;
                case AbilityTypes.attackByRightHandMeeleWeapon:
                    result = new TPCAbilityStandAttackByMeeleRightHand(data);
                    break;
                case AbilityTypes.attackByHands:
                    result = new TPCAbilityFightingByHands(data);
                    break;
                case AbilityTypes.blockingByMeeleWeapon:
                    result = new TPCAbilityBlockingByMeele(data);
                    break;
                case AbilityTypes.fightingAnimationMode:
                    result = new TPCAbilityFightingAnimationMode(data);
                    break;
                case AbilityTypes.globalGravityFalling:
                    result = new TPCAbilityGlobalGravityFalling(data);
                    break;
                case AbilityTypes.animatorMoveParametersController:
                    result = new TPCAbilityAnimatorMoveParametersController(data);
                    break;
                case AbilityTypes.detectOnGround:
                    result = new TPCAbilityDetectOnGround(data);
                    break;
                case AbilityTypes.humanCornerClimbingDetectFromFalling:
                    result = new TPCAbilityHumanCornerClimbingDetectFromFalling(data);
                    break;
                case AbilityTypes.humanCornerClimbingDetectFromWalking:
                    result = new TPCAbilityHumanCornerClimbingDetectFromWalking(data);
                    break;
                case AbilityTypes.freeMoving:
                    result = new TPCAbilityFreeMoving(data);
                    break;
                case AbilityTypes.connectedToBody:
                    result = new TPCAbilityConectedToBody(data);
                    break;
                case AbilityTypes.climbingOnCornerFromHang:
                    result = new TPCAbilityClimbingOnCornerFromHang(data);
                    break;
                case AbilityTypes.climbingOnCornerFromWalk:
                    result = new TPCAbilityClimbingOnCornerFromWalk(data);
                    break;
                case AbilityTypes.ragdollController:
                    result = new TPCAbilityRagdollController(data);
                    break;
                case AbilityTypes.ragdollInStandingState:
                    result = new TPCAbilityRagdollInStandingState(data);
                    break;
                case AbilityTypes.autoMoveToTarget:
                    result = new TPCAbilityAutoMoving(data);
                    break;
                // Any value not listed above yields `TPCAbilityManager`, which has no behaviour of
                // its own and only hosts the sub-abilities added below.
                default:
                    result = new TPCAbilityManager(data);
                    break;
            }
            // Child order here becomes sub-ability order, which is the order in which the parent
            // later checks conditions and runs updates.
            for (int i = 0; i < transform.childCount; i++)
            {
                // A child without this component is skipped together with everything beneath it,
                // so containers nested under a plain transform are never reached.
                if (transform.GetChild(i).GetComponent<AbilityContainerObject>() == null) continue;
                result.AddSubAbility(transform.GetChild(i).GetComponent<AbilityContainerObject>().InitAbility(data));
            }
            return result;
        }
    }

}
