/*
 * Shows a popup with the gold a stat row is short of and stores that amount in
 * InAppsManager.difficitGold. The money button of the row that opened it is highlighted, and the
 * previous one is reset. The popup closes on a click outside it, but only after a 0.3 s grace
 * period. That timer keeps being reset while an InAppsManager instance exists, so a click that
 * closes the purchase window does not also close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterParamsInAppPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _inAppPanel;
    [SerializeField]
    private Text _amountText;
    [SerializeField]
    private Sprite _noMoneyButtonActive;
    [SerializeField]
    private Sprite _noMoneyButtonInactive;
    private Image _noMoneyButton;
    private float _uncloseableTime;
    public static CharacterParamsInAppPanel Instance = null;

    private void OnEnable()
    {
        Instance = this;
        // Starts hidden, which also clears any shortfall left in difficitGold.
        Hide();
    }

    void Update()
    {
        if (InAppsManager.Instance != null )
        {
            _uncloseableTime = 0.3f;
        }

        if (_uncloseableTime > 0)
        {
            _uncloseableTime -= Time.deltaTime;
        }

        if (_uncloseableTime <= 0 && Input.GetMouseButtonDown(0) && !IsMouseInsidePanel())
        {
            Hide();
        }
    }

    private bool IsMouseInsidePanel()
    {
        return _inAppPanel.transform.GetComponent<RectTransform>().rect.Contains(_inAppPanel.transform.worldToLocalMatrix.MultiplyPoint(Input.mousePosition));
    }

    /// <summary>
    /// Only the panel's y is moved, to line it up with the row that opened it. The x set in the
    /// layout is kept.
    /// </summary>
    public void Show(Vector2 position, int goldAmount, Image noMoneyButton)
    {
        InAppsManager.difficitGold = goldAmount;

        if(_noMoneyButton != null)
        {
            _noMoneyButton.sprite = _noMoneyButtonInactive;
        }

        _noMoneyButton = noMoneyButton;
        noMoneyButton.sprite = _noMoneyButtonActive;

        // The position is copied and written back because a struct from the RectTransform cannot
        // be changed in place.
        Vector3 pos = _inAppPanel.GetComponent<RectTransform>().position;
        pos.y = position.y;
        _inAppPanel.GetComponent<RectTransform>().position = pos;
        _amountText.text = goldAmount.ToString();
        _inAppPanel.SetActive(true);
    }

    private void Hide()
    {
        InAppsManager.difficitGold = 0;

        if (_noMoneyButton != null)
        {
            _noMoneyButton.sprite = _noMoneyButtonInactive;
        }

        _inAppPanel.SetActive(false);
    }
}
