/*
 * Holds the shop catalog as an array of Items entries. It is loaded lazily from a Resources asset
 * and can be replaced by Remote Settings. Each entry ties a category and a SubType (matched
 * against an engine object's Appearance) to a required rating, a localization name and a price.
 * Queries filter the entries by category, find the entry for an engine object, and list the
 * distinct bought entries of one category.
 */
using System;
using System.Collections.Generic;
using DZ_RPG_Engine;
using UnityEngine;
using UnityEngine.Purchasing;
using PrilaVo.AdvertisingManager;

/// <summary>
/// Gold market asset.
/// </summary>
public class ItemManagerAsset : ScriptableObject
{
	static ItemManagerAsset _instance;

	public static ItemManagerAsset Instance
	{
        get
        {
            // On first access, the property loads the asset, subscribes to remote updates and
            // applies any remote catalog already present. Because a remote catalog replaces
            // _instance, an empty instance is created only when neither source yields one.
            if (_instance == null)
            {
                _instance = Resources.Load<ItemManagerAsset>("ItemManagerAsset");
                RemoteSettings.Updated += HandleRemoteUpdate;
                HandleRemoteUpdate();

                if (_instance == null)
                {
                    _instance = CreateInstance<ItemManagerAsset>();
                }
            }

            return _instance;
        }
	}

    static void HandleRemoteUpdate()
    {
        // A missing version key defaults to int.MaxValue, so only versions of 1 or lower are
        // applied. Entries are read from the keys "item0" through "item{count−1}".
        int remoteSettingsVersion = RemoteSettings.GetInt("remoteSettingsVersion", int.MaxValue);
        if (remoteSettingsVersion > 1)
        {
            return;
        }

        if (!RemoteSettings.HasKey("itemCount"))
        {
            return;
        }

        int itemCount = RemoteSettings.GetInt("itemCount", 0);

        ItemManagerAsset newConfig = CreateInstance<ItemManagerAsset>();
        newConfig._items = new Items[itemCount];
        for (int i = 0; i < itemCount; i++)
        {
            string serialized = RemoteSettings.GetString("item" + i);
            newConfig._items[i] = new Items(serialized);
        }

        _instance = newConfig;
    }

    [Serializable]
	public struct Items
	{
		[SerializeField] private ItemType _itemInnerType;
		public ItemType ItemInnerType { get { return _itemInnerType; } }

		[SerializeField] private int _requiredRating;
		public int RequiredRating { get { return _requiredRating; } }

		[SerializeField] private int _subType;
		public int SubType { get { return _subType; } }
        
        [SerializeField] private string _itemName;
		public string ItemName { get { return _itemName; } }
        
		[SerializeField] private int _price;
		public int Price { get { return _price; } }

		/// <summary>
		/// Expects five '|'-separated fields in the same order Serialize writes them: category
		/// number, rating, subtype, name, price. A '|' inside the name would shift the fields that
		/// follow it.
		/// </summary>
		public Items (string serialized) {
			string[] subsets = serialized.Split('|');
			_itemInnerType = (ItemType)int.Parse(subsets[0]);
			_requiredRating = int.Parse(subsets[1]);
			_subType = int.Parse(subsets[2]);
			_itemName = subsets [3];
			_price = int.Parse(subsets[4]);
		}

		public string Serialize()
		{
			return (int)_itemInnerType + "|" + _requiredRating + "|" +  _subType + "|" + _itemName + "|" + _price;
		}
	}

	[SerializeField]
	private Items[] _items = new Items[0];

	public Items[] AllItems
	{
		get
		{
			return _items;
		}
	}

	public List<Items> GetAllItemsWithType(ItemType itemType)
	{
		var spisok = new List<Items>();

		foreach (var item in _items)
		{
			if (item.ItemInnerType == itemType)
			{
				spisok.Add(item);
			}
		}

		return spisok;
	}


	/// <summary>
	/// Returns the first entry with the same category and a SubType equal to the object's
	/// Appearance. When nothing matches, it returns the first catalog entry.
	/// </summary>
	public Items GetItem(RPGGameObject rpgGameObject)
	{
		foreach (var item in _items)
		{
			if (item.ItemInnerType == rpgGameObject.ConvertToItemType () && item.SubType == rpgGameObject.Appearance)
			{
				return item;
			}
		}

		return _items [0];
	}

	/// <summary>
	/// Maps each bought object to its entry and keeps only those of the requested category. Entries
	/// with the same category and SubType are added once, so owning two copies counts as one.
	/// </summary>
	public List<Items> GetPurchasedItemsWithType(ItemType itemType)
	{
		var spisok = new List<Items>();
		var purchasedItems = GameData.GetGameData().GetPurchasedItems();

		foreach (var item in purchasedItems)
		{
			var catalogItem = GetItem(item);

			bool alreadyContains = false;

			foreach (var i in spisok)
			{

				if (i.ItemInnerType == catalogItem.ItemInnerType && i.SubType == catalogItem.SubType)
				{
					alreadyContains = true;
					break;
				}
			}

			if (alreadyContains == false && catalogItem.ItemInnerType == itemType)
			{
				spisok.Add(catalogItem);
			}
		}

		return spisok;
	}
}
