/*
 * Holds one static map from Unity transforms to RPG engine objects, which adapters, spawners and
 * UI use to find the RPG data behind a scene object and back.
 */
using System.Collections.Generic;
using DZ_RPG_Engine;
using UnityEngine;

namespace AdapterRPGtoTPC {
	public class RPGGOTransformsManager {
		private static Dictionary<Transform, RPGGameObject> _registeredRpgGOs = new Dictionary<Transform, RPGGameObject>();

		public static RPGGameObject[] GetAllRPG()
		{
			RPGGameObject[] res = new RPGGameObject[_registeredRpgGOs.Values.Count];
			_registeredRpgGOs.Values.CopyTo(res, 0);
			return res;
		}
		/// <summary>
		/// Adding a transform that is already registered replaces its object instead of throwing.
		/// </summary>
		public static void Add(Transform  transform, RPGGameObject rpgGameObject)
		{
			if (_registeredRpgGOs.ContainsKey(transform))
			{
				_registeredRpgGOs[transform] = rpgGameObject;
				return;
			}
			_registeredRpgGOs.Add(transform, rpgGameObject);
		}

		public static void Remove(Transform transform)
		{
			_registeredRpgGOs.Remove(transform);
		}

		/// <summary>
		/// Returns null for a null or unregistered transform; the explicit null check matters
		/// because a Dictionary lookup throws on a null key.
		/// </summary>
		public static RPGGameObject GetRPGGO(Transform transform)
		{
			if (transform == null)
				return null;
			RPGGameObject res;
			if (_registeredRpgGOs.TryGetValue(transform, out res))
			{
				return res;
			}

			return null;
		}

		public static bool TryGetRPGGO(Transform transform, out RPGGameObject rpgGameObject)
		{
			if (_registeredRpgGOs.TryGetValue(transform, out rpgGameObject))
			{
				return true;
			}
		
			return false;
		}

		/// <summary>
		/// Linear scan by reference equality that returns the first matching key or null, so its
		/// cost grows with the registry size.
		/// </summary>
		public static Transform GetTransform(RPGGameObject rpgObject)
		{
			foreach (var iter in _registeredRpgGOs)
			{
				if (iter.Value == rpgObject)
				{
					return iter.Key;
				}
			}

			return null;
		}
	}
}
