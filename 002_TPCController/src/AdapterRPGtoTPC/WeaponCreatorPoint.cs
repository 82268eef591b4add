/*
 * Spawns one random weapon of the configured type at this point's pose when the scene starts, and
 * draws its facing as a yellow gizmo line.
 */
using DZ_RPG_Engine;
using UnityEngine;

namespace AdapterRPGtoTPC {
	public class WeaponCreatorPoint : MonoBehaviour {

		[SerializeField] private WeaponType _type;
		[SerializeField] private int _numMin;
		[SerializeField] private int _numMax;

		// Use this for initialization
		void Start () {
			var numWeapon = RPGObjectsAsset.Instance.GetWeaponsCount(_type);
			// Nothing spawns unless the asset holds more weapons of this type than _numMin.
			if (numWeapon <= 0 || numWeapon <= _numMin)
				return;

			// Clamps the upper index to the asset: with 5 weapons and _numMax 8, _numMax becomes
			// 4. The + 1 below offsets the exclusive upper bound of integer Random.Range.
			if (numWeapon <= _numMax)
				_numMax = numWeapon - 1;
			if (_numMax < _numMin)
				_numMax = _numMin;

			var weapon = RPGObjectsAsset.Instance.GetWeapon(Random.Range(_numMin, _numMax + 1), _type);
			weapon.Position = transform.position;
			weapon.Orientation = transform.rotation;
			SpawnerRPGObjects.Spawn(weapon);

		}

		void OnDrawGizmos () {
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(transform.position, transform.position + transform.forward);
		}
	}
}
