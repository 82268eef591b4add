using UnityEngine;
using UnityEngine.EventSystems;
using TPC_Controller;

// Allows the user to rotate the character with mouse drags over the screen.
public class MainCharacterRotater : MonoBehaviour
{
    /// <summary>
    ///  The character being rotated by the player.
    /// </summary> 
    private Transform _character;

    /// <summary>
    ///  Flag to indicate if the mouse is currently pressed down.
    /// </summary> 
    private bool _mouseDown = false;

    /// <summary>
    ///  Value to control the speed of slowdown after the rotation is released.
    /// </summary> 
    public float RotationSpeed = 0.2f;

    /// <summary>
    ///  Value to control the speed when the character rotates back to facing its default directon.
    /// </summary> 
    public float AutoRotationSpeed = 3.0f;

    private float _lastMouseX = 0;

    // Update is called once per frame
    void Update()
    {
        // Wait until we have spawned the character.  With procedural generation this can sometimes happen after a frame or two.
        if (_character == null)
        {
            _character = TPCStaticActionListner.TPCHuman.ObjTransform;
            return;
        }

        // While the mouse is pressed down:
        // Measure how much the mouse has moved and rotate the character a tiny amount.
        if (_mouseDown)
        {
            float movement = Input.mousePosition.x - _lastMouseX;
            _character.Rotate(Vector3.up, -movement * RotationSpeed);

            _lastMouseX = Input.mousePosition.x;

            // Stop rotating when the mouse is unpressed.
            if (Input.GetMouseButtonUp(0))
            {
                _mouseDown = false;
            }
        }
        else
        {
            // When not rotating, start rotating the character back toward it's default facing.
            if (AutoRotationSpeed > 0.0f)
            {
                _character.rotation = Quaternion.Slerp(_character.rotation, Quaternion.identity, Time.deltaTime * AutoRotationSpeed);
            }

            // If the user clicked on the screen, start rotating.
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                _mouseDown = true;
                _lastMouseX = Input.mousePosition.x;
            }
        }
    }
}
