/*
 * Sends a named analytics event, with the shared static parameter dictionary, when the pointer is
 * released over this element. It can disable itself after the first send for the session, or store
 * a PlayerPrefs flag so that every later enable disables it again for this user.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnalyticEventOnBtnUp : MonoBehaviour, IPointerUpHandler
{
    [SerializeField] private bool _oncePerSession;
    [SerializeField] private bool _oncePerUser;
    [SerializeField] private string _eventName = "Open_Story";
    
    public void OnPointerUp(PointerEventData eventData)
    {
        MediatorUnityAnalytics.SendEvent(_eventName, dictionryForAnalityc);
        if (_oncePerSession)
            enabled = false;

        if (_oncePerUser)
        {
            PlayerPrefs.SetInt("AnaliticBlocking" + _eventName, 1);
            enabled = false;
        }
    }

    public static Dictionary<string, object> dictionryForAnalityc = new Dictionary<string, object> { };

    private void OnEnable()
    {
        if (_oncePerUser && PlayerPrefs.GetInt("AnaliticBlocking" + _eventName, 0) == 1)
            enabled = false;
    }
}
