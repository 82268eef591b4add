/*
 * Registers a weapon placed in the scene with the RPG registry: Start creates an RPG Weapon from
 * the transform's pose and the serialized type and power, and OnDestroy unregisters it.
 */
using System.Collections.Generic;
using DZ_RPG_Engine;
using UnityEngine;

namespace AdapterRPGtoTPC {
	public class WeaponAdapter : MonoBehaviour
	{
		private Weapon _weaponRPGObject;
	
		[SerializeField] private float power = 1;
		[SerializeField] private WeaponType _weaponType;
	

		void Start () {
			_weaponRPGObject = new Weapon(transform.position, transform.rotation, _weaponType, 0, power, 1);
			RPGGOTransformsManager.Add(transform, _weaponRPGObject);
		}

		private void OnDestroy()
		{
			RPGGOTransformsManager.Remove(transform);
		}
	}
}
