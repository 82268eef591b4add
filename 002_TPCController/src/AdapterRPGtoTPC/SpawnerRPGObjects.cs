/*
 * Builds the scene representation of an RPG engine object and returns its interactive wrapper.
 * Spawn dispatches on the runtime type to one builder each for humans, weapons and cloth armor,
 * and returns null for any other type. Each builder places the new transform at the RPG object's
 * Position and Orientation and links it back to that data through RPGGOContainer or HumanAdapter,
 * so lookups in RPGGOTransformsManager can resolve it later.
 */
using DZ_RPG_Engine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace AdapterRPGtoTPC
{
	public class SpawnerRPGObjects {
	
		public static TPC_Controller.DZInteractiveObject.InteractiveObject Spawn(RPGGameObject rpgGameObject)
		{
			if (rpgGameObject is HumanCharacter)
				return SpawnHuman((rpgGameObject as HumanCharacter));
			if (rpgGameObject is DZ_RPG_Engine.Weapon)
				return SpawnWeapon((rpgGameObject as DZ_RPG_Engine.Weapon));
			if (rpgGameObject is DZ_RPG_Engine.ClothArmor)
				return SpawnCloth((rpgGameObject as DZ_RPG_Engine.ClothArmor));
		
			return null;
		}

		private static TPC_Controller.DZInteractiveObject.InteractiveObject SpawnCloth(DZ_RPG_Engine.ClothArmor clothData)
		{
			var clothTransf = new GameObject("ClothArmor").transform;
			clothTransf.position = clothData.Position;
			clothTransf.rotation = clothData.Orientation;

			var res = new TPC_Controller.DZInteractiveObject.ClothArmor(clothData.Appearance, clothData.ArmorPower, clothTransf);

			// The destroyer keeps the interactive object, and the container registers the
			// transform with the RPG data.
			clothTransf.gameObject.AddComponent<InteractiveObjectDestroyer>().IntrObject = res;
			clothTransf.gameObject.AddComponent<RPGGOContainer>().RpgGameObject = clothData;
		
			return res;
		}

		private static InteractiveObject SpawnHuman(HumanCharacter humanData)
		{
			// Appearance is used as an index into TPCComponentsAsset.Instance.Bodys, so it must be
			// within that list.
			var humTransf = CharacterBuilderStatic.Creat(TPCComponentsAsset.Instance.Bodys[humanData.Appearance], null, null);
		
			humTransf.position = humanData.Position;
			humTransf.rotation = humanData.Orientation;
		
		
			// Only characters not controlled by the player get stat-driven proportions. Each scale
			// is (stat / 10)^p clamped to a range: MaxHealth 20 gives 2^0.1 ≈ 1.07 overall, and
			// MaxHealth 10 gives exactly 1.
			if (!humanData.ControlledByPlayer)
			{
				humTransf.localScale = Vector3.one * Mathf.Clamp(Mathf.Pow(humanData.MaxHealth / 10f ,0.1f), 0.9f, 1.3f);
				
				humTransf.GetComponentInChildren<Animator>().GetBoneTransform(HumanBodyBones.Chest).localScale = 
					Vector3.one * Mathf.Clamp(Mathf.Pow(humanData.MaxSterngth / 10f, 0.1f), 0.9f, 1.1f);
		
				// Endurance uses the steeper exponent 0.18 and widens only the upper legs on x and
				// z; MaxEndurence 40 gives 4^0.18 ≈ 1.28.
				var thickness = Mathf.Clamp(Mathf.Pow(humanData.MaxEndurence / 10f, 0.18f), 0.9f, 1.3f);
				humTransf.GetComponentInChildren<Animator>().GetBoneTransform(HumanBodyBones.LeftUpperLeg).localScale = 
					new Vector3(thickness, 1f, thickness);
				humTransf.GetComponentInChildren<Animator>().GetBoneTransform(HumanBodyBones.RightUpperLeg).localScale = 
					new Vector3(thickness, 1f, thickness);
			}
		
			humTransf.GetComponentInChildren<TPCController>().Init();
		
			var humAdap = humTransf.GetComponentInChildren<Animator>().transform.gameObject
				.AddComponent<HumanAdapter>();
			humAdap.HumanRPGObject = humanData;
		
			// AILevelMask is rebuilt from zero on each spawn from MaxSterngth: above 10 adds 1 and
			// 8, above 11 adds 4, and above 14 adds 2. Strength 12 gives 13, strength 15 gives 15,
			// and 10 or less gives 0.
			humAdap.HumanRPGObject.AILevelMask = 0;
			if (humAdap.HumanRPGObject.MaxSterngth > 10)
			{
				humAdap.HumanRPGObject.AILevelMask++;
				humAdap.HumanRPGObject.AILevelMask += 8;
			}
			if (humAdap.HumanRPGObject.MaxSterngth > 11)
			{
				humAdap.HumanRPGObject.AILevelMask += 4;
			}
			if (humAdap.HumanRPGObject.MaxSterngth > 14)
			{
				humAdap.HumanRPGObject.AILevelMask += 2;
			}

			var interactObj = InteractiveObject.Get(humTransf.GetComponentInChildren<TPCController>().transform);
			
			// For the player, the first child named mixamorig:Head that has a Rigidbody gets the
			// Player tag, and the main camera's root is moved to the spawn pose.
			if (humanData.ControlledByPlayer)
			{
				foreach (var iter in  interactObj.ObjTransform.parent.GetComponentsInChildren<Transform>())
				{
					if (iter.name ==  "mixamorig:Head" && iter.GetComponent<Rigidbody>() != null)
					{
						iter.gameObject.tag = "Player";
						break;
					}
				}
				
				if (Camera.main != null)
				{
					Camera.main.transform.root.position = humanData.Position;
					Camera.main.transform.root.rotation = humanData.Orientation;
				}
			}
			return interactObj;
		}

		private static InteractiveObject SpawnWeapon(DZ_RPG_Engine.Weapon weaponData)
		{
			Transform weapTrans = null;
			Transform createdTransform = null;
			// These defaults apply to the melee types; shields override both.
			float weapTrajLength = 40;
			float weapAccuracy = 2;

			// Only these three types pick a prefab, and for any other value createdTransform stays
			// null.
			switch (weaponData.Weapon_Type)
			{
				case WeaponType.oneHand:
					createdTransform = TPCComponentsAsset.Instance.OneHandMeeleWeapons[weaponData.Appearance];
					weapAccuracy = 1.5f;
					break;
				case WeaponType.twoHand:
					createdTransform = TPCComponentsAsset.Instance.TwoHandMeeleWeapons[weaponData.Appearance];
					weapAccuracy = 1.5f;
					break;
				case WeaponType.shield:
					createdTransform = TPCComponentsAsset.Instance.Shields[weaponData.Appearance];
					// Shields use their Mass as the accuracy value and a longer trajectory length
					// of 90.
					weapAccuracy = weaponData.Mass;
					weapTrajLength = 90;
					break;
			}
			
			weapTrans = Object.Instantiate(createdTransform, weaponData.Position, weaponData.Orientation);

			// The prefab must already carry an InteractiveObjectDestroyer. The MeleeWeapon stats
			// come from the RPG weapon's Length and Mass through MathFunctions.
			weapTrans.GetComponent<InteractiveObjectDestroyer>().IntrObject = new MeleeWeapon(
				MathFunctions.WeaponAttackDistance(weaponData.Length) , MathFunctions.WeaponAttackPower( weaponData.Length,weaponData.Mass), 
				MathFunctions.WeaponAttackDuration( weaponData.Mass), MathFunctions.WeaponAttackDelay( weaponData.Mass), 
				weapTrajLength, weapAccuracy,weapTrans, 0f);

			weapTrans.gameObject.AddComponent<RPGGOContainer>().RpgGameObject = weaponData;
		
			return TPC_Controller.DZInteractiveObject.InteractiveObject.Get(weapTrans);
		}
	}
}
