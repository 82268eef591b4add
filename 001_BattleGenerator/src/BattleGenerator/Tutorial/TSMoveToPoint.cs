/*
 * Tutorial step that completes once the player-controlled character is within _radius of _point,
 * after first locating that character's transform.
 */
using UnityEngine;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;

namespace BattleGenerator.Tutorial
{
	public class TSMoveToPoint:TutorialStep
	{
		[SerializeField]Transform _point;
		Transform _player;
		[SerializeField]
		float _radius = 5f;

		public override void UpdateStep (float deltaTime)
		{
			if(_player == null)
			{
				foreach(RPGGameObject item in AdapterRPGtoTPC.RPGGOTransformsManager.GetAllRPG())
				{
					if(item is HumanCharacter)
					{
						if((item as HumanCharacter).ControlledByPlayer == true)
						{
							_player = AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(item);
						}
					}
				}
				return;
			}

				
			// With the default radius 5, a distance of exactly 5 does not yet complete the step.
			if(Vector3.Distance(_point.position, _player.position)<_radius)
			{
				CompliteStep(true);
			}
		}
	}
}
