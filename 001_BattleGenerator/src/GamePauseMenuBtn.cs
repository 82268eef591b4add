/*
 * Handles release of the pause menu's main-menu button. With no battle parameters it goes straight
 * to the main menu. In a battle with positive GameProgress it logs an event and leaves. Otherwise
 * it hides and shows the configured UI elements instead of leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePauseMenuBtn : MonoBehaviour, IPointerUpHandler
{
    [SerializeField]
    private GameObject[] _hideElements = new GameObject[0];

    [SerializeField]
    private GameObject[] _showElements = new GameObject[0];

    public void OnPointerUp(PointerEventData eventData)
    {
        // For case, when user starts main scene, open load menu and go back
        if (BattleGenerator.StaticBattleGenerator.CurrentBattleParams == null)
        {
            SceneSwitcher.SwitchScene(Scene.MainMenu);
        }
        else
        if (BattleGenerator.StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress > 0)
        {
            OnUpStoryLogic();
        }
        else
        {
            OnUpDeathMatchLogic();
        }
    }

    private void OnUpStoryLogic()
    {
        // The event number is one past CurrentProgress, so progress 4 sends Menu_Story_5.
        string eventName = "Menu_Story_" + (GameData.GetGameData().CurrentProgress + 1);
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);
        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }

    private void OnUpDeathMatchLogic()
    {
        foreach (var go in _hideElements)
        {
            go.SetActive(false);
        }

        foreach (var go in _showElements)
        {
            go.SetActive(true);
        }
    }
}
