/*
 * Each fixed step, yaws this transform around its own up axis. With no look target, it turns by
 * mouse X plus a joystick horizontal axis that has a dead zone and is scaled by sensitivity. With
 * a look target, it turns toward the target. The player's UserController is found lazily through
 * TPCStaticActionListner.
 */
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace TPC_Controller
{
    public class CameraTurner : MonoBehaviour {

        public float Sensitivity { get; set; }
        private bool _alwaysLookForward;
        private const string _mouseHorizontalInput = "Mouse X";
        private const string _joystickHorizontalInput = "Horizontal";
        private UserController _userController;

        void Start ()
        {
            Sensitivity = PlayerPrefs.GetFloat("_sensitivity", 1);
        }

        private void FixedUpdate()
        {
            if (_userController==null)
            {
                if (TPCStaticActionListner.TPCHuman !=null)
                {
                    _userController = TPCStaticActionListner.TPCHuman.ObjTransform.GetComponent<UserController>();
                }
                return;
            }

            if (_userController.LookTarget == null)
            {
                float rotateAxis = CrossPlatformInputManager.GetAxis(_joystickHorizontalInput);
                // Joystick input at or below 0.4 in magnitude is ignored.
                if (Mathf.Abs(rotateAxis)<=0.4f)
                {
                    rotateAxis = 0;
                }
                rotateAxis *= Sensitivity;

                // Turns at 180 degrees per second per unit of combined input; the mouse axis is
                // not scaled by Sensitivity.
                transform.Rotate(transform.up, (CrossPlatformInputManager.GetAxis(_mouseHorizontalInput) + rotateAxis) *180*Time.fixedDeltaTime);
            }
            else
            {
                // The turn rate follows the target direction's local x. A target straight to the
                // side (x = 1) turns 180 degrees per second, slowing as it comes ahead.
                transform.Rotate(transform.up, transform.InverseTransformVector((_userController.LookTarget.position - _userController.transform.position).normalized).x * 180 * Time.fixedDeltaTime);
            }
        }
    }

}
