using UnityEngine;
using UnityEngine.UI;

public class KeyboardBackButton : MonoBehaviour
{
    private Button _button;

    private static KeyboardBackButton _currentActiveButton;
    private KeyboardBackButton _previousActiveButton;

    // Use this for initialization
    void Start ()
    {
        _button = GetComponent<Button>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (_currentActiveButton == this)
        {
            if (Input.GetKeyDown(KeyCode.Escape) && _button.interactable)
            {
                _button.onClick.Invoke();
            }
        }
	}

    void OnEnable()
    {
        if(_currentActiveButton !=this)
        {
            _previousActiveButton = _currentActiveButton;
            _currentActiveButton = this;
        }
    }

    void OnDisable()
    {
        if (_currentActiveButton == this)
        {
            _currentActiveButton = _previousActiveButton;
        }
        else
        {
            // A button below the newest one leaves the chain: the one above it takes its predecessor.
            for (var button = _currentActiveButton; button != null; button = button._previousActiveButton)
            {
                if (button._previousActiveButton == this)
                {
                    button._previousActiveButton = _previousActiveButton;
                    break;
                }
            }
        }
    }
}
