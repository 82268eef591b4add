/*
 * Runs the end-of-battle UI. Start subscribes to the battle generator's finish event. On finish it
 * slows time with a 0.3 time-scale limit and, one second later by Invoke, opens the victory or
 * death panel and hides configured objects. Either outcome may offer to lower graphics quality
 * after poor frame rates in match modes, and a win may also show the rate-app dialog. TogglePause
 * opens or destroys the pause panel until the battle has ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameEndController : MonoBehaviour
{
    [SerializeField]
    private Transform _vctrPanelPrefub;

    [SerializeField]
    private Transform _deadPanelPrefub;

    [SerializeField]
    private Transform _pausePanelPrefub;
    private Transform _pausePanel;


    [SerializeField]
    private GameObject[] _hideOnEnd = new GameObject[0];

    public GameObject RateAppDialogPrefab;

    private DZ_RPG_Engine.HumanCharacter _userChar;

    private bool _isGameEnded = false;

    private DZTimeScale.TimeScaleLimit _scaleLimit;

    /// <summary>
    /// Static, so the quality prompt appears at most once per application run.
    /// </summary>
    private static bool _fpsChecked;

    private void Start()
    {
        BattleGenerator.StaticBattleGenerator.OnFinish += OnFinish;
    } 

    public void TogglePause()
    {
        if (_isGameEnded) return;
        if (_pausePanel == null)
        {
            _pausePanel = Instantiate(_pausePanelPrefub, this.transform, false);
        }
        else
        {
            Destroy(_pausePanel.gameObject);
        }
    }

    /// <summary>
    /// Unsubscribes itself, so a repeated finish report is ignored; _isGameEnded also blocks the
    /// pause panel from here on.
    /// </summary>
    private void OnFinish(BattleGenerator.BattleResult result)
    {
        _isGameEnded = true;
        _scaleLimit = new DZTimeScale.TimeScaleLimit(0.3f);
        DZTimeScale.TimeScaleManager.Add(_scaleLimit);

        if(result.IsPlayerAlive)
        {
            Invoke("Win",1f);
        }
        else
        {
            Invoke("Dead",1f);
        }
        BattleGenerator.StaticBattleGenerator.OnFinish -= OnFinish;
    }

    /// <summary>
    /// Lifts the slow-motion limit added in OnFinish, and drops the subscription in case the battle
    /// never finished.
    /// </summary>
    private void OnDestroy()
    {
        DZTimeScale.TimeScaleManager.Remove(_scaleLimit);
        BattleGenerator.StaticBattleGenerator.OnFinish -= OnFinish;
    }

    private void Win()
    {
        Instantiate(_vctrPanelPrefub, this.transform, false);

        foreach (var go in _hideOnEnd)
        {
            go.SetActive(false);
        }

        CheckTooHighQuality();
        ShowRateAppIfNeeded();
    }

    private void Dead()
    {
        Instantiate(_deadPanelPrefub, this.transform, false);

        foreach (var go in _hideOnEnd)
        {
            go.SetActive(false);
        }

        CheckTooHighQuality();
    }

    /// <summary>
    /// Acts only in command-match and death-match battles, above quality level 0, when FPS data is
    /// available and no prompt has been shown yet. It prompts only when SecondMinFps is under 18
    /// and AverageFps is under 22, so 15 and 25 does not prompt. Agreeing lowers the saved quality
    /// by one level and applies it.
    /// </summary>
    private static void CheckTooHighQuality()
    {
        if (!(BattleGenerator.StaticBattleGenerator.LastResult.StartParams is BattleGenerator.BattleSPCommandMatch)
            && !(BattleGenerator.StaticBattleGenerator.LastResult.StartParams is BattleGenerator.BattleSPDeathMatch))
            return;

        if (QualitySettings.GetQualityLevel() == 0 || !FpsWatcher.Availible || _fpsChecked)
            return;

        if (FpsWatcher.SecondMinFps < 18 && FpsWatcher.AverageFps < 22)
        {
            _fpsChecked = true;
            MessagesManager.ShowDialog(XLocalization.Get("qualityLowerTitle"), XLocalization.Get("qualityLowerText"), XLocalization.Get("confirm"), XLocalization.Get("cancel"), (agreed) =>
            {
                if (agreed)
                {
                    QualitySettingsParam.SavedQualitySetting--;
                    QualitySettings.SetQualityLevel(QualitySettingsParam.SavedQualitySetting);
                }
            });
        }
    }

    /// <summary>
    /// Skipped once AppRated is set; otherwise shown when CurrentProgress equals either remote
    /// value, 14 or 20 by default.
    /// </summary>
    private void ShowRateAppIfNeeded()
    {
        if (PlayerPrefs.GetInt("AppRated", 0) == 1)
            return;

        var show = (GameData.GetGameData().CurrentProgress == RemoteSettings.GetInt("RateAppBattle1", 14) ||
            GameData.GetGameData().CurrentProgress == RemoteSettings.GetInt("RateAppBattle2", 20));

        if (show)
            Instantiate(RateAppDialogPrefab);
    }
}
