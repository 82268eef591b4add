/*
 * Slides a sorting tab up or down in response to filter events raised by ItemCardPanelManager.
 * Each tab's kind is set in the inspector. On Start the tab hooks its raise animation to the event
 * for its own kind and its lower animation to the other two events, so the tab for the fired event
 * goes up and the others go down. The ForAll tab raises itself at once as the starting selection.
 * OnDestroy removes the same handler pairs again.
 */
using UnityEngine;

public class ArmorySortingTab : MonoBehaviour
{
    [SerializeField]
    private ArmorySortingTabState _currentTabState;

    public enum ArmorySortingTabState
    {
        ForAll,
        ForStore, 
        ForEquip
    }

	void Start ()
	{
	    var instance = ItemCardPanelManager.Instance;

	    switch (_currentTabState)
	    {
	        case ArmorySortingTabState.ForAll:
	        {
	            // This is called before any event fires, so the ForAll tab is already raised when
	            // the panel first appears.
	            OnActivation();
                instance.OnAllEvent += OnActivation;
                instance.OnStoreEvent += OnDisactivation;
                instance.OnEquipEvent += OnDisactivation;
                break;
	        }
	        case ArmorySortingTabState.ForStore:
	        {
                instance.OnAllEvent += OnDisactivation;
	            instance.OnStoreEvent += OnActivation;
	            instance.OnEquipEvent += OnDisactivation;
	            break;
	        }
	        case ArmorySortingTabState.ForEquip:
	        {
	            instance.OnAllEvent += OnDisactivation;
	            instance.OnStoreEvent += OnDisactivation;
	            instance.OnEquipEvent += OnActivation;
	            break;
	        }
	    }
	}
	
    public void OnActivation()
    {
        // Raised and lowered positions are 30 and 0 on Y, each reached over 0.1 seconds.
        LeanTween.moveY(gameObject.GetComponent<RectTransform>(), 30f, 0.1f);
    }

    public void OnDisactivation()
    {
        LeanTween.moveY(gameObject.GetComponent<RectTransform>(), 0f, 0.1f);
    }

    private void OnDestroy()
    {
        var instance = ItemCardPanelManager.Instance;

        // Each case removes exactly the handlers that the matching Start case added; a handler
        // must be removed with the same method it was added with.
        switch (_currentTabState)
        {
            case ArmorySortingTabState.ForAll:
            {
                OnActivation();
                instance.OnAllEvent -= OnActivation;
                instance.OnStoreEvent -= OnDisactivation;
                instance.OnEquipEvent -= OnDisactivation;
                break;
            }
            case ArmorySortingTabState.ForStore:
            {
                instance.OnAllEvent -= OnDisactivation;
                instance.OnStoreEvent -= OnActivation;
                instance.OnEquipEvent -= OnDisactivation;
                break;
            }
            case ArmorySortingTabState.ForEquip:
            {
                instance.OnAllEvent -= OnDisactivation;
                instance.OnStoreEvent -= OnDisactivation;
                instance.OnEquipEvent -= OnActivation;
                break;
            }
        }

    }

}
