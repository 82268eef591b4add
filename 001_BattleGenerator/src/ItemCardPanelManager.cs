/*
 * Holds the catalog entries of one item category together with a cursor, and hands the entry under
 * the cursor to the shared ItemCardBase card. LoadingCards builds the list for the current mode:
 * All, Store (entries not yet bought) or Equip (bought entries). It then places the cursor, and
 * ChangeCard moves the cursor and refreshes the card and the previous and next buttons. Mode
 * buttons raise their event, store the mode and ask ArmoryManager to reapply its current state.
 * While enabled, the panel follows InAppsManager's start and end notifications to unload game data
 * and redraw the card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List modes: every entry, entries not yet bought, and entries already bought.
/// </summary>
public enum ItemCardPanelManagerStates
{
    All,
    Store,
    Equip
}

/// <summary>
/// Item card panel manager for loading cards and check item count.
/// </summary>
public class ItemCardPanelManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _previousButton;

    [SerializeField]
    private GameObject _nextButton;

    [SerializeField]
    private ItemCardBase _cardInfo;

    [SerializeField]
    private ArmoryManager _armoryManager;

    [SerializeField]
    private Text _oneHandCounterText;

    [SerializeField]
    private Text _twoHandCounterText;

    [SerializeField]
    private Text _shieldCounterText;

    [SerializeField]
    private Text _armorCounterText;

    private List<ItemManagerAsset.Items> _itemsList;
    /// <summary>
    /// Index into _itemsList. ChangeCard moves it before reading, so callers set it one step away
    /// from the card they want.
    /// </summary>
    private int _cardIndex;
    private ItemCardPanelManagerStates _itemCardPanelManagerState;

    /// <summary>
    /// Assigned in Awake; cards use it to refresh the counters after a purchase.
    /// </summary>
    public static ItemCardPanelManager Instance;

    public event OnAllDelegate OnAllEvent;

    public event OnStoreDelegate OnStoreEvent;

    public event OnEquipDelegate OnEquipEvent;

    public ItemCardPanelManagerStates ItemCardPanelManagerState
    {
        get
        {
            return _itemCardPanelManagerState;
        }

        set
        {
            _itemCardPanelManagerState = value;
        }
    }

    private void Awake()
    {
        _itemsList = new List<ItemManagerAsset.Items>();
        // Replaced by LoadingCards before any card is shown from a list.
        _cardIndex = 1;
        Instance = this;
    }

    private void OnEnable()
    {
        // Subscribed only while enabled. OnDisable removes the same handlers, so a disabled panel
        // does not react.
        InAppsManager.OnStartManager += Unload;
        InAppsManager.OnEndManager += OnUpdateStore;
    }

    private void OnDisable()
    {
        InAppsManager.OnStartManager -= Unload;
        InAppsManager.OnEndManager -= OnUpdateStore;
        // Clears the shared shortfall so it does not outlive the armory screen.
        InAppsManager.difficitGold = 0;
    }

    private void Unload()
    {
        GameData.Unload();
    }

    /// <summary>
    /// Updates the card after the purchase in store.
    /// </summary>
    public void OnUpdateStore()
    {
        // The decrement and ChangeCard(false)'s increment cancel out, so the same card is
        // reconfigured with the updated gold.
        _cardIndex--;
        ChangeCard(false);
    }

    /// <summary>
    /// Items the counter check.
    /// </summary>
    public void ItemsCountCheck()
    {
        // oneHand count
        var oneHandPurchased = ItemManagerAsset.Instance.GetPurchasedItemsWithType(ItemType.oneHand);
        // Each counter reads "label bought/total". For example, 2 distinct bought entries out of 5
        // gives "label 2/5".
        int oneHandPurchasedCount = oneHandPurchased.Count;
        var oneHandAll = ItemManagerAsset.Instance.GetAllItemsWithType(ItemType.oneHand);
        int oneHandAllCount = oneHandAll.Count;
        _oneHandCounterText.text = string.Format("{0} {1}/{2}", XLocalization.Get("one-handed_weapons"), oneHandPurchasedCount, oneHandAllCount);

        // twoHand count
        var twoHandPurchased = ItemManagerAsset.Instance.GetPurchasedItemsWithType(ItemType.twoHand);
        int twoHandPurchasedCount = twoHandPurchased.Count;
        var twoHandAll = ItemManagerAsset.Instance.GetAllItemsWithType(ItemType.twoHand);
        int twoHandAllCount = twoHandAll.Count;
        _twoHandCounterText.text = string.Format("{0} {1}/{2}", XLocalization.Get("two-handed_weapons"), twoHandPurchasedCount, twoHandAllCount);

        // shield count
        var shieldPurchased = ItemManagerAsset.Instance.GetPurchasedItemsWithType(ItemType.shield);
        int shieldPurchasedCount = shieldPurchased.Count;
        var shieldAll = ItemManagerAsset.Instance.GetAllItemsWithType(ItemType.shield);
        int shieldAllCount = shieldAll.Count;
        _shieldCounterText.text = string.Format("{0} {1}/{2}", XLocalization.Get("shields"), shieldPurchasedCount, shieldAllCount);

        // armor count
        var armorPurchased = ItemManagerAsset.Instance.GetPurchasedItemsWithType(ItemType.armor);
        int armorPurchasedCount = armorPurchased.Count;
        var armorAll = ItemManagerAsset.Instance.GetAllItemsWithType(ItemType.armor);
        int armorAllCount = armorAll.Count;
        _armorCounterText.text = string.Format("{0} {1}/{2}", XLocalization.Get("armors"), armorPurchasedCount, armorAllCount);
    }

    /// <summary>
    /// Loads the cards.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    public void LoadingCards(ItemType itemType)
    {
        // The counters are refreshed first, then the list is rebuilt for the mode and the cursor
        // is placed on the last unlocked entry.
        _itemsList.Clear();
        StaticCharacterCustomizator.Unload();
        ItemsCountCheck();

        switch (_itemCardPanelManagerState)
        {
            case ItemCardPanelManagerStates.All:
                _itemsList = ItemManagerAsset.Instance.GetAllItemsWithType(itemType);
                break;
            case ItemCardPanelManagerStates.Store:
                _itemsList = ItemManagerAsset.Instance.GetAllItemsWithType(itemType);
                // Store mode removes every entry equal to some bought entry. Struct equality
                // compares all five fields.
                var purchasedItems = ItemManagerAsset.Instance.GetPurchasedItemsWithType(itemType);

                for (int i = 0; i < _itemsList.Count; i++)
                {
                    var allItem = _itemsList[i];

                    foreach (var purchasedItem in purchasedItems)
                    {
                        if (Equals(purchasedItem, allItem))
                        {
                            // After a removal, i-- recheck the index that now holds the next
                            // entry. With A, B, C where B is bought, C is checked next.
                            _itemsList.Remove(allItem);
                            i--;
                            break;
                        }
                    }
                }

                break;
            case ItemCardPanelManagerStates.Equip:
                _itemsList = ItemManagerAsset.Instance.GetPurchasedItemsWithType(itemType);
                break;
        }

        _cardIndex = 0;
        int rating = BattleGenerator.TournamentAdapterStatic.GetCurrentBattle().ArenaNum;

        // Stops at the first item above the current arena. ChangeCard(true) then steps back one,
        // so the last unlocked item is shown. With ratings 1, 1, 2 in arena 1, index 1 is shown.
        // When the first item is locked, the first item is shown.
        while (_cardIndex < _itemsList.Count && _itemsList[_cardIndex].RequiredRating <= rating)
        {
            _cardIndex++;
        }

        // Keeps the index at least 1 so ChangeCard(true) never goes below 0. An empty list reaches
        // 0 and then the not-found view.
        _cardIndex = Mathf.Max(_cardIndex, 1);

        ChangeCard(true);
    }

    /// <summary>
    /// Method for changing cards in armory.
    /// </summary>
    /// <param name="previous">If set to <c>true</c> previous card.</param>
    public void ChangeCard(bool previous)
    {
        if (previous)
        {
            _cardIndex--;
        }
        else
        {
            _cardIndex++;
        }

        // Previous is hidden at index 0 and next at the last index. An empty list hides both.
        _previousButton.SetActive(_cardIndex > 0);
        _nextButton.SetActive(_cardIndex < _itemsList.Count - 1);

        // An empty list shows the not-found view instead of indexing the list.
        if (_itemsList.Count <= 0)
        {
            _cardInfo.CardNotFoundInfo();
        }
        else
        {
            _cardInfo.CardConfiguration(_itemsList[_cardIndex]);
        }
    }

    /// <summary>
    /// Called when all be pressed.
    /// </summary>
    public void OnAll()
    {
        // Listeners run before the mode changes.
        if (OnAllEvent != null)
        {
            OnAllEvent();
        }

        ChangeArmoryState(ItemCardPanelManagerStates.All);
    }

    /// <summary>
    /// Called when store be pressed.
    /// </summary>
    public void OnStore()
    {
        if (OnStoreEvent != null)
        {
            OnStoreEvent();
        }

        ChangeArmoryState(ItemCardPanelManagerStates.Store);
    }

    /// <summary>
    /// Called when equip be pressed.
    /// </summary>
    public void OnEquip()
    {
        if (OnEquipEvent != null)
        {
            OnEquipEvent();
        }

        ChangeArmoryState(ItemCardPanelManagerStates.Equip);
    }

    /// <summary>
    /// Stores the chosen mode and then has ArmoryManager reapply the state it is already in.
    /// </summary>
    private void ChangeArmoryState(ItemCardPanelManagerStates itemCardPanelManagerState)
    {
        switch (itemCardPanelManagerState)
        {
            case ItemCardPanelManagerStates.All:
                _itemCardPanelManagerState = ItemCardPanelManagerStates.All;
                break;
            case ItemCardPanelManagerStates.Store:
                _itemCardPanelManagerState = ItemCardPanelManagerStates.Store;
                break;
            case ItemCardPanelManagerStates.Equip:
                _itemCardPanelManagerState = ItemCardPanelManagerStates.Equip;
                break;
        }

        _armoryManager.ChangeArmoryState(_armoryManager.ArmoryCurrentState);
    }

    /// <summary>
    /// Parameterless delegates for the three mode events.
    /// </summary>
    public delegate void OnAllDelegate();

    public delegate void OnStoreDelegate();

    public delegate void OnEquipDelegate();
}
