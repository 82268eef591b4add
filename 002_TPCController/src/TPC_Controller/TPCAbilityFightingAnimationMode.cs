/*
 * Switches the animator to the fighting walking style, with transition animations off, while the
 * held-item animation type is 1 or 2. On exit it sets the normal style and turns transitions back
 * on.
 */
namespace TPC_Controller
{
    public class TPCAbilityFightingAnimationMode : TPCAbstractAbility
    {
        public TPCAbilityFightingAnimationMode(DataTPC data) : base(data) { }

        // Gets
        public override int Codition()
        {
            // Returns 8 for those two hold types and 0 for every other type.
            if (
                _tpcData.HoldAnimationType == 1 ||
                _tpcData.HoldAnimationType == 2
                )
                return 8;

            return 0;
        }

        // Refresh
        protected override void Start()
        {
            _tpcData.AnimatorTPC.SetFloat("WalkingStyle", 1);
            _tpcData.AnimatorTPC.SetBool("TransAnimations", false);
        }

        protected override void Exit()
        {
            _tpcData.AnimatorTPC.SetFloat("WalkingStyle", 0);
            _tpcData.AnimatorTPC.SetBool("TransAnimations", true);
        }

        // Trigger
        protected override void FixedUpdate(float deltaTime)
        {
        }
    }
}
