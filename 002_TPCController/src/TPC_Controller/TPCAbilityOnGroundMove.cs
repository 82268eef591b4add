/*
 * Moves a grounded character by root motion. AnimatorMove turns the animator's delta position into
 * TargetVelocity and merges animator and input turning into _animatorDeltaYRotation. The next
 * FixedUpdate passes that velocity through each move block, sets the rigidbody velocity to the
 * result, and aligns the transform to the ground and gravity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TPC_Controller
{
	public class TPCAbilityOnGroundMove : TPCAbstractAbility
	{
		private float _animatorDeltaYRotation = 0;
		private float _alignToSurfaceSpeed = 1;

		public TPCAbilityOnGroundMove(DataTPC data) : base(data) { }

		public override int Codition()
		{
			return 3;
		}

		protected override void FixedUpdate(float deltaTime)
		{
			Vector3 gravitation = GlobalGravity.GetGravity(_tpcData.TransformTPC.position);

			Vector3 totalVelocity = _tpcData.TargetVelocity;

			// Iterates over a copy because a block may remove itself from MoveBlockes during
			// RecalcVelocity.
			foreach (TPCMoveBlock block in new List<TPCMoveBlock>(_tpcData.HumanInteractiveObject.MoveBlockes))
				totalVelocity = block.RecalcVelocity(_tpcData.TransformTPC.position, totalVelocity, deltaTime);

			// A VelocityChange equal to the difference sets the rigidbody velocity to
			// totalVelocity.
			_tpcData.RigidbodyTPC.AddForce(totalVelocity - _tpcData.RigidbodyTPC.velocity, ForceMode.VelocityChange);

			AlignToTheSurface(_alignToSurfaceSpeed * deltaTime, gravitation);
			GlobalGravity.AlignTransformByVector(_tpcData.TransformTPC, gravitation, _animatorDeltaYRotation);
		}

		protected override void AnimatorMove(float deltaTime)
		{
			Vector3 pos = _tpcData.AnimatorTPC.deltaPosition;

			// Removes the part of root motion along gravity.
			pos = Vector3.ProjectOnPlane(pos, -GlobalGravity.GetGravity(_tpcData.TransformTPC.position));

			Quaternion rot = _tpcData.AnimatorTPC.deltaRotation;

			Vector3 axis;
			float angle;

			rot.ToAngleAxis(out angle, out axis);

			// Input turn is up to 180 degrees per second, doubled when the TransAnimations bool is
			// false.
			float controlTur = _tpcData.MoveAxis.TurnAxis * 180 * deltaTime;

			if (!_tpcData.AnimatorTPC.GetBool("TransAnimations"))
				controlTur *= 2.0f;

			// With the animation turning one way, input turning the other way overrides it, input
			// turning further the same way wins, and otherwise the animation's angle is used.
			if (axis.y < 0)
			{
				if (controlTur > 0)
					_animatorDeltaYRotation = controlTur;
				else if (controlTur < -angle)
					_animatorDeltaYRotation = controlTur;
				else
					_animatorDeltaYRotation = -angle;
			}
			else
			{
				if (controlTur < 0)
					_animatorDeltaYRotation = controlTur;
				else if (controlTur > angle)
					_animatorDeltaYRotation = controlTur;
				else
					_animatorDeltaYRotation = angle;
			}

			// Skips the division on a zero timestep.
			if (deltaTime > 0)
				_tpcData.TargetVelocity = pos / deltaTime;
		}

		private void AlignToTheSurface(float alignSpeed, Vector3 gravitation)
		{
			RaycastHit checkedHit = new RaycastHit();
			int checkedLayerMask = LayerMask.GetMask("Default");
			float distanceToSurface = 0;
			float maxLength = 2;

			if (Physics.Raycast(_tpcData.TransformTPC.position - gravitation.normalized, gravitation.normalized, out checkedHit, maxLength, checkedLayerMask))
			{
				distanceToSurface = checkedHit.distance - 1;
			}
			else
			{
				distanceToSurface = maxLength;
			}

			// When grounded and the ray hit, pulls toward the hit point by alignSpeed times the
			// target speed, with that speed clamped to at least 1.
			if (_tpcData.isFootsOnGround && distanceToSurface != 0 && checkedHit.collider != null)
			{
				_tpcData.TransformTPC.position = Vector3.MoveTowards(_tpcData.TransformTPC.position, checkedHit.point, alignSpeed * Mathf.Clamp(_tpcData.TargetVelocity.magnitude, 1, 1000));
			}
		}
	}
}
