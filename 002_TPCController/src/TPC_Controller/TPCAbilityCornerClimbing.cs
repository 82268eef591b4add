/*
 * Detects a ledge ahead with three raycasts on layer mask 1 and, when one is found, attaches the
 * character to the hit body with a climbing animation. DetectCorner is shared: the falling variant
 * probes at height 2 and places the character 1.5 below the corner, and the walking variant probes
 * at height 1 and places it 0.8 below. Both set the attach position, forward and up in the hit
 * body's local space and zero the velocity.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class TPCAbilityHumanCornerClimbingDetectFromFalling : TPCAbstractAbility
	{
		public TPCAbilityHumanCornerClimbingDetectFromFalling(DataTPC data) : base(data) { }

		public override int Codition()
		{
			// Returns 1 regardless of state, so the falling variant never depends on input.
			return 1;
		}

		protected override void FixedUpdate(float deltaTime)
		{
			Vector3 cornerPoint, characterLoockVector;
			Transform otherBody = null;
			if (DetectCorner(_tpcData.TransformTPC, 2.0f, out cornerPoint, out characterLoockVector, out otherBody))
			{
				_tpcData.CurrentAnimationType = TPC_Animator.AnimationType.climbingHumanStay;
				_tpcData.ConnectedToOtherBody = otherBody;
				// Attach point: 1.5 along gravity below the corner and 0.5 back from the wall,
				// stored in otherBody's local space.
				_tpcData.LocalConnectedPosition = otherBody.InverseTransformPoint(cornerPoint + GlobalGravity.GetGravity(_tpcData.TransformTPC.position).normalized * 1.5f - characterLoockVector * 0.5f);
				_tpcData.LocalConnectedForward = otherBody.InverseTransformVector(characterLoockVector);
				_tpcData.LocalConnectedUp = otherBody.InverseTransformVector(-GlobalGravity.GetGravity(_tpcData.TransformTPC.position).normalized);
				_tpcData.RigidbodyTPC.velocity = Vector3.zero;
			}
		}

		public static bool DetectCorner(Transform character, float height, out Vector3 cornerPoint, out Vector3 characterLoockVector, out Transform otherBody)
		{
			cornerPoint = Vector3.zero;
			characterLoockVector = Vector3.zero;
			otherBody = null;

			Vector3 gravityVector = GlobalGravity.GetGravity(character.position).normalized;

			// Rejects when the character's up is more than 10 degrees off the direction opposite
			// gravity.
			if (Vector3.Angle(-gravityVector, character.up) > 10.0f)
				return false;

			float lowerRayHeight = height;
			float upperRayHeight = height * 1.25f;
			float length = 1.0f;

			RaycastHit hit;

			// Upper ray at 1.25 times height (2.5 for height 2), one unit forward; any hit means
			// the wall continues upward, so there is no ledge.
			if (Physics.Raycast(character.position - gravityVector * upperRayHeight, character.forward, length, 1))
			{
				return false;
			}

			Vector3 hitUpPoint, hitDawnPoint, wallNormal;

			// From one unit ahead at the upper height, cast along gravity to find the ledge top.
			if (Physics.Raycast(character.position - gravityVector * upperRayHeight + character.forward * length, gravityVector, out hit, length, 1))
			{
				hitUpPoint = hit.point;
				// The lower ray finds the wall face; a face more than 65 degrees from the facing
				// direction is rejected.
				if (Physics.Raycast(character.position - gravityVector * lowerRayHeight, character.forward, out hit, length, 1))
				{
					if (Vector3.Angle(-hit.normal, character.forward) > 65.0f)
						return false;

					hitDawnPoint = hit.point;
					wallNormal = hit.normal;
				}
				else
					return false;
			}
			else
				return false;

			// hit now holds the lower ray's result, so otherBody is the wall's transform.
			otherBody = hit.transform;

			// The look vector points into the wall, flattened onto the plane perpendicular to
			// gravity.
			characterLoockVector = Vector3.ProjectOnPlane(-wallNormal, -gravityVector).normalized;

			// Takes the wall point and moves it along gravity to the ledge top's height, giving
			// the corner.
			cornerPoint = Vector3.Project(hitUpPoint - hitDawnPoint, gravityVector) + hitDawnPoint;

			return true;
		}
	}

	public class TPCAbilityHumanCornerClimbingDetectFromWalking : TPCAbstractAbility
	{
		public TPCAbilityHumanCornerClimbingDetectFromWalking(DataTPC data) : base(data) { }

		public override int Codition()
		{
			// Returns 1 only while pushing forward, so a ledge is only detected while walking into
			// it.
			if (_tpcData.MoveAxis.ForwardAxis > 0.0f)
				return 1;
			else
				return 0;
		}

		protected override void FixedUpdate(float deltaTime)
		{
			Vector3 cornerPoint, characterLoockVector;
			Transform otherBody = null;

			if (TPCAbilityHumanCornerClimbingDetectFromFalling.DetectCorner(_tpcData.TransformTPC, 1.0f, out cornerPoint, out characterLoockVector, out otherBody))
			{
				_tpcData.CurrentAnimationType = TPC_Animator.AnimationType.climbingHumanUp;

				_tpcData.ConnectedToOtherBody = otherBody;
				_tpcData.LocalConnectedPosition = otherBody.InverseTransformPoint(cornerPoint + GlobalGravity.GetGravity(_tpcData.TransformTPC.position).normalized * 0.8f - characterLoockVector * 0.5f);
				_tpcData.LocalConnectedForward = otherBody.InverseTransformVector(characterLoockVector);
				_tpcData.LocalConnectedUp = otherBody.InverseTransformVector(-GlobalGravity.GetGravity(_tpcData.TransformTPC.position).normalized);
				_tpcData.RigidbodyTPC.velocity = Vector3.zero;
			}
		}
	}
}
