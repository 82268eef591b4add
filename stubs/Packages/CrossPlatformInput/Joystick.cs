// Stand-in for Unity Standard Assets' CrossPlatformInput Joystick (not its code): the game only
// finds it on a button and sets its MovementRange (ButtonBlock), so it holds that setting.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class Joystick : MonoBehaviour
    {
        public int MovementRange = 100;
    }
}
