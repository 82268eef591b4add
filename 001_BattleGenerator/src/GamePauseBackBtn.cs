/*
 * Closes the pause panel by calling TogglePause on the scene's GameEndController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePauseBackBtn : MonoBehaviour
{
    public void Back()
    {
        FindObjectOfType<GameEndController>().TogglePause();
    }
}
