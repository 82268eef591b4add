/*
 * Uses the same ten-press gesture as the gold grant: ten presses, each within 1.5 seconds of the
 * last, with the tenth held for over a second. Game progress then rises by one and the data is
 * saved.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BattleGenerator;

public class AddProgressForSomeClicks : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    private int _clicksCounter = 0;
    private float _clickPushingCompliteTime;
    private float _clicksResetTime = 1.5f;
    private float _timeLastPushing = 1f;
    
    
    // Update is called once per frame
    void Update()
    {
        if (_clicksCounter == 10 && Time.time > _clickPushingCompliteTime)
        {
            _clicksCounter = 0;
            TournamentAdapterStatic.IncreaseGameProgress(1);
            GameData.GetGameData().Save();
            // Deactivating and reactivating the object runs OnDisable and OnEnable again on it and
            // its children after the progress change.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_clicksCounter == 10)
        {
            _clicksCounter = 0;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _clicksCounter++;
        _clickPushingCompliteTime = Time.time + _timeLastPushing;
        CancelInvoke("Reset");
        Invoke("Reset", _clicksResetTime);
    }

    void Reset()
    {
        _clicksCounter = 0;
    }
}
