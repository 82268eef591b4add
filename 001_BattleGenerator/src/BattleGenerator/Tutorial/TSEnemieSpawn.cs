/*
 * Tutorial step that spawns an armed enemy with its AI adapter disabled and completes once that
 * enemy's health reaches zero or below.
 */
using UnityEngine;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using TPC_Controller.DZInteractiveObject;

namespace BattleGenerator.Tutorial
{
	public class TSEnemieSpawn:TutorialStep
	{
		Transform _player;
		HumanCharacter _enemie;

		protected override void OnStepStart ()
		{
			base.OnStepStart ();

			_enemie = new HumanCharacter(Vector3.zero, default(Quaternion), 0, 10, 80);
			_enemie.ClosedOnHuman.TryCarryObject(CarringType.RightHand, RPGObjectsAsset.Instance.GetWeapon(5, WeaponType.Melee));
			_enemie.ClosedOnHuman.TryCarryObject(CarringType.Back, RPGObjectsAsset.Instance.GetWeapon(3, WeaponType.Range));
			_enemie.FractionMask = 2;

			InteractiveObject io = AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(_enemie);
			io.ObjTransform.GetComponent<AICharacterAdapter>().enabled = false;
		}

			protected override void OnStepUpdate (float deltaTime)
			{
			// Updates first only look for the player-controlled character's transform and then
			// return, so the health check starts on the update after one is found; with several
			// player-controlled humans the last one listed wins.
			if(_player == null)
			{
				foreach(RPGGameObject item in AdapterRPGtoTPC.RPGGOTransformsManager.GetAllRPG())
				{
					if(item is HumanCharacter human)
					{
						if(human.ControlledByPlayer == true)
						{
							_player = AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(item);
						}
					}
				}
				return;
			}
			
			
			if(_enemie.CurrentHealth<=0)
			{
				StepCompleted();
			}
		}
	}
}
