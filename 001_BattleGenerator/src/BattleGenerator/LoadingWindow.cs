/*
 * Instantiates the loadingWindowPrefub prefab from Resources; a missing asset is silently skipped.
 */
using UnityEngine;

namespace BattleGenerator
{
		public class LoadingWindow {

		public static void Show()
		{
			GameObject go = Resources.Load<GameObject>("loadingWindowPrefub");
			if(go != null)
				GameObject.Instantiate<GameObject>(go);

		}
	}
}
