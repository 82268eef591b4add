/*
 * Slides one of four armory category tabs sideways in response to ArmoryManager events. Each tab's
 * category is set in the inspector. While the tab is enabled it listens to all four category
 * events: it moves to the active position on its own category's event and back on the other three.
 * Handlers are added in OnEnable and removed in OnDisable, so a disabled tab ignores events, and
 * enabling it again does not stack duplicate handlers. The one-hand tab moves to the active
 * position every time it is enabled, which makes it the default category.
 */
using UnityEngine;

public class ArmoryTabElement : MonoBehaviour
{
    [SerializeField]
    private ArmoryTabState _currentTabState;

    public enum ArmoryTabState
    {
        ForOneHand,
        ForTwoHand,
        ForShield,
        ForArmor
    }

	void OnEnable ()
	{
	    var instance = ArmoryManager.Instance;

	    switch (_currentTabState)
	    {
	        case ArmoryTabState.ForOneHand:
	        {
                // This is called before subscribing, so the one-hand tab starts active even if no
                // event fires after this object is enabled.
                OnActivation();
                instance.OnOneHandEvent += OnActivation;
	            instance.OnTwoHandEvent += OnDisactivation;
	            instance.OnShieldEvent += OnDisactivation;
	            instance.OnArmorEvent += OnDisactivation;
                break;
	        }
	        case ArmoryTabState.ForTwoHand:
	        {
	            instance.OnOneHandEvent += OnDisactivation;
	            instance.OnTwoHandEvent += OnActivation;
	            instance.OnShieldEvent += OnDisactivation;
	            instance.OnArmorEvent += OnDisactivation;
                break;
	        }
	        case ArmoryTabState.ForShield:
	        {
                instance.OnOneHandEvent += OnDisactivation;
                instance.OnTwoHandEvent += OnDisactivation;
	            instance.OnShieldEvent += OnActivation;
	            instance.OnArmorEvent += OnDisactivation;
                break;
	        }
	        case ArmoryTabState.ForArmor:
	        {
                instance.OnOneHandEvent += OnDisactivation;
                instance.OnTwoHandEvent += OnDisactivation;
                instance.OnShieldEvent += OnDisactivation;
	            instance.OnArmorEvent += OnActivation;
                break;
	        }
	    }
	}
	
    public void OnActivation()
    {
        // Active X is 238 and inactive X is 166, each reached over 0.1 seconds; if the tab layout
        // changes, both values must change together.
        LeanTween.moveX(gameObject.GetComponent<RectTransform>(), 238f, 0.1f);
    }

    public void OnDisactivation()
    {
        LeanTween.moveX(gameObject.GetComponent<RectTransform>(), 166f, 0.1f);
    }

    private void OnDisable()
    {
        var instance = ArmoryManager.Instance;

        // Each case removes the same four handlers that the matching OnEnable case added; if the
        // two got out of step, a subscription would stay behind on the manager singleton.
        switch (_currentTabState)
        {
            case ArmoryTabState.ForOneHand:
                {
                    instance.OnOneHandEvent -= OnActivation;
                    instance.OnTwoHandEvent -= OnDisactivation;
                    instance.OnShieldEvent -= OnDisactivation;
                    instance.OnArmorEvent -= OnDisactivation;
                    break;
                }
            case ArmoryTabState.ForTwoHand:
                {
                    instance.OnOneHandEvent -= OnDisactivation;
                    instance.OnTwoHandEvent -= OnActivation;
                    instance.OnShieldEvent -= OnDisactivation;
                    instance.OnArmorEvent -= OnDisactivation;
                    break;
                }
            case ArmoryTabState.ForShield:
                {
                    instance.OnOneHandEvent -= OnDisactivation;
                    instance.OnTwoHandEvent -= OnDisactivation;
                    instance.OnShieldEvent -= OnActivation;
                    instance.OnArmorEvent -= OnDisactivation;
                    break;
                }
            case ArmoryTabState.ForArmor:
                {
                    instance.OnOneHandEvent -= OnDisactivation;
                    instance.OnTwoHandEvent -= OnDisactivation;
                    instance.OnShieldEvent -= OnDisactivation;
                    instance.OnArmorEvent -= OnActivation;
                    break;
                }
        }
    }

}
