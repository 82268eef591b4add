/*
 * Builds rosters for single-player battles and passes them to StaticBattleGenerator: a two-team
 * command match, a five-fighter death match, or the tutorial. In both matches the main character
 * from GameData takes the first slot, and every other fighter is generated with random values and
 * random melee and ranged weapons.
 */
using UnityEngine;
using BattleGenerator;
using DZ_RPG_Engine;

public class GenerateBattle : MonoBehaviour {

	int _warriorsCount = 2;
	
	void Start () {
	}
	
	public void SetWarriorsCount(int count)
	{
		// Team size stays within 1 to 10: a count of 0 becomes 1 and 15 becomes 10.
		_warriorsCount = Mathf.Clamp(count, 1, 10);
	}
	
	public void Tutorial()
	{
		StaticBattleGenerator.Start( new BattleTutorial( ) );
	}
	
	public void CommandMatch(int sceneIndex = 1)
	{
		HumanCharacter[][] characters = new HumanCharacter[2][];
		characters[0] = new HumanCharacter[_warriorsCount];
		characters[1] = new HumanCharacter[_warriorsCount];
		
		characters[0][0]=GameData.GetGameData().MainCharacter;

		for(int i=0;i<characters.Length;i++)
		{
			for(int j=0;j<characters[i].Length;j++)
			{
				if(characters[i][j]==null)
				{
					int w = 0;
					// The second team draws ranged weapons from indices 3 to 5 instead of 0 to 2,
					// since integer Random.Range excludes its upper bound.
					if(i==1)
						w = 3;
					characters[i][j]=new HumanCharacter(Vector3.zero, default(Quaternion), Random.Range(0,5), 10, 80);
					characters[i][j].ClosedOnHuman.TryCarryObject(CarringType.RightHand, RPGObjectsAsset.Instance.GetWeapon(Random.Range(0,3), WeaponType.Melee));
					characters[i][j].ClosedOnHuman.TryCarryObject(CarringType.ShoulderBack, RPGObjectsAsset.Instance.GetWeapon(Random.Range(0,3)+w, WeaponType.Range));
				}
			}
		}

		StaticBattleGenerator.Start( new BattleSPCommandMatch(sceneIndex, new BattleResultHandler(0, 0, 0, 0), characters) );
	}
	
	public void DeathMatch(int sceneIndex = 1)	
	{
		// Only the death match restores the main character's health and endurance to full before
		// the battle starts.
		GameData.GetGameData().MainCharacter.CurrentHealth = GameData.GetGameData().MainCharacter.MaxHealth;
		GameData.GetGameData().MainCharacter.CurrentEndurence = GameData.GetGameData().MainCharacter.MaxEndurence;
		
		
		HumanCharacter[] characters = new HumanCharacter[5];
		characters[0]=GameData.GetGameData().MainCharacter;
		
		for(int i=1;i<characters.Length;i++)
		{
			characters[i]=new HumanCharacter(Vector3.zero, default(Quaternion), Random.Range(0,5), 10, 80);
			characters[i].ClosedOnHuman.TryCarryObject(CarringType.RightHand, RPGObjectsAsset.Instance.GetWeapon(Random.Range(0,3), WeaponType.Melee));
			characters[i].ClosedOnHuman.TryCarryObject(CarringType.ShoulderBack, RPGObjectsAsset.Instance.GetWeapon(Random.Range(0,3), WeaponType.Range));
		}
		
		StaticBattleGenerator.Start( new BattleSPDeathMatch(sceneIndex, new BattleResultHandler(0, 0, 0, 0), characters) );
	}
}
