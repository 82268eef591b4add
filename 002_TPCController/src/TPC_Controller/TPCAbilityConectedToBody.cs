/*
 * Is active with priority 15 whenever `ConnectedToOtherBody` is set, so its subtree runs only
 * while the character is connected.
 */
using UnityEngine;

namespace TPC_Controller
{
    public class TPCAbilityConectedToBody : TPCAbstractAbility
    {
        public TPCAbilityConectedToBody(DataTPC data)
            : base(data)
        {

        }
        public override int Codition()
        {
            if (_tpcData.ConnectedToOtherBody != null) return 15;
            return 0;
        }

        protected override void FixedUpdate(float deltaTime)
        {
            
        }
    }
}
