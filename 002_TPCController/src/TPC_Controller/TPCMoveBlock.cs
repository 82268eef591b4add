/*
 * Keeps a moving position outside a sphere of _radius around a block transform by rewriting its
 * velocity, and removes itself from the Human's block list once the block transform is null.
 */
using UnityEngine;

namespace TPC_Controller
{
	public class TPCMoveBlock
	{
		private Transform _blockObject;
		private float _radius;
		private DZInteractiveObject.Human _human;

		public TPCMoveBlock(Transform blockObject, float radius, DZInteractiveObject.Human human)
		{
			_blockObject = blockObject;
			_radius = radius;
			_human = human;
		}

		public Vector3 RecalcVelocity(Vector3 position, Vector3 velocity, float deltaTime)
		{
			if(_blockObject == null)
			{
				_human.MoveBlockes.Remove(this);
				return velocity;
			}

			Vector3 newPosition = position + velocity * deltaTime;

			float distance = (_blockObject.position - newPosition).magnitude;

			// If the next step's position stays outside the radius, velocity is unchanged.
			if (distance > _radius)
				return velocity;

			distance = (_blockObject.position - position).magnitude;


			distance -= _radius;

			// Otherwise velocity is replaced with one that reaches the sphere surface this step: 3
			// away, radius 1 and step 0.02 give 2 units toward the block, 100 per second; inside
			// the sphere, the negative distance pushes away.
			newPosition = position + (_blockObject.position - position).normalized * distance;

			return (newPosition - position) / deltaTime;
		}
	}
}
