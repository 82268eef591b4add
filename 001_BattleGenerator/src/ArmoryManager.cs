using UnityEngine;

/// <summary>
/// The armory screen: which item category (one-handed, two-handed, shields, armor) the card list
/// shows. The tab buttons call OnOneHand/OnTwoHand/OnShield/OnArmor.
/// </summary>
public class ArmoryManager : MonoBehaviour
{
    private static ArmoryManager _instance;

    private ItemType _armoryCurrentState = ItemType.oneHand;

    public event OnOneHandDelegate OnOneHandEvent;

    public event OnTwoHandDelegate OnTwoHandEvent;

    public event OnShieldDelegate OnShieldEvent;

    public event OnArmorDelegate OnArmorEvent;

    /// <summary>
    /// Found in the scene on first use, so tabs enabled before this object's Awake still get it.
    /// </summary>
    public static ArmoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ArmoryManager>();
            }
            return _instance;
        }
    }

    public ItemType ArmoryCurrentState
    {
        get
        {
            return _armoryCurrentState;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // Shows the first category once every panel is awake.
        ChangeArmoryState(_armoryCurrentState);
    }

    public void OnOneHand()
    {
        ChangeArmoryState(ItemType.oneHand);
    }

    public void OnTwoHand()
    {
        ChangeArmoryState(ItemType.twoHand);
    }

    public void OnShield()
    {
        ChangeArmoryState(ItemType.shield);
    }

    public void OnArmor()
    {
        ChangeArmoryState(ItemType.armor);
    }

    /// <summary>
    /// Stores the category, raises its event (the tabs move) and has the card list show it.
    /// </summary>
    public void ChangeArmoryState(ItemType armoryState)
    {
        _armoryCurrentState = armoryState;

        switch (armoryState)
        {
            case ItemType.oneHand:
                if (OnOneHandEvent != null)
                {
                    OnOneHandEvent();
                }
                break;
            case ItemType.twoHand:
                if (OnTwoHandEvent != null)
                {
                    OnTwoHandEvent();
                }
                break;
            case ItemType.shield:
                if (OnShieldEvent != null)
                {
                    OnShieldEvent();
                }
                break;
            case ItemType.armor:
                if (OnArmorEvent != null)
                {
                    OnArmorEvent();
                }
                break;
        }

        ItemCardPanelManager.Instance.LoadingCards(armoryState);
    }

    public delegate void OnOneHandDelegate();

    public delegate void OnTwoHandDelegate();

    public delegate void OnShieldDelegate();

    public delegate void OnArmorDelegate();
}
