/*
 * Spawns the info panel prefab under the scene object named mainWindow, which must exist.
 */
using UnityEngine;

public class InfoPanelButton : MonoBehaviour
{
    [SerializeField] private GameObject _infoPanelPrefab;

    public void ShowInfoPanel()
    {
        Transform backround = GameObject.Find("mainWindow").transform;

        Instantiate(_infoPanelPrefab, backround);
    }
}
