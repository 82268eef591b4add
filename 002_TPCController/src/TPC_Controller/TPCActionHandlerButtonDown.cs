/*
 * Starts its action only on the frame the named CrossPlatformInputManager button goes down, rather
 * than every Update as the base does. UserController uses it for inputJump with the "Jump" button.
 */
using System;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine;
using TPC_Controller.DZInteractiveObject;

namespace TPC_Controller
{
    public class TPCActionHandlerButtonDown : TPCActionUserHandlerAbstract
    {
        private string _buttonName = string.Empty;

        public TPCActionHandlerButtonDown(TPCAbstractAction action, UserControllerData data, string buttonName)
            : base(action, data)
        {
            _buttonName = buttonName;
        }

        public override void Update(float deltaTime)
        {
            if (CrossPlatformInputManager.GetButtonDown(_buttonName))
            {
                Action.StartAction(null);
            }
        }
    }
}
