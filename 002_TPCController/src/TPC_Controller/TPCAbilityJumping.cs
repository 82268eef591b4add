/*
 * Handles a grounded jump. The jump input records a time 0.3 seconds ahead and picks an idle or
 * running jump animation, and the impulse fires when that time passes or when the ability exits
 * first.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class TPCAbilityJumping : TPCAbstractAbility
	{
		private const float _jumpingDelay = 0.3f;
		private float _jumpTime = -1;

		public TPCAbilityJumping(DataTPC data) : base(data) { }

		public override int Codition()
		{
			if (_tpcData.isFootsOnGround)
				return 2;
			else
				return 0;
		}

		protected override void Start()
		{
			_jumpTime = -1;



			AddTPCAction(new TPCActionOnStartUniversal(OnInput, TPCActionTypes.inputJump));
		}

		protected override void Exit()
		{
			// A pending jump still fires if the ability exits before its time.
			if (_jumpTime > 0.0f)
				Jump();
		}

		protected override void FixedUpdate(float deltaTime)
		{
			if (_jumpTime > 0 && Time.time > _jumpTime)
			{
				Jump();
			}
		}

		private void OnInput()
		{
			_jumpTime = Time.time + _jumpingDelay;

			if (_tpcData.MoveAxis.ForwardAxis < 0.4f)
				_tpcData.CurrentAnimationType = TPC_Animator.AnimationType.jumpIdle;
			else
				_tpcData.CurrentAnimationType = TPC_Animator.AnimationType.jumpRunLU;
		}

		private void Jump()
		{
			_jumpTime = -1;

			_tpcData.isFootsOnGround = false;

			// Velocity change of 5 straight up in local space, or (0,5,5) when ForwardAxis is
			// above 0.4.
			Vector3 force = Vector3.up;

			if (_tpcData.MoveAxis.ForwardAxis > 0.4f)
				force = new Vector3(0, 1, 1);

			_tpcData.RigidbodyTPC.AddForce(_tpcData.TransformTPC.TransformVector(force) * 5.0f, ForceMode.VelocityChange);
		}
	}
}
