/*
 * Keeps the static transform-to-RPG-object registry in step with one scene object: assigning
 * RpgGameObject re-registers this transform under the new value, and destroying the object
 * unregisters it.
 */
using System.Collections.Generic;
using DZ_RPG_Engine;
using UnityEngine;

namespace AdapterRPGtoTPC {
	public class RPGGOContainer : MonoBehaviour {
		private RPGGameObject _rpgGameObject;
		public RPGGameObject RpgGameObject
		{
			get => _rpgGameObject;
			set
			{
				// The old entry is removed before any new one is added, so assigning null leaves
				// nothing registered for this transform.
				if (null != _rpgGameObject)
				{
					RPGGOTransformsManager.Remove(transform);
				}
				this._rpgGameObject = value;
				if (null != _rpgGameObject)
				{
					RPGGOTransformsManager.Add(transform, _rpgGameObject);
				}
			}
		}

		private void OnDestroy()
		{
			if (null != _rpgGameObject)
			{
				RPGGOTransformsManager.Remove(transform);
			}
		}
	}
}
