/*
 * Switches the on-screen controls between a fighting set and a free-moving set. Each frame the
 * mode is moving when the user has no look target and fighting when it has one. Only a change of
 * mode rebuilds the panels. The UserController is looked up from the listener's TPCHuman on first
 * need.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace TPC_Controller.UI
{
    public class ControlerPanelsManager : MonoBehaviour
    {
        private UserController _user;
        [SerializeField]
        private GameObject[] _fightingElements = new GameObject[0];
        [SerializeField]
        private GameObject[] _freeMovingElements = new GameObject[0];

        private enum ControllerMode
        {
            none,
            fighting,
            moving
        }

        /// <summary>
        /// Starts at none, so the first frame that has a user always differs and triggers
        /// RecalcPanels.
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

        private void Start()
        {
        }

        private void Update()
        {
            if (_user == null)
            {
                if (TPCStaticActionListner.TPCHuman != null)
                    _user = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<UserController>();

                // The frame that finds the user skips the mode check, which runs from the next
                // frame on.
                return; 
            }

            if (_user.LookTarget == null)
                CurrentMode = ControllerMode.moving;
            else
                CurrentMode = ControllerMode.fighting;
        }

        private void RecalcPanels()
        {
            // The order is: disable the outgoing set, clear the axis, then enable the incoming
            // set. The axis is therefore removed after the old elements stop and before the new
            // ones start.
            if (CurrentMode == ControllerMode.moving)
            {
                foreach (GameObject go in _fightingElements)
                    go.SetActive(false);

                ClearAxises();

                foreach (GameObject go in _freeMovingElements)
                    go.SetActive(true);
            }
            else
            {
                foreach (GameObject go in _freeMovingElements)
                    go.SetActive(false);

                ClearAxises();

                foreach (GameObject go in _fightingElements)
                    go.SetActive(true);
            }
        }

        private void ClearAxises()
        {
            // Unregisters the "Mouse X" virtual axis only if it is registered, so a switch works
            // whether or not an element created it.
            if (CrossPlatformInputManager.AxisExists("Mouse X"))
                CrossPlatformInputManager.UnRegisterVirtualAxis("Mouse X");
        }
    }
}
