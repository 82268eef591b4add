/*
 * On click, sets whether the in-app panel shows the gold deficit message, then instantiates the
 * panel prefab.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenInAppsPanelButton : MonoBehaviour, IPointerClickHandler
{
    public Transform Prefub;
    public bool ShowDeficit;

    public void OnPointerClick(PointerEventData eventData)
    {
        InAppsManager.showDificitGoldMessage = ShowDeficit;
        Instantiate(Prefub);
    }
}
