/*
 * Sends an analytics event on pointer release, named from the current battle's result handler;
 * with no battle parameters nothing is sent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BattleGenerator;

// event "Menu_DM_low"
// event "Menu_DM_medium"
// event "Menu_DM_high" 
// event "Menu_Story_1" - "Menu_Story_21"
public class AnalyticEventMenuFromPause : MonoBehaviour, IPointerUpHandler
{
	public void OnPointerUp (PointerEventData eventData)
	{
		string eventName = "Menu_DM_low";
		if(StaticBattleGenerator.CurrentBattleParams == null) return;

		if(StaticBattleGenerator.CurrentBattleParams.ResultHandler.GameProgress > 0)
		{
			// Progress above zero yields a story event numbered CurrentProgress plus one:
			// CurrentProgress 4 sends "Menu_Story_5".
			eventName = "Menu_Story_" + (GameData.GetGameData().CurrentProgress + 1) ;
		}
		else
		{
			// Any other difficulty keeps "Menu_DM_low".
			switch(StaticBattleGenerator.CurrentBattleParams.ResultHandler.Difficulty)
			{
				case(1):
					eventName = "Menu_DM_low";
					break;
				case(2):
					eventName = "Menu_DM_medium";
					break;
				case(3):
					eventName = "Menu_DM_high";
					break;
			}
		}

		MediatorUnityAnalytics.SendEvent(eventName, AnalyticEventOnBtnUp.dictionryForAnalityc);
	}
}
