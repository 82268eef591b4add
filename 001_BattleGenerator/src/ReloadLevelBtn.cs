/*
 * Wires the Button on this object so that a click returns to the main menu through SceneSwitcher.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReloadLevelBtn : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }
}
