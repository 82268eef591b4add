/*
 * Stages stat upgrades before any gold is spent. Each click from a stat row calls an
 * Update*Counter method with that row's price, which raises a per-stat counter and the staged
 * total and lowers the residue the rows check against. ConfirmPurchaseStat reports each staged
 * step to analytics, takes the total from the saved gold, saves and resets. CancelPurchaseStat
 * drops the staging and notifies subscribers. The component publishes itself as Instance on
 * enable, so rows that subscribe in Start depend on this card being enabled first. It also
 * re-syncs the staging around the in-app purchase window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterParamsCard : MonoBehaviour
{
    [SerializeField]
    private GameObject _totalCard;
    [SerializeField]
    private Text _healthCounterText;
    [SerializeField]
    private Text _strengthCounterText;
    [SerializeField]
    private Text _enduranceCounterText;
    [SerializeField]
    private Text _totalText;
    private int _healthCounter;
    private int _strengthCounter;
    private int _enduranceCounter;
    private int _totalGold;
    /// <summary>
    /// Gold left after the staged costs: it starts at CurrentGold and drops by each staged price.
    /// With 1000 gold and one 300-gold health step it is 700, while the total is 300.
    /// </summary>
    private int _residue;
    public static CharacterParamsCard Instance = null;
    public event OnCancelDelegate OnCancelEvent;
    public static Action OnParameterUpgraded;
    public delegate void OnCancelDelegate();

    public int Residue
    {
        get
        {
            return _residue;
        }
    }

    private void OnEnable()
    {
        Instance = this;
        _totalText.text = string.Empty + _totalGold;
        // Staging starts from the saved gold; the counters and total keep whatever they held from
        // an earlier enable.
        _residue = GameData.GetGameData().CurrentGold;
        _healthCounterText.gameObject.SetActive(false);
        _strengthCounterText.gameObject.SetActive(false);
        _enduranceCounterText.gameObject.SetActive(false);
        _totalCard.SetActive(false);

        ArmoryMenuCameraController.Instance.OnCharStatMenu();

        InAppsManager.OnStartManager += OnInappWindowOpened;
        InAppsManager.OnEndManager += OnInappWindowClosed;
    }

    private void OnDisable()
    {
        InAppsManager.OnStartManager -= OnInappWindowOpened;
        InAppsManager.OnEndManager -= OnInappWindowClosed;
    }

    void OnInappWindowOpened()
    {
        //В момент вызова онаппа необходимо выгрузить данные, иначе после покупки на сервере значения не изменятся (покупка не засчитается)
        GameData.Unload();
    }

    void OnInappWindowClosed()
    {
        // Gold may have changed during the purchase, so the residue is taken again from the new
        // amount less the staged total, and the staged counts are added back to the character's
        // maxima, which the stat rows raise by one for each staged step.
        _residue = GameData.GetGameData().CurrentGold-_totalGold;

        GameData.GetGameData().MainCharacter.MaxHealth += _healthCounter ;
        GameData.GetGameData().MainCharacter.MaxSterngth += _strengthCounter ;
        GameData.GetGameData().MainCharacter.MaxEndurence += _enduranceCounter ;
    }
    public void UpdateHealthCounter(int addedGold)
    {
        _totalCard.SetActive(true);
        _healthCounter++;
        _totalGold += addedGold;
        _residue -= addedGold;
        _totalText.text = string.Empty + _totalGold;
        _healthCounterText.gameObject.SetActive(true);
        _healthCounterText.text = string.Empty + _healthCounter;
    }

    public void UpdateStrengthCounter(int addedGold)
    {
        _totalCard.SetActive(true);
        _strengthCounter++;
        _totalGold += addedGold;
        _residue -= addedGold;
        _totalText.text = string.Empty + _totalGold;
        _strengthCounterText.gameObject.SetActive(true);
        _strengthCounterText.text = string.Empty + _strengthCounter;
    }

    public void UpdateEnduranceCounter(int addedGold)
    {
        _totalCard.SetActive(true);
        _enduranceCounter++;
        _totalGold += addedGold;
        _residue -= addedGold;
        _totalText.text = string.Empty + _totalGold;
        _enduranceCounterText.gameObject.SetActive(true);
        _enduranceCounterText.text = string.Empty + _enduranceCounter;
    }

    /// <summary>
    /// The stats were already raised while staging, so confirming only charges the gold and reports
    /// the steps.
    /// </summary>
    public void ConfirmPurchaseStat()
    {
        // Counts i down to 1 and tags each event with MaxHealth - i - 1. With MaxHealth 12 and two
        // staged steps this sends Upgrade_HP_9, then Upgrade_HP_10. The strength and endurance
        // loops below work the same way.
        for (int i = _healthCounter; i > 0; i--)
        {
            MediatorUnityAnalytics.SendEvent("Upgrade_HP_" + (GameData.GetGameData().MainCharacter.MaxHealth - i - 1), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }
        for (int i = _strengthCounter; i > 0; i--)
        {
            MediatorUnityAnalytics.SendEvent("Upgrade_ST_" + (GameData.GetGameData().MainCharacter.MaxSterngth - i - 1), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }
        for (int i = _enduranceCounter; i > 0; i--)
        {
            MediatorUnityAnalytics.SendEvent("Upgrade_EN_" + (GameData.GetGameData().MainCharacter.MaxEndurence - i - 1), AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        _healthCounter = 0;
        _strengthCounter = 0;
        _enduranceCounter = 0;
        // Gold is deducted and saved before the total is cleared, and the residue is then taken
        // from the new balance.
        GameData.GetGameData().CurrentGold -= _totalGold;
        GameData.GetGameData().Save();
        _totalGold = 0;
        _residue = GameData.GetGameData().CurrentGold;
        _totalText.text = string.Empty + _totalGold;
        _healthCounterText.gameObject.SetActive(false);
        _strengthCounterText.gameObject.SetActive(false);
        _enduranceCounterText.gameObject.SetActive(false);
        _totalCard.SetActive(false);
        if (OnParameterUpgraded != null)
            OnParameterUpgraded();
    }
    /// <summary>
    /// Clears the staging and the counter texts without charging gold. Subscribers such as the stat
    /// rows are told before the total card hides, so they can redraw their values.
    /// </summary>
    public void CancelPurchaseStat()
    {
        _healthCounter = 0;
        _strengthCounter = 0;
        _enduranceCounter = 0;
        _totalGold = 0;
        _residue = GameData.GetGameData().CurrentGold;
        _totalText.text = string.Empty + _totalGold;
        _healthCounterText.gameObject.SetActive(false);
        _strengthCounterText.gameObject.SetActive(false);
        _enduranceCounterText.gameObject.SetActive(false);
        StaticCharacterCustomizator.Unload();

        if (OnCancelEvent != null)
            OnCancelEvent();

        _totalCard.SetActive(false);
    }

    /// <summary>
    /// Leaving the menu cancels any unconfirmed staging and returns the armory camera to its start
    /// view.
    /// </summary>
    void OnDestroy()
    {
        CancelPurchaseStat();
        ArmoryMenuCameraController.Instance.OnStartCamera();
    }
}
