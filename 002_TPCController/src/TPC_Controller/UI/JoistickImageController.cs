/*
 * Swaps the joystick's sprite to match the control mode. Each frame the mode is moving when there
 * is no look target. Otherwise it is blockEnable or blockDisable, depending on whether the human
 * offers BlockStart. A mode change sets MovingSprite or BlockSprite. The UserController is looked
 * up from the listener's TPCHuman on first need.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TPC_Controller.UI
{
    public class JoistickImageController : MonoBehaviour
    {
        public Sprite MovingSprite;
        public Sprite BlockSprite;

        private Image _imageComponent;
        private enum ControllerMode
        {
            none,
            blockEnable,
            blockDisable,
            moving
        }

        /// <summary>
        /// Starts at none, which Update never sets, so the first frame with a user always applies a
        /// sprite.
        /// </summary>
        private ControllerMode _currentMode;
        private ControllerMode CurrentMode
        {
            get { return _currentMode; }
            set
            {
                if (_currentMode != value)
                {
                    _currentMode = value;
                    RecalcPanels();
                }
                _currentMode = value;
            }
        }

        private UserController _user;

        private void Start()
        {
            // Fetched in Start, which Unity runs before the first Update, so RecalcPanels can use
            // it.
            _imageComponent = GetComponent<Image>();
        }

        private void Update()
        {
        
            if (_user == null)
            {
                if (TPCStaticActionListner.TPCHuman != null)
                    _user = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<UserController>();

                // On the frame that finds the user, Update returns before setting a mode; the
                // sprite changes from the next frame.
                return; 
            }

            if (_user.LookTarget == null)
                CurrentMode = ControllerMode.moving;
            else
            {
                // A missing human counts as blockEnable.
                if (TPCStaticActionListner.TPCHuman == null || TPCStaticActionListner.TPCHuman.Actions.Attacks.BlockStart != null)
                    CurrentMode = ControllerMode.blockEnable;
                else
                    CurrentMode = ControllerMode.blockDisable;
            }
        }

        private void RecalcPanels()
        {
            switch (CurrentMode)
            {
                case ControllerMode.moving:
                    _imageComponent.sprite = MovingSprite;
                    break;
                case ControllerMode.blockEnable:
                // Both block modes show BlockSprite, so switching between them assigns the same
                // sprite again.
                case ControllerMode.blockDisable:
                    _imageComponent.sprite = BlockSprite;
                    break;
            }
        }
    }
}
