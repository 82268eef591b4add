/*
 * Grants 10,000 gold and saves after ten presses on this element, each within 1.5 seconds of the
 * last, with the tenth held down for over one second. Pointer events count the presses and Update
 * checks the hold.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class AddGoldForSomeClicks : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    private int _clicksCounter = 0;
    private float _clickPushingCompliteTime;
    private float _clicksResetTime = 1.5f;
    private float _timeLastPushing = 1f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (_clicksCounter == 10 && Time.time > _clickPushingCompliteTime)
        {
            _clicksCounter = 0;
            GameData.GetGameData().CurrentGold += 10000;
            GameData.GetGameData().Save();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the tenth press before Update pays out clears the count, so a quick tenth tap
        // grants nothing.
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
        Debug.Log(_clicksCounter);
    }

    void Reset()
    {
        _clicksCounter = 0;
    }
}
