/*
 * Shows an image while the static IsAvalible flag is true and hides it after a short delay once
 * the flag turns false. Each frame it also copies the MobileJoystick's unclamped position into a
 * static field. Availability, the delay and the joystick position are static, so every instance
 * shares them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TPC_Controller.UI
{
    public class KickActivator : MonoBehaviour
    {
        private static float _prevTimeSetAvalible;
        private static float _delayForShowImage;

        [SerializeField]
        private Image _image;

        public static Vector2 CurrentJoystickPositionUnclamped;

        public static bool IsAvalible
        {
            get { return _isAvalible; }
            set
            {
                if (_isAvalible == value) return;

                // Turning false in a later frame than the last change starts a 0.5 s delay. True
                // then false within one frame (same Time.time) starts no delay, so the image hides
                // on the next Update.
                if (!value && _prevTimeSetAvalible != Time.time)
                {
                    _delayForShowImage = 0.5f;
                }
                _prevTimeSetAvalible = Time.time;

                _isAvalible = value;
            }
        }
        private static bool _isAvalible = false;

        private MobileJoystick joystick;
        
        private void Start()
        {
            joystick = GetComponent<MobileJoystick>();
        }

        private void Update()
        {
            if (joystick != null)
                CurrentJoystickPositionUnclamped = joystick.CurrentJoystickPositionUnclamped;
            
            if (_image == null) return; 

            if (IsAvalible)
            {
                _image.enabled = true;
            }
            else
            {
                // Counts the delay down by frame time and keeps the image shown until it reaches
                // zero; from 0.5 at about 60 fps this takes roughly 30 frames.
                if (_delayForShowImage > 0)
                {
                    _delayForShowImage -= Time.deltaTime;

                    return;
                }

                _image.enabled = false;
            }

        }
    }
}
