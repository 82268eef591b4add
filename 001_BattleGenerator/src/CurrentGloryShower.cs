using UnityEngine;
using UnityEngine.UI;

public class CurrentGloryShower : MonoBehaviour
{
    private static int _currentGold = 0;

    private int _targetGold;

    private Text txt;

    private void OnEnable()
    {
        txt = GetComponent<Text>();
        txt.text = _currentGold.ToString();
        _targetGold = GameData.GetGameData().CurrentProgress;
        GameData.OnRaitingChanged += SetGold;
    }

    private void OnDisable()
    {
        GameData.OnRaitingChanged -= SetGold;
    }

    private void SetGold(int gold)
    {
        _targetGold = gold;
    }

    private void FixedUpdate()
    {
        if (_currentGold != _targetGold)
        {
            int difDelta = _targetGold - _currentGold;
            int usedDelta = (int)(difDelta * Time.fixedDeltaTime * 2f);
            if (usedDelta == 0) usedDelta = difDelta;
            _currentGold += usedDelta;
            txt.text = _currentGold.ToString();
        }
    }
}
