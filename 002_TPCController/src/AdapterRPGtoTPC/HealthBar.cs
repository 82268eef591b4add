using DZ_RPG_Engine;
using TPC_Controller;
using UnityEngine;
using UnityEngine.UI;

namespace AdapterRPGtoTPC {
	public class HealthBar : MonoBehaviour {

		private Image _image;

		// Use this for initialization
		void Start () {
			_image = GetComponent<Image>();
		}
	
		// Update is called once per frame
		void Update ()
		{
			var human = RPGGOTransformsManager.GetRPGGO(TPCStaticActionListner.TPCTransform) as HumanCharacter;
			if (human != null)
				_image.fillAmount = human.CurrentHealth / human.MaxHealth;
		}
	}
}
