/*
 * While the feet are on the ground and no auto-move target is set, this ability owns the move
 * axes. Start zeroes all four axes and adds a move-input action, and Exit zeroes them again so no
 * stale axis values carry into the next ability.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class TPCAbilityAnimatorMoveParametersController : TPCAbstractAbility
	{
		/// <summary>
		/// The hashes are static and shared by every instance; zero marks a hash not yet computed,
		/// so each name is hashed once.
		/// </summary>
		private static int _hashTurn = 0;
		private static int _hashForward = 0;
		private static int _hashStrafe = 0;
		private static int _hashVertical = 0;

		public TPCAbilityAnimatorMoveParametersController(DataTPC data) : base(data)
		{
			if (_hashForward == 0)
				_hashForward = Animator.StringToHash("Forward");
			if (_hashTurn == 0)
				_hashTurn = Animator.StringToHash("Turn");
			if (_hashStrafe == 0)
				_hashStrafe = Animator.StringToHash("Strafe");
			if (_hashVertical == 0)
				_hashVertical = Animator.StringToHash("Vertical");
		}


		public override int Codition()
		{
			// Returns 3 only when grounded without an auto-move target, otherwise 0.
			if (_tpcData.isFootsOnGround && _tpcData.autoMoveTarget == null)
				return 3;
			else
				return 0;
		}

		protected override void Start()
		{
			_tpcData.MoveAxis.ForwardAxis = 0.0f;
			_tpcData.MoveAxis.StrafeAxis = 0.0f;
			_tpcData.MoveAxis.TurnAxis = 0.0f;
			_tpcData.MoveAxis.VerticalAxis = 0.0f;

			AddTPCAction(new TPCActionMoveInput(_tpcData));
		}

		protected override void Exit()
		{
			_tpcData.MoveAxis.ForwardAxis = 0.0f;
			_tpcData.MoveAxis.StrafeAxis = 0.0f;
			_tpcData.MoveAxis.TurnAxis = 0.0f;
			_tpcData.MoveAxis.VerticalAxis = 0.0f;
		}
	}
}
