/*
 * Reward popup that shows a sprite, a text and an optional ad-reward label, and freezes the gold
 * display while it is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class InAppsCompletePanel : MonoBehaviour
{
    public Button CheckButton
    {
        get { return _checkButton; }
    }

    [SerializeField]
    private Button _checkButton = null;
    [SerializeField]
    private Image _inAppImage = null;
    [SerializeField]
    private Text _inAppText = null;
    [SerializeField]
    private GameObject _adRewardText = null;

    private void Awake()
    {
        // Falls back to the first Button among its children when none is assigned in the
        // inspector.
        if (_checkButton == null)
        {
            _checkButton = GetComponentInChildren<Button>();
        }
    }

    private void OnEnable()
    {
        CurrentGoldShower.Frozen = true;
    }

    private void OnDisable()
    {
        CurrentGoldShower.Frozen = false;
    }

    public void ShowInAppCard(Sprite sprite, string text, bool ad = false)
    {
        _inAppImage.sprite = sprite;
        _inAppText.text = text;
        _adRewardText.SetActive(ad);
    }

    public void CloseCard()
    {
        // Deactivating the object runs OnDisable, which unfreezes the gold display.
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
    }
}
