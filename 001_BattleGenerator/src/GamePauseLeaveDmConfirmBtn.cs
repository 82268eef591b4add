/*
 * Confirms leaving a death match: it deducts the current bet from gold (floored at zero), saves,
 * sends an analytics event named after the battle difficulty and loads the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePauseLeaveDmConfirmBtn : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        GameData.GetGameData().CurrentGold -= BattleGenerator.DeathMatchSettings.CurrentBet;

        if (GameData.GetGameData().CurrentGold < 0)
            GameData.GetGameData().CurrentGold = 0;

        GameData.GetGameData().Save();

        // Any difficulty other than 1 to 3 keeps the low event name.
        string eventName = "Menu_DM_low";
        switch (BattleGenerator.StaticBattleGenerator.CurrentBattleParams.ResultHandler.Difficulty)
        {
            case 1:
                eventName = "Menu_DM_low";
                break;
            case 2:
                eventName = "Menu_DM_medium";
                break;
            case 3:
                eventName = "Menu_DM_high";
                break;
        }
        MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);

        SceneSwitcher.SwitchScene(Scene.MainMenu);
    }
}
