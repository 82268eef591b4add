/*
 * Shows the health of whatever the player's UserController is looking at. The controller is found
 * once the player transform exists. The listed images are shown only while the look target is a
 * registered human.
 */
using TPC_Controller;
using UnityEngine;
using UnityEngine.UI;

namespace AdapterRPGtoTPC
{
    public class TargetHealthBar : MonoBehaviour
    {
        private Image _image;
        private UserController _userController;
        [SerializeField] private Image[] _imagesHideble = new Image[0];

        // Use this for initialization
        void Start()
        {
            _image = GetComponent<Image>();
        }
        public float MinBarValue = 0.05f;
        // Update is called once per frame
        void Update()
        {
            // The frame that finds the controller returns early, so the bar first updates on the
            // next frame.
            if (_userController == null)
            {
                if (TPCStaticActionListner.TPCTransform != null)
                {
                    _userController = TPCStaticActionListner.TPCTransform.GetComponent<UserController>();
                }

                return;
            }

            var lookTarget = _userController.LookTarget;

            var humanRpg = RPGGOTransformsManager.GetRPGGO(lookTarget) as DZ_RPG_Engine.HumanCharacter;

            // With no human target, the fill keeps its last value and only the hideable images are
            // turned off.
            if (humanRpg != null)
            {
                _image.fillAmount = humanRpg.CurrentHealth / humanRpg.MaxHealth;
                // Keeps a nearly dead target's bar visible: with the default 0.05, a target at 2
                // of 100 health still shows 0.05.
                if (_image.fillAmount < MinBarValue)
                    _image.fillAmount = MinBarValue;
            }

            foreach (var iter in _imagesHideble)
            {
                iter.enabled = (humanRpg != null);
            }
        }
    }
}
