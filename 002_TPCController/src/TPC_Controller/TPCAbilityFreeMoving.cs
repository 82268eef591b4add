/*
 * Returns 15 while the character is not connected to another body and does nothing per step.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class TPCAbilityFreeMoving : TPCAbstractAbility
	{
		public TPCAbilityFreeMoving(DataTPC data) : base(data) { }

		public override int Codition()
		{
			if (_tpcData.ConnectedToOtherBody == null)
				return 15;
			else
				return 0;
		}

		protected override void FixedUpdate(float deltaTime)
		{
			
		}
	}
}
