/*
 * Has no behaviour of its own; as the default node it only activates and drives its sub-abilities.
 */
namespace TPC_Controller
{
    public class TPCAbilityManager : TPCAbstractAbility
    {
        public TPCAbilityManager(DataTPC data)
            : base(data)
        {

        }
        protected override void Start()
        {

        }
        protected override void FixedUpdate(float deltaTime)
        {

        }
    }
}
