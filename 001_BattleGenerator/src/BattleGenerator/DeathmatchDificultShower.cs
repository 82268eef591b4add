/*
 * Writes the localized name of the Deathmatch difficulty into this object's Text, reading the
 * static DeathMatchSettings.DifficultMultiplier once in Start and again whenever Show is called.
 */
using UnityEngine;
using UnityEngine.UI;
using DZ_RPG_Engine;

namespace BattleGenerator
{
	/// <summary>
	/// Показывает выбранную сложность Deathmatch.
	/// </summary>
	public class DeathmatchDificultShower : MonoBehaviour
	{
		private Text _text;

		private void Start()
		{
			_text = GetComponent<Text>();
			Show();
		}

		private void Update()
		{				
			
		}
			
		public void Show()
		{
			// A value outside 1..3 leaves the text unchanged.
			switch (DeathMatchSettings.DifficultMultiplier)
			{
				case 1:
					_text.text = XLocalization.Get("difficultLow");
					break;
				case 2:
					_text.text = XLocalization.Get("difficultMedium");
					break;
				case 3:
					_text.text = XLocalization.Get("difficultHeight");
					break;
			}
		}
	}
}
