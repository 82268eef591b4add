/*
 * Fills one reusable shop card from a catalog entry and runs its buy and equip actions.
 * CardConfiguration resets every widget and calls LoaderOfType, which finds the matching bought
 * object or a template one, shows its stats and sets the purchased and equipped flags. Those flags
 * and the arena rating then pick one of five layouts: equipped, equip, locked, buy, or not enough
 * gold with in-app and ad offers. Purchase and GiveBonusGold use the _price, _goldForReward and
 * _itemForEquip values that CardConfiguration left behind, so configuration must come before any
 * button handler. Each gold or gear change sits between StaticCharacterCustomizator.Unload and
 * Save.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Card Info.
/// </summary>
public class ItemCardBase : MonoBehaviour
{
    [SerializeField]
    private GameObject _silverArenaIcon;

    [SerializeField]
    private GameObject _goldArenaIcon;

    [SerializeField]
    private GameObject _lockItem;

    [SerializeField]
    private GameObject _rewardButton;

    [SerializeField]
    private Text _itemName;

    [SerializeField]
    private Text _damageItem;

    [SerializeField]
    private Text _delayAttackItem;

    [SerializeField]
    private Text _armorItem;

    [SerializeField]
    private Text _itemPrice;

    [SerializeField]
    private GameObject _goldIcon;

    [SerializeField]
    private Button _buyButton;

    [SerializeField]
    private Button _inAppButton;

    [SerializeField]
    private Text _buttonText;

    [SerializeField]
    private Text _cardStateInfoText;

    [SerializeField]
    private Text _notFoundInfoText;

    /// <summary>
    /// Catalog entry currently shown. It is replaced on every CardConfiguration call.
    /// </summary>
    private ItemManagerAsset.Items _thisCardItem;
    /// <summary>
    /// Set to true only by LoaderOfType, and only when a bought object matches both the card's
    /// category and its appearance.
    /// </summary>
    private bool _purchased;
    private bool _equipped;
    /// <summary>
    /// Either the last matching bought object or a fresh template from RPGObjectsAsset. Purchase
    /// records this object, and EquipedCheck puts it on the character.
    /// </summary>
    private DZ_RPG_Engine.RPGGameObject _itemForEquip;
    /// <summary>
    /// Assigned only in the locked and unlocked branches of CardConfiguration. A bought card keeps
    /// the previous card's value.
    /// </summary>
    private int _price;
    /// <summary>
    /// Shortfall of price over current gold. For example, a price of 300 with 120 gold gives 180.
    /// </summary>
    private int _goldForReward;

    /// <summary>
    /// Raised at the end of Purchase, after the card has switched to its equipped look.
    /// </summary>
    public static Action OnItemBougth;

    /// <summary>
    /// Falls back to a Button on this same object when none is assigned in the inspector.
    /// </summary>
    private void Awake()
    {
        if (_buyButton == null)
        {
            _buyButton = GetComponent<Button>();
        }
    }

    /// <summary>
    /// Toggles the off for card info.
    /// </summary>
    public void CardNotFoundInfo()
    {
        // Used when the panel's list is empty. Every widget is hidden and only the not-found text
        // stays visible.
        _silverArenaIcon.SetActive(false);
        _goldArenaIcon.SetActive(false);
        _rewardButton.SetActive(false);
        _lockItem.SetActive(false);
        _itemName.gameObject.SetActive(false);
        _damageItem.gameObject.SetActive(false);
        _delayAttackItem.gameObject.SetActive(false);
        _armorItem.gameObject.SetActive(false);
        _itemPrice.gameObject.SetActive(false);
        _goldIcon.gameObject.SetActive(false);
        _buyButton.gameObject.SetActive(false);
        _inAppButton.gameObject.SetActive(false);
        _cardStateInfoText.gameObject.SetActive(false);
        _notFoundInfoText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Card configuration depend of type.
    /// </summary>
    /// <param name="item">Item.</param>
    public void CardConfiguration(ItemManagerAsset.Items item)
    {
        // The shared shortfall is cleared first because only the affordable-check branch below
        // sets it again.
        InAppsManager.difficitGold = 0;
        _silverArenaIcon.SetActive(false);
        _goldArenaIcon.SetActive(false);
        _notFoundInfoText.gameObject.SetActive(false);
        _rewardButton.SetActive(false);
        _cardStateInfoText.gameObject.SetActive(false);
        _buyButton.gameObject.SetActive(true);
        // The card is reused for every item, so old Purchase or EquipedCheck listeners would
        // otherwise fire for the new item too.
        _buyButton.onClick.RemoveAllListeners();
        _inAppButton.gameObject.SetActive(false);
        // LoaderOfType only ever sets these flags to true, so they must be cleared before it runs.
        _purchased = false;
        _equipped = false;
        _thisCardItem = item;
        _itemName.gameObject.SetActive(true);
        _itemName.text = XLocalization.Get(_thisCardItem.ItemName);
        _itemPrice.gameObject.SetActive(true);
        _lockItem.SetActive(false);
        // Must run before the branches below because it sets _purchased, _equipped and
        // _itemForEquip. The entry's SubType is passed as the appearance to match.
        LoaderOfType(_thisCardItem.SubType);

        if (_purchased)
        {
            _itemPrice.gameObject.SetActive(false);
            _goldIcon.SetActive(false);

            // An equipped item gets no button, only the "equipped" label. An owned but unequipped
            // item gets an equip button.
            if (_equipped)
            {
                _buyButton.gameObject.SetActive(false);
                _notFoundInfoText.gameObject.SetActive(true);
                _notFoundInfoText.text = XLocalization.Get("equipped");
            }
            else
            {
                _buyButton.gameObject.SetActive(true);
                _buyButton.onClick.AddListener(EquipedCheck);
                _buttonText.text = XLocalization.Get("equip");
            }
        }
        else if (BattleGenerator.TournamentAdapterStatic.GetCurrentBattle().ArenaNum < item.RequiredRating)
        {
            // Locked case: the current arena number is below the item's required rating. For
            // example, arena 1 with rating 2 shows the price but no buy button.
            _lockItem.SetActive(true);
            _price = _thisCardItem.Price;
            _itemPrice.text = string.Empty + _price;
            _goldIcon.SetActive(true);
            _buyButton.gameObject.SetActive(false);
            _cardStateInfoText.gameObject.SetActive(true);
            _cardStateInfoText.text = XLocalization.Get("need_more_glory");

            // Ratings 2 and 3 light the silver or gold arena icon. Any other rating shows neither
            // icon.
            if (_thisCardItem.RequiredRating == 2)
            {
                _silverArenaIcon.SetActive(true);
            }
            else if (_thisCardItem.RequiredRating == 3)
            {
                _goldArenaIcon.SetActive(true);
            }
        }
        else
        {
            _price = _thisCardItem.Price;
            // Static value read by InAppsManager. It turns negative when gold exceeds the price,
            // for example 100 − 250 = −150.
            InAppsManager.difficitGold = _price - GameData.GetGameData().CurrentGold;
            _itemPrice.text = string.Empty + _price;
            _goldIcon.SetActive(true);
            _goldForReward = _price - GameData.GetGameData().CurrentGold;

            // BuyCardCheck passes when current gold is at least _price.
            if (BuyCardCheck())
            {
                _buyButton.gameObject.SetActive(true);
                _buyButton.onClick.AddListener(Purchase);
                _buttonText.text = XLocalization.Get("buy");
                _cardStateInfoText.gameObject.SetActive(false);
            }
            else
            {
                // Gold falls short, so an in-app button and a rewarded-ad button replace the buy
                // button.
                _buyButton.gameObject.SetActive(false);
                _inAppButton.gameObject.SetActive(true);
                _rewardButton.SetActive(true);
            }
        }
    }

    public void RewardButtonWork()
    {
		// Stops with a dialog when there is no connection or when no rewarded video is ready for
		// this placement. Otherwise GiveBonusGold becomes the ad's completion callback.
		if (!AdsManager.IsInternetConection()) {
			MessagesManager.ShowDialog (XLocalization.Get ("internetErrorTitle"),
				XLocalization.Get ("in-apps-internet-description"));
			return;
		}

		if (!AdsManager.IsReadyRewardedVideoStatic (PrilaVo.AdvertisingManager.UnityPlacementIDs.getItemMarket)) {
			MessagesManager.ShowDialog (XLocalization.Get ("in-apps-ad-not-found"), XLocalization.Get ("in-apps-ad-not-found-description"));
			return;
		}
			
		AdsManager.Instance.ShowRewardedVideo (GiveBonusGold, PrilaVo.AdvertisingManager.UnityPlacementIDs.getItemMarket); 
    }

    /// <summary>
    /// Gives bonus gold after show ad.
    /// </summary>
    public void GiveBonusGold()
    {
        // Adds the shortfall computed at configuration and then buys. For example, 120 gold + 180
        // = 300, and Purchase then subtracts 300 and leaves 0.
        MediatorUnityAnalytics.SendEvent("RV_getItemMarket", AnalyticEventOnBtnUp.dictionryForAnalityc);
        StaticCharacterCustomizator.Unload();
        GameData.GetGameData().CurrentGold += _goldForReward;
        StaticCharacterCustomizator.Save();
        _rewardButton.SetActive(false);
        Purchase();
    }

    private bool BuyCardCheck()
    {
        int goldAmount = GameData.GetGameData().CurrentGold;
        return goldAmount >= _price;
    }

    /// <summary>
    /// Purchase item.
    /// </summary>
    public void Purchase()
    {
        // Gold is deducted and the object recorded between Unload and Save, so both changes are
        // stored together.
        StaticCharacterCustomizator.Unload();
        GameData.GetGameData().CurrentGold -= _price;
        // Records the object LoaderOfType chose: the matching owned one, or otherwise the
        // template.
        GameData.GetGameData().AddPurchasedItem(_itemForEquip);
        StaticCharacterCustomizator.Save();
        MediatorUnityAnalytics.SendEvent("Market_Buy_" + _thisCardItem.ItemName, AnalyticEventOnBtnUp.dictionryForAnalityc);
        // The button is switched from buying to equipping. EquipedCheck below then runs at once
        // and hides it again.
        _buyButton.onClick.RemoveListener(Purchase);
        _buyButton.onClick.AddListener(EquipedCheck);
        _buyButton.gameObject.SetActive(true);
        _buttonText.text = XLocalization.Get("equip");
        _itemPrice.text = XLocalization.Get("purchased");
        // Refreshes the bought/total counters through the panel's static Instance.
        ItemCardPanelManager.Instance.ItemsCountCheck();
        // A bought item is equipped immediately, so the card ends with the "equipped" label.
        EquipedCheck();

        if (OnItemBougth != null)
        {
            OnItemBougth();
        }
    }

    private void EquipedCheck()
    {
        // Puts the item on the character. If afterwards neither the shield nor the one-hand slot
        // holds anything, every bought small-hand weapon is passed to ClothObject in list order.
        StaticCharacterCustomizator.ClothObject(_itemForEquip);

        if (StaticCharacterCustomizator.HasObjectIn(DZ_RPG_Engine.CarringType.Shield) == null &&
            StaticCharacterCustomizator.HasObjectIn(DZ_RPG_Engine.CarringType.OneHand) == null)
        {
            foreach (var purchasedItem in GameData.GetGameData().GetPurchasedItems())
            {
                if (purchasedItem is DZ_RPG_Engine.Weapon weapon && weapon.Weapon_Type == DZ_RPG_Engine.WeaponType.SmallHand)
                {
                    StaticCharacterCustomizator.ClothObject(purchasedItem);
                }
            }
        }

        // Saved after all ClothObject calls, so the fallback weapon is stored as well.
        StaticCharacterCustomizator.Save();
        _buyButton.gameObject.SetActive(false);
        _notFoundInfoText.gameObject.SetActive(true);
        _notFoundInfoText.text = XLocalization.Get("equipped");
        _itemPrice.gameObject.SetActive(false);
    }

    private void LoaderOfType(int appierance)
    {
        // Scans bought objects for one with the card's category and Appearance, and falls back to
        // a template from RPGObjectsAsset. It then fills the stat texts, marks equipped when the
        // main character carries the object, and dresses the character with it even when it is not
        // owned.
        StaticCharacterCustomizator.Unload();

        var purchasedItems = GameData.GetGameData().GetPurchasedItems();

        _itemForEquip = null;

        foreach (var item in purchasedItems)
        {
            // There is no break, so when several bought objects match, the last one wins.
            if (item.ConvertToItemType() == _thisCardItem.ItemInnerType && item.Appearance == appierance)
            {
                _purchased = true;
                _itemForEquip = item;
            }
        }

        // Each category casts _itemForEquip to its own engine type. One-hand, two-hand and shield
        // expect a Weapon; armor expects a ClothArmor.
        switch (_thisCardItem.ItemInnerType)
        {
            case ItemType.oneHand:
                if (_itemForEquip == null)
                {
                    _itemForEquip = DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(appierance, DZ_RPG_Engine.WeaponType.SmallHand);
                }

                DZ_RPG_Engine.Weapon oneHandWeapon = _itemForEquip as DZ_RPG_Engine.Weapon;
                _armorItem.gameObject.SetActive(false);
                _damageItem.gameObject.SetActive(true);
                // Damage is Mass × Length; for example, mass 2 and length 3 show 6. Delay is √Mass
                // / 2 seconds; for example, mass 4 shows "2.0 s" → 1.0 s with one decimal.
                _damageItem.text = string.Empty + oneHandWeapon.Mass * oneHandWeapon.Length;
                _delayAttackItem.gameObject.SetActive(true);
                _delayAttackItem.text = string.Format("{0:0.0} s", (Math.Sqrt(oneHandWeapon.Mass) / 2.0));
                break;
            case ItemType.twoHand:
                if (_itemForEquip == null)
                {
                    _itemForEquip = DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(appierance, DZ_RPG_Engine.WeaponType.LargeHand);
                }

                DZ_RPG_Engine.Weapon twoHandWeapon = _itemForEquip as DZ_RPG_Engine.Weapon;
                _armorItem.gameObject.SetActive(false);
                _damageItem.gameObject.SetActive(true);
                _damageItem.text = string.Empty + twoHandWeapon.Mass * twoHandWeapon.Length;
                _delayAttackItem.gameObject.SetActive(true);
                // Same delay formula as the one-hand case, but shown with two decimals, so mass 4
                // gives "1.00 s".
                _delayAttackItem.text = string.Format("{0:0.00} s", (Math.Sqrt(twoHandWeapon.Mass) / 2.0));
                break;
            case ItemType.shield:
                if (_itemForEquip == null)
                {
                    _itemForEquip = DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(appierance, DZ_RPG_Engine.WeaponType.Shield);
                }

                DZ_RPG_Engine.Weapon shield = _itemForEquip as DZ_RPG_Engine.Weapon;
                _damageItem.gameObject.SetActive(false);
                _delayAttackItem.gameObject.SetActive(false);
                _armorItem.gameObject.SetActive(true);
                // Shields show their Mass as the armor value, while cloth armor shows ArmorPower.
                _armorItem.text = string.Empty + shield.Mass;
                break;
            case ItemType.armor:
                if (_itemForEquip == null)
                {
                    _itemForEquip = DZ_RPG_Engine.RPGObjectsAsset.Instance.GetCloth(appierance);
                }

                DZ_RPG_Engine.ClothArmor fullCloth = _itemForEquip as DZ_RPG_Engine.ClothArmor;
                _damageItem.gameObject.SetActive(false);
                _delayAttackItem.gameObject.SetActive(false);
                _armorItem.gameObject.SetActive(true);
                _armorItem.text = string.Empty + fullCloth.ArmorPower;
                break;
        }

        // Equipped means the object's carrier is the save data's main character.
        if (_itemForEquip.CarredBy == GameData.GetGameData().MainCharacter)
        {
            _equipped = true;
        }

        // Previews the card's item on the character and then applies the same one-hand fallback as
        // EquipedCheck.
        StaticCharacterCustomizator.ClothObject(_itemForEquip);

        if (StaticCharacterCustomizator.HasObjectIn(DZ_RPG_Engine.CarringType.Shield) == null &&
            StaticCharacterCustomizator.HasObjectIn(DZ_RPG_Engine.CarringType.OneHand) == null)
        {
            foreach (var purchasedItem in GameData.GetGameData().GetPurchasedItems())
            {
                if (purchasedItem is DZ_RPG_Engine.Weapon weapon && weapon.Weapon_Type == DZ_RPG_Engine.WeaponType.SmallHand)
                {
                    StaticCharacterCustomizator.ClothObject(purchasedItem);
                }
            }
        }
    }
}
