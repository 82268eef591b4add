/*
 * Shows the rating and counts it up or down toward the latest value from GameData.OnRaitingChanged
 * instead of jumping. The displayed number is static, so a new instance starts from where the last
 * one stopped and animates from there.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentGloryShower : MonoBehaviour
{
    private static int _currentGlory = 0;

    private int _targetGlory;

    private Text txt;

    private void OnEnable()
    {
        txt = GetComponent<Text>();
        txt.text = _currentGlory.ToString();
        _targetGlory = GameData.GetGameData().CurrentProgress;
        GameData.OnRaitingChanged += SetGlory;
    }

    private void OnDisable()
    {
        GameData.OnRaitingChanged -= SetGlory;
    }

    private void SetGlory(int glory)
    {
        _targetGlory = glory;
    }

    private void FixedUpdate()
    {
        if (_currentGlory != _targetGlory)
        {
            int difDelta = _targetGlory - _currentGlory;
            // Each physics step covers twice fixedDeltaTime of the remaining gap. With a 0.02 s
            // step, a gap of 1000 moves by 40. Once the gap is small enough to truncate to 0
            // (under 25 here), it closes in one step.
            int usedDelta = (int)(difDelta * Time.fixedDeltaTime * 2f);
            if (usedDelta == 0) usedDelta = difDelta;
            _currentGlory += usedDelta;
            txt.text = _currentGlory.ToString();
        }
    }
}
