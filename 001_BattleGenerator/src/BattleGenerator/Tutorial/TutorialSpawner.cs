/*
 * Sets up the tutorial battle when the scene starts, but only if the current battle parameters are
 * a BattleTutorial, which includes the case where no battle is stored. It zeroes the frag and
 * enemy counters, hides the controls and bars held by the TutorialInitializer, spawns a player and
 * one enemy with fixed gear and stats, and activates the first tutorial step. That step's Start
 * then drives the chain.
 */
using UnityEngine;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;

namespace BattleGenerator.Tutorial
{
	/// <summary>
	/// Скрипт для спавна игрока, врагов и начала обучения.
	/// </summary>
	public class TutorialSpawner : MonoBehaviour
	{
		[SerializeField]
		private Transform _playerSpawnPoint;
		
		[SerializeField]
		private Transform _enemieSpawnPoint;		
		
		[SerializeField]
		private TutorialStep _initTutStep;

		private void Start()
		{
			// For any other battle type the scene is left untouched and the first step stays
			// inactive.
			if (StaticBattleGenerator.CurrentBattleParams is BattleTutorial || StaticBattleGenerator.CurrentBattleParams == null)
			{                
				StaticBattleGenerator.CurrentFragsCount = 0;
				StaticBattleGenerator.CurrentEnemiesCount = 0;

				DisableUnnecessaryHud();
				SpawnPlayer();
				SpawnEnemy();
				
				_initTutStep.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// Выключение всех игровых элементов. В обучении сначала пускается сообщение игроку, а потом уже включается все управление.
		/// </summary>
		private void DisableUnnecessaryHud()
		{			
			// Requires a TutorialInitializer in the scene. TSKill later re-enables the attack
			// button, joystick and enemy bar, but nothing shown turns the hero and score bars back
			// on.
			TutorialInitializer initializer = FindObjectOfType<TutorialInitializer>();
			initializer.AttackButton.gameObject.SetActive(false);
			initializer.MoveJoystick.gameObject.SetActive(false);
			initializer.EnemyHpBar.SetActive(false);
			initializer.HeroHpBar.SetActive(false);	
			initializer.ScoreBar.SetActive(false);
		}

		private void SpawnPlayer()
		{
			// The player and enemy get the same cloth, knife and slingshot. They differ in the
			// numeric constructor arguments, strength, endurance and faction mask (1 for the
			// player, 2 for the enemy).
			HumanCharacter player = new HumanCharacter(_playerSpawnPoint.position, _playerSpawnPoint.rotation, 3, 1000000000f, 80);
			player.MaxSterngth = 20f;
			player.ClosedOnHuman.TryCarryObject(CarringType.Body, RPGObjectsAsset.Instance.GetCloth(2));
			player.ClosedOnHuman.TryCarryObject(CarringType.TightBack, RPGObjectsAsset.Instance.GetWeapon(0, WeaponType.Knife));
			player.ClosedOnHuman.TryCarryObject(CarringType.ShoulderBack, RPGObjectsAsset.Instance.GetWeapon(2, WeaponType.Slingshot));
			player.ControlledByPlayer = true;

			player.FractionMask = 1;
			player.MaxEndurence = 100f;

			SpawnerRPGObjects.Spawn(player);
		}

		private void SpawnEnemy()
		{
		    HumanCharacter humanCharacter = new HumanCharacter(_enemieSpawnPoint.position, _enemieSpawnPoint.rotation, 5, 10, 80);
		    humanCharacter.ClosedOnHuman.TryCarryObject(CarringType.Body, RPGObjectsAsset.Instance.GetCloth(2));
			humanCharacter.ClosedOnHuman.TryCarryObject(CarringType.TightBack, RPGObjectsAsset.Instance.GetWeapon(0, WeaponType.Knife));
			humanCharacter.ClosedOnHuman.TryCarryObject(CarringType.ShoulderBack, RPGObjectsAsset.Instance.GetWeapon(2, WeaponType.Slingshot));
            humanCharacter.FractionMask = 2;
			humanCharacter.MaxSterngth = 9;
            humanCharacter.MaxEndurence = 6;

		    TPC_Controller.DZInteractiveObject.InteractiveObject interactiveObject = SpawnerRPGObjects.Spawn(humanCharacter);
		    // The enemy's AI starts disabled, and TSKill turns it back on after its delay.
		    interactiveObject.ObjTransform.GetComponent<AICharacterAdapter>().enabled = false;
		}
	}
}
