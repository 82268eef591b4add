/*
 * Draws the player's endurance as two fills: the current value and a prediction that includes
 * endurance being accumulated. The human is looked up each frame until the player transform is
 * registered.
 */
using TPC_Controller;
using UnityEngine;
using UnityEngine.UI;

namespace AdapterRPGtoTPC {
	public class StaminaBar : MonoBehaviour {

		public Image ImageNormal;
		public Image ImagePrediction;

		private DZ_RPG_Engine.HumanCharacter _human;
		
		private float _lastEndurance;

		private float _lastEndurAcc;
		private float _lastUpdateTime;
	
		// Update is called once per frame
		void Update ()
		{
			if (_human == null)
			{
				_human = RPGGOTransformsManager.GetRPGGO(TPCStaticActionListner.TPCTransform) as DZ_RPG_Engine.HumanCharacter;
			}
			else
			{
				// The normal fill is rewritten only when CurrentEndurence changes.
				if (_lastEndurance != _human.CurrentEndurence)
				{ 
					var fillAmount = _human.CurrentEndurence / _human.MaxEndurence;
				
					ImageNormal.fillAmount = fillAmount;
				
					_lastEndurance = _human.CurrentEndurence;
				}
			
				ImagePrediction.fillAmount = GetCurrentPrediction();
			}
		}

		/// <summary>
		/// Each second since EndurAccumulation last changed adds MaxEndurence / 10. That sum,
		/// scaled by 0.9, fills a share of the missing part. With current 50 of 100, accumulation
		/// 20 and one second elapsed: 0.5 + (20 + 10) * 0.9 / 100 * 0.5 = 0.635.
		/// </summary>
		private float GetCurrentPrediction()
		{
			if (_lastEndurAcc != _human.EndurAccumulation)
			{
				_lastUpdateTime = Time.time;
				_lastEndurAcc = _human.EndurAccumulation;
			}

			var resultEndurance = _human.CurrentEndurence / _human.MaxEndurence;

			resultEndurance += ((_human.EndurAccumulation + (Time.time - _lastUpdateTime) * _human.MaxEndurence / 10) * 0.9f) / _human.MaxEndurence *
			                   (1 - resultEndurance);

			return resultEndurance;
		}
	}
}
