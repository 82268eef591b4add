using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one stat row, for health, strength or endurance, chosen by _type. The value is read from
/// and written to GameData's MainCharacter. Each frame CalculateState picks a state and the row's
/// widgets are only reshown when it changes. Clicking in the Availible state stages one step on
/// CharacterParamsCard and raises the stat at once. In InsufficentGold it opens
/// CharacterParamsInAppPanel with the shortfall. The row refreshes its text after a click, when the
/// card cancels, and when the in-app window closes.
/// </summary>
public class CharacterParamsSetting : MonoBehaviour
{
    // Needed fields.
    [SerializeField]
    private Text _value;
    [SerializeField]
    private Text _price;
    [SerializeField]
    private GameObject _buttonPlus;
    [SerializeField]
    private Image _buttonMoney;
    [SerializeField]
    private GameObject _coinIcon;
    [SerializeField]
    private GameObject _valueBack;
    [SerializeField]
    private Text _atMaxText;
    [SerializeField]
    private ParamType _type;
    /// <summary>
    /// Stat value at which the row stops offering upgrades.
    /// </summary>
    private const int _limit = 30;
    private int _multiplier = 100;
    /// <summary>
    /// Nullable so that the first Update sees a change and sets up the widgets, whatever state is
    /// computed.
    /// </summary>
    private ParameterState? _currentState;
    private Button _button;

    private void OnEnable()
    {
        UpdateCurrentValue();
    }

    // Use this for initialization
    private void Start () {
        // Requires CharacterParamsCard.Instance to be set already, which the card does in
        // OnEnable.
        CharacterParamsCard.Instance.OnCancelEvent += UpdateCurrentValue;
        InAppsManager.OnEndManager += UpdateCurrentValue;
        _button = GetComponent<Button>();
    }
	
	// Update is called once per frame
	private void Update ()
    {
        var currentState = CalculateState();
        if (currentState == _currentState) {
            return;
        }
        // The layouts differ as follows. In Availible the plus icon shows. In InsufficentGold the
        // money button replaces it and stays clickable, so the in-app panel can open. In AtMaximum
        // the price, icons and background hide, the at-max label shows and the button is disabled.
        switch (currentState)
        {
            case ParameterState.Availible:
                _button.interactable = true;
                _price.gameObject.SetActive(true);
                _buttonPlus.SetActive(true);
                _buttonMoney.gameObject.SetActive(false);
                _coinIcon.SetActive(true);
                _valueBack.SetActive(true);
                _atMaxText.gameObject.SetActive(false);
                break;
            case ParameterState.InsufficentGold:
                _button.interactable = true;
                _price.gameObject.SetActive(true);
                _buttonPlus.SetActive(false);
                _buttonMoney.gameObject.SetActive(true);
                _coinIcon.SetActive(true);
                _valueBack.SetActive(true);
                _atMaxText.gameObject.SetActive(false);
                break;
            case ParameterState.AtMaximum:
                _button.interactable = false;
                _price.gameObject.SetActive(false);
                _buttonPlus.SetActive(false);
                _buttonMoney.gameObject.SetActive(false);
                _coinIcon.SetActive(false);
                _valueBack.SetActive(false);
                _atMaxText.gameObject.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        _currentState = currentState;
	}

    public void Click()
    {
        switch (_currentState)
        {
            case ParameterState.InsufficentGold:
                // The shortfall is this step's price less the gold still free after staging. A 300
                // price with 120 left gives 180.
                int deficit = CurrentPrice() - CharacterParamsCard.Instance.Residue;
                CharacterParamsInAppPanel.Instance.Show(transform.GetComponent<RectTransform>().position, deficit, _buttonMoney);
                break;
            case ParameterState.Availible:
                switch (_type)
                {
                    case ParamType.Health:
                        CharacterParamsCard.Instance.UpdateHealthCounter(CurrentPrice());
                        break;
                    case ParamType.Strength:
                        CharacterParamsCard.Instance.UpdateStrengthCounter(CurrentPrice());
                        break;
                    case ParamType.Endurance:
                        CharacterParamsCard.Instance.UpdateEnduranceCounter(CurrentPrice());
                        break;
                }
        
                // The stat is raised before the refresh, so the shown value and the next price
                // already count the staged step.
                SetCurrentValue(GetCurrentValue() + 1f);
                UpdateCurrentValue();
                break;
        }
    }

    private void UpdateCurrentValue()
    {
        _value.text = GetCurrentValue().ToString(CultureInfo.InvariantCulture);

        if (GetCurrentValue() >= _limit)
        {
            // Only the text component is turned off, so Update's own switching of the price object
            // is unaffected.
            _price.enabled = false;
        }
        else
        {
            _price.enabled = true;
            _price.text = CurrentPrice().ToString();
        }
    }

    /// <summary>
    /// The price grows by _multiplier for each point above 9. A value of 12 costs (12-9)*100 = 300,
    /// a value of 9 costs 0, and lower values give a negative price.
    /// </summary>
    private int CurrentPrice()
    {
        return (int)(GetCurrentValue() - 9f) * _multiplier;
    }

    private enum ParamType
    {
    Health,
    Strength,
    Endurance,
    }

    private float GetCurrentValue()
    {
        switch (_type)
        {
            case ParamType.Health:
                return GameData.GetGameData().MainCharacter.MaxHealth;
            case ParamType.Strength:
                return GameData.GetGameData().MainCharacter.MaxSterngth;
            case ParamType.Endurance:
                return GameData.GetGameData().MainCharacter.MaxEndurence;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetCurrentValue(float value)
    {
        switch (_type)
        {
            case ParamType.Health:
                GameData.GetGameData().MainCharacter.MaxHealth = value;
                break;
            case ParamType.Strength:
                GameData.GetGameData().MainCharacter.MaxSterngth = value;
                break;
            case ParamType.Endurance:
                GameData.GetGameData().MainCharacter.MaxEndurence = value;
                break;
        }

    }
    
    /// <summary>
    /// The cap is checked first, so a maxed stat shows as AtMaximum even with no gold.
    /// Affordability is judged against the card's residue, not the saved gold, so staged steps
    /// count.
    /// </summary>
    private ParameterState CalculateState()
    {
        if (GetCurrentValue() >= _limit)
        {
            return ParameterState.AtMaximum;    
        }
        if (CharacterParamsCard.Instance.Residue < CurrentPrice())
        {
            return ParameterState.InsufficentGold;
        }
        return ParameterState.Availible;
    }

    private enum ParameterState
    {
        Availible,
        InsufficentGold,
        AtMaximum
    }

    /// <summary>
    /// Unsubscribes from the card and the in-app manager and clears any shortfall this row may have
    /// left for the in-app window.
    /// </summary>
    void OnDestroy()
    {
        CharacterParamsCard.Instance.OnCancelEvent -= UpdateCurrentValue;
        InAppsManager.OnEndManager -= UpdateCurrentValue;
        InAppsManager.difficitGold = 0;
    }
}
