/*
 * Steers a grounded character toward autoMoveTarget by writing the forward, strafe and turn axes
 * each physics step. One mode reaches an end point and faces an end direction; the byMaxAndMinDist
 * mode stands between MinDist and MaxDist of the point while facing it. Success, failure or
 * timeout is reported through the target's OnComplite, after which _delay counts down and then
 * clears autoMoveTarget, and Codition then returns 0 because it needs a target. Exit resets the
 * axes and timers.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class TPCAbilityAutoMoving : TPCAbstractAbility
	{
		private const float _stbilizationConst = 0.3f;
		private float _stabilizationDelay = _stbilizationConst;
		/// <summary>
		/// Below zero means still moving; zero or above means finished and waiting before the
		/// target is cleared.
		/// </summary>
		private float _delay = -1.0f;

		public TPCAbilityAutoMoving(DataTPC data) : base(data) { }

		public override int Codition()
		{
			if (_tpcData.isFootsOnGround && _tpcData.autoMoveTarget != null)
				return 30;
			else
				return 0;
		}

		protected override void Exit()
		{
			base.Exit();

			_tpcData.MoveAxis.ForwardAxis = 0.0f;
			_tpcData.MoveAxis.TurnAxis = 0.0f;
			_tpcData.MoveAxis.StrafeAxis = 0.0f;

			_stabilizationDelay = _stbilizationConst;

			_delay = -1.0f;
		}

		protected override void FixedUpdate(float deltaTime)
		{
			if (_delay >= 0.0f)
			{
				_delay -= deltaTime;

				if (_delay < 0.0f)
					_tpcData.autoMoveTarget = null;

				return;
			}

			// BreakTime is an absolute Time.time deadline; with _delay set to 0, the next step
			// subtracts deltaTime, drops it below zero and clears the target.
			if (Time.time > _tpcData.autoMoveTarget.BreakTime)
			{
				if (_tpcData.autoMoveTarget.OnComplite != null)
					_tpcData.autoMoveTarget.OnComplite(false);

				_delay = 0.0f;
				return;
			}

			if(_tpcData.autoMoveTarget.Type == AutoMoveTarget.CompleteTypes.byMaxAndMinDist)
			{
				UpdateInDistMode(deltaTime);
				return;
			}


			// The end point, shifted one unit against the character's up, is taken into local
			// space, so z is ahead and x is sideways.
			Vector3 vectorToTarget = _tpcData.TransformTPC.InverseTransformPoint(_tpcData.autoMoveTarget.EndPoint - _tpcData.HumanInteractiveObject.ObjTransform.up);
			Vector3 vectorForwardToTarget = _tpcData.TransformTPC.InverseTransformVector(_tpcData.autoMoveTarget.EndForward);

			// Complete only when within about 0.32 units (square 0.1), EndForward's local z is
			// above 0.9, and squared speed is under 0.5.
			if (vectorToTarget.sqrMagnitude < 0.1f && vectorForwardToTarget.z > 0.9f)
			{
				if (_tpcData.RigidbodyTPC.velocity.sqrMagnitude < 0.5f)
				{
					if (_tpcData.autoMoveTarget.OnComplite != null)
						_tpcData.autoMoveTarget.OnComplite(true);

					_delay = _tpcData.autoMoveTarget.DelayAfterComplited;

					_tpcData.MoveAxis.ForwardAxis = 0.0f;
					_tpcData.MoveAxis.TurnAxis = 0.0f;
					_tpcData.MoveAxis.StrafeAxis = 0.0f;

					return;
				}
			}

			_stabilizationDelay = _stbilizationConst;

			float speedMultyplyer = _tpcData.autoMoveTarget.Speed;

			// Slows near the target: with Speed 1, distance 2 gives 0.5 and distance 0.8 gives
			// 0.2; a Speed below those values is kept.
			if (vectorToTarget.magnitude < 3)
			{
				if (vectorToTarget.magnitude < 1)
					speedMultyplyer = Mathf.Clamp(0.2f, 0.0f, _tpcData.autoMoveTarget.Speed);
				else
					speedMultyplyer = Mathf.Clamp(0.5f, 0.0f, _tpcData.autoMoveTarget.Speed);
			}

			// Forward and strafe follow the normalized local direction: a target straight ahead at
			// speed 1 gives forward 1 and strafe 0.
			if (Mathf.Abs(vectorToTarget.normalized.z) > 0)
				_tpcData.MoveAxis.ForwardAxis = vectorToTarget.normalized.z * speedMultyplyer;
			else
				_tpcData.MoveAxis.ForwardAxis = 0;

			if (Mathf.Abs(vectorToTarget.normalized.x) > 0)
				_tpcData.MoveAxis.StrafeAxis = vectorToTarget.normalized.x * speedMultyplyer;
			else
				_tpcData.MoveAxis.StrafeAxis = 0;

			// Turn follows EndForward's sideways part until its z exceeds 0.9; when it points
			// behind, turn is full right or left.
			if (vectorForwardToTarget.normalized.z > 0)
			{
				if (vectorForwardToTarget.normalized.z <= 0.9f)
					_tpcData.MoveAxis.TurnAxis = vectorForwardToTarget.normalized.x;
				else
					_tpcData.MoveAxis.TurnAxis = 0.0f;
			}
			else if (vectorForwardToTarget.x > 0)
				_tpcData.MoveAxis.TurnAxis = 1;
			else
				_tpcData.MoveAxis.TurnAxis = -1;
		}

		private void UpdateInDistMode(float deltaTime)
		{
			Vector3 vectorToTarget = _tpcData.TransformTPC.InverseTransformPoint(_tpcData.autoMoveTarget.EndPoint);

			// Within MaxDist, a local height below -0.3 or above 2 fails the target; the height is
			// then zeroed so the distances below are horizontal.
			if (vectorToTarget.magnitude < _tpcData.autoMoveTarget.MaxDist)
				if (vectorToTarget.y < -0.3f || vectorToTarget.y > 2.0f)
				{
					if (_tpcData.autoMoveTarget.OnComplite != null)
						_tpcData.autoMoveTarget.OnComplite(false);

					_delay = 0.0f;
					return;
				}

			vectorToTarget.y = 0;

			// Success needs horizontal distance strictly between MinDist and MaxDist and the
			// point's normalized z above 0.9.
			if(vectorToTarget.magnitude < _tpcData.autoMoveTarget.MaxDist && vectorToTarget.magnitude > _tpcData.autoMoveTarget.MinDist)
			{
				if(vectorToTarget.normalized.z > 0.9f)
				{
					if (_tpcData.autoMoveTarget.OnComplite != null)
						_tpcData.autoMoveTarget.OnComplite(true);

					_delay = _tpcData.autoMoveTarget.DelayAfterComplited;

					_tpcData.MoveAxis.ForwardAxis = 0.0f;
					_tpcData.MoveAxis.TurnAxis = 0.0f;
					_tpcData.MoveAxis.StrafeAxis = 0.0f;
					return;
				}
			}

			// Aims for the middle of the band: MinDist 2 and MaxDist 4 give 3, so speed drops to
			// 0.5 within 6 and to 0.2 within 3.5.
			float currentDist = (_tpcData.autoMoveTarget.MaxDist + _tpcData.autoMoveTarget.MinDist) / 2;

			float speedMultyplyer = _tpcData.autoMoveTarget.Speed;

			if (vectorToTarget.magnitude < 3 + currentDist)
			{
				if (vectorToTarget.magnitude < 0.5f + currentDist)
					speedMultyplyer = Mathf.Clamp(0.2f, 0.0f, _tpcData.autoMoveTarget.Speed);
				else
					speedMultyplyer = Mathf.Clamp(0.5f, 0.0f, _tpcData.autoMoveTarget.Speed);
			}

			// In that example, closer than 2.4 backs away and farther than 3.6 with z above 0.8
			// moves forward; in between, ForwardAxis keeps its previous value.
			if (vectorToTarget.magnitude < currentDist * 0.8f)
			{
				if (vectorToTarget.z > 0)
					_tpcData.MoveAxis.ForwardAxis = -speedMultyplyer;
				else
					_tpcData.MoveAxis.ForwardAxis = speedMultyplyer;
			}
			else if (vectorToTarget.normalized.z > 0.8 && vectorToTarget.magnitude > currentDist * 1.2f)
			{
				_tpcData.MoveAxis.ForwardAxis = speedMultyplyer;
			}

			// Turn is capped at 0.8 either way, and the full 0.8 is used when the point is behind.
			if(vectorToTarget.normalized.z > 0)
				_tpcData.MoveAxis.TurnAxis = Mathf.Clamp(vectorToTarget.normalized.x, -0.8f, 0.8f);
			else if (vectorToTarget.x > 0)
				_tpcData.MoveAxis.TurnAxis = 0.8f;
			else
				_tpcData.MoveAxis.TurnAxis = -0.8f;
		}
	}
}
