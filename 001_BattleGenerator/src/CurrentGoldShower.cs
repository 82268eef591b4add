/*
 * Keeps every enabled gold label showing the same animated count, which eases toward the amount
 * from GameData.OnGoldChanged. The displayed count and the list of labels are static and shared.
 * Frozen pauses the animation without losing the target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CurrentGoldShower : MonoBehaviour
{
    public static bool Frozen;

    /// <summary>
    /// -1 marks that the count has not been read yet. The first label to enable takes CurrentGold
    /// directly, so it does not count up from zero.
    /// </summary>
    private static int _currentGold = -1;
    private static List<Text> _textes = new List<Text>();

    private int _targetGold;

    private void OnEnable()
    {
        _textes.Add(GetComponent<Text>());       
        if (_currentGold < 0) _currentGold = GameData.GetGameData().CurrentGold;
        UpdateTextFields(_currentGold);
        _targetGold = GameData.GetGameData().CurrentGold;
        GameData.OnGoldChanged += SetGold;


    }

    private void OnDisable()
    {
        GameData.OnGoldChanged -= SetGold;
        _textes.Remove(GetComponent<Text>());
    }

    private void SetGold(int gold)
    {
        _targetGold = gold;       
    }

    /// <summary>
    /// Each enabled instance advances the shared count in its own FixedUpdate, so with two labels
    /// the count moves twice per physics step. The easing follows the same rule as the glory
    /// counter: twice fixedDeltaTime of the gap, or the whole gap once that truncates to 0.
    /// </summary>
    private void FixedUpdate()
    {
        if (_currentGold != _targetGold && !Frozen)
        {
            int difDelta = _targetGold - _currentGold;
            int usedDelta = (int)(difDelta * Time.fixedDeltaTime * 2f);
            if (usedDelta == 0) usedDelta = difDelta;
            _currentGold += usedDelta;
            UpdateTextFields(_currentGold);
        }
    }

    private void UpdateTextFields(int vol) {
        foreach (Text t in _textes)
        {
            t.text = vol.ToString();
        }
    }
}
