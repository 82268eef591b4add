/*
 * Drives a rewarded-video button that grants gold and then locks for three hours. The cooldown end
 * time is stored in PlayerPrefs as an invariant-culture string; it is loaded in Awake and written
 * again whenever a reward is paid. Every frame, Update works out the button state from internet
 * access, the cooldown and ad readiness, then shows the matching button, lock icon and timer text.
 * Watching the ad runs ShowRewardPanel, which pays gold by arena, saves and restarts the cooldown;
 * OnRewardError opens an error panel chosen by the current state.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class InAppsAdReward : MonoBehaviour
{
    #region Const
    /// <summary>
    /// Cooldown length in hours, added to the current time after each paid reward.
    /// </summary>
    const int timerMaxHours = 3;

    /// <summary>
    /// Exclusive upper bound for the random payout when the arena number matches no case, so the
    /// integer Random.Range returns a value from 10 to 299.
    /// </summary>
    const int maxWinGold = 300;
    #endregion

    #region SerializeableFields
    [SerializeField]
    private Text _timerText, _titleText;
    [SerializeField]
    private GameObject _adRewardCompletePanelPrefab, _adRewardErrorPanelPrefab;
    [SerializeField]
    private Sprite _currentSprite;
    [SerializeField]
    private GameObject _correctButton, _uncorrectButton, _lockIcon;
    #endregion

    #region Fields
    /// <summary>
    /// Starts as NoInternet until the first Update works out the real state.
    /// </summary>
    private AdButtonState _CurrentAdButtonState = AdButtonState.NoInternet;
    /// <summary>
    /// Set in Awake; InAppsAdErrorPanel reads BenchmarkTimer through it.
    /// </summary>
    public static InAppsAdReward Instance;
    private DateTime _benchmarkTimer; //Таймер до конца времени компенсации, сохраняется в PlayerPrefs
    #endregion

    #region Properties
    public AdButtonState CurrentAdButtonState
    {
        get { return _CurrentAdButtonState; }
    }

    public DateTime BenchmarkTimer
    {
        get { return _benchmarkTimer; }
    }
    #endregion

    #region Strings
    [SerializeField]
    private string _rewardTimerID = "RewardTimerID";

    [SerializeField]
    private string _internetErrorTitle = "internetErrorTitle";
    [SerializeField]
    private string _internetErrorDescription = "in-apps-internet-description";

    [SerializeField]
    private string _inAppsAdNotFound = "in-apps-ad-not-found";
    [SerializeField]
    private string _inAppsAdNotFoundDescription = "in-apps-ad-not-found-description";

    [SerializeField]
    private string _inAppsTimerDescription = "in-apps-timer-decsription";
    #endregion

    // Use this for initialization
    void Awake()
    {
        Instance = this;

        // A missing key reads back as an empty string, so on first launch the current time is
        // stored, which means there is no cooldown.
        if (PlayerPrefs.GetString(_rewardTimerID) == string.Empty)
        {
            String date = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            PlayerPrefs.SetString(_rewardTimerID, date);
        }

        // The string is parsed with the same invariant culture it was written with, so the device
        // locale cannot change how the saved date is read back.
        _benchmarkTimer = Convert.ToDateTime(PlayerPrefs.GetString(_rewardTimerID), CultureInfo.InvariantCulture);

        // An end time in the past is set to now, so Update sees the cooldown as over.
        if (_benchmarkTimer < DateTime.Now)
        {
            _benchmarkTimer = DateTime.Now;
            _timerText.text = XLocalization.Get("in-apps-ad-button-free");
        }
    }

    private void OnDisable()
    {
        AdsEventAdapter.ClearEvent();
    }

    void Start()
    {
        // The title shows the same amount that ShowRewardPanel pays for arenas 0 to 3; for any
        // other arena the title is left as it is while the payout is random.
        switch (BattleGenerator.TournamentAdapterStatic.GetCurrentBattle(0).ArenaNum)
        {
            case 0:
            case 1:
                {
                    _titleText.text = "" + 10;
                    break;
                }
            case 2:
                {
                    _titleText.text = "" + 100;
                    break;
                }
            case 3:
                {
                    _titleText.text = "" + 300;
                    break;
                }
        }
    }

    public void ShowRewardVideo()
    {
        // Grants nothing by itself; ShowRewardPanel is passed as the callback that pays the
        // reward.
        AdsEventAdapter.ShowRewardedVideo(ShowRewardPanel, PrilaVo.AdvertisingManager.UnityPlacementIDs.buyMoneyMagazine);
    }

    public void OnRewardError()
    {
        GameObject adErrorPanelGB = Instantiate(_adRewardErrorPanelPrefab, GetComponentInParent<Canvas>().transform);
        InAppsAdErrorPanel inAppsAdErrorPanel = adErrorPanelGB.GetComponent<InAppsAdErrorPanel>();
        // FullActive opens the panel without calling SetAdErrorPanel, so its texts stay as they
        // are in the prefab.
        switch (_CurrentAdButtonState)
        {
            case AdButtonState.NoInternet: inAppsAdErrorPanel.SetAdErrorPanel(_internetErrorTitle, _internetErrorDescription); break;
            // Only the cooldown case passes true, which makes the panel add a live countdown to
            // the description.
            case AdButtonState.TimerActive: inAppsAdErrorPanel.SetAdErrorPanel(_inAppsAdNotFound, _inAppsTimerDescription, true); break;
            case AdButtonState.AdNotFound: inAppsAdErrorPanel.SetAdErrorPanel(_inAppsAdNotFound, _inAppsAdNotFoundDescription); break;
            case AdButtonState.FullActive: break;
        }
    }

    //Показываем панель обновления баланса
    private void ShowRewardPanel()
    {
        // For example, arena 2 pays 100 gold, while arena 5 falls to the default case and pays a
        // random 10 to 299.
        int giveMoney = 0;
        switch (BattleGenerator.TournamentAdapterStatic.GetCurrentBattle(0).ArenaNum)
        {
            case 0:
            case 1:
                {
                    giveMoney = 10;
                    break;
                }
            case 2:
                {
                    giveMoney = 100;
                    break;
                }
            case 3:
                {
                    giveMoney = 300;
                    break;
                }
            default:
                {
                    giveMoney = UnityEngine.Random.Range(10, maxWinGold);
                    break;
                }
        }
        // Saved right away so the granted gold survives a restart.
        GameData.GetGameData().CurrentGold += giveMoney;
        GameData.GetGameData().Save();
        
        MessagesManager.ShowReward(_currentSprite, giveMoney.ToString(), true);

        // The new end time is now plus timerMaxHours, for example a reward at 14:00 locks the
        // button until 17:00; storing it in PlayerPrefs keeps the lock across restarts.
        _benchmarkTimer = DateTime.Now;
        _benchmarkTimer = _benchmarkTimer.AddHours(timerMaxHours);
        String time = _benchmarkTimer.ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString(_rewardTimerID, time);

        //Устанавливаем нотификатор
        NotifyController.SetNotificationStatic(NotificationType.adsInApp, 10800);
    }

    // Update is called once per frame
    void Update()
    {
        //Если есть интернет
        if (AdsManager.IsInternetConection())
        {
            // Having no internet takes priority over everything else, then a cooldown that has not
            // ended, then ad readiness. For example, with internet and 40 minutes left, the state
            // is TimerActive and the text reads 00:40:00.
            if (_benchmarkTimer > DateTime.Now)
            {
                _CurrentAdButtonState = AdButtonState.TimerActive;
                TimeSpan delta = _benchmarkTimer - DateTime.Now;
                _timerText.text = String.Format("{0:00}:{1:00}:{2:00}", delta.Hours,
                    delta.Minutes,
                    delta.Seconds);
            }
            else
            {
                if (!AdsManager.Instance.IsReadyRewardedVideo(PrilaVo.AdvertisingManager.UnityPlacementIDs.buyMoneyMagazine))
                {
                    _CurrentAdButtonState = AdButtonState.AdNotFound;

                    _timerText.text = XLocalization.Get("in-apps-ad-button-free");
                }
                else
                {
                    _CurrentAdButtonState = AdButtonState.FullActive;

                    _timerText.text = XLocalization.Get("in-apps-ad-button-free");
                }
            }
        }
        else
        {
            _CurrentAdButtonState = AdButtonState.NoInternet;
            _timerText.text = XLocalization.Get("in-apps-ad-button-free");
        }

        // Only FullActive shows the working button, and the lock icon appears only during the
        // cooldown.
        switch (_CurrentAdButtonState)
        {
            case AdButtonState.TimerActive: _uncorrectButton.SetActive(true); _correctButton.SetActive(false); _lockIcon.SetActive(true); break;
            case AdButtonState.NoInternet: _uncorrectButton.SetActive(true); _correctButton.SetActive(false); _lockIcon.SetActive(false); break;
            case AdButtonState.AdNotFound: _uncorrectButton.SetActive(true); _correctButton.SetActive(false); _lockIcon.SetActive(false); break;
            case AdButtonState.FullActive: _uncorrectButton.SetActive(false); _lockIcon.SetActive(false); _correctButton.SetActive(true); break;
        }
    }
}
