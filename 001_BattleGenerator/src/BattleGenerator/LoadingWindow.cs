using UnityEngine;

namespace BattleGenerator
{
		public class LoadingWindow {

		public static void Show()
		{
			GameObject go = Resources.Load<GameObject>("loadingWindowPrefub") as GameObject;
			if(go != null)
				GameObject.Instantiate<GameObject>(go);

		}
	}
}
