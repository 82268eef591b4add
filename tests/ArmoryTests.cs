/*
 * Builds the armory and stats screens from bare GameObjects, sets their private serialized fields
 * by reflection, and runs EngineHost frames to check browsing, filtering, buying, equipping, stat
 * upgrades and the menu character. ArmoryScene and StatsScene create everything under an inactive
 * root. They set the references the components need and fill the remaining UI fields with child
 * objects; only then does Open activate the root and step the engine. Gold and Own save GameData
 * at once, and Carried unloads it before reading. Each ArmoryTests instance clears the game's
 * static singletons, events and registries when it is created and when it is disposed, and starts
 * on arena 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;
using AdapterRPGtoTPC;
using BattleGenerator;
using DZ_RPG_Engine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ClothArmor = DZ_RPG_Engine.ClothArmor;
using Xunit;
using static Reflect;

// The armory screen as the menu scene holds it: the ArmoryManager, the card list with its card,
// previous/next buttons and counters, the four category tabs and the three filter tabs.
public class ArmoryScene
{
    /// <summary>
    /// Parent of every armory object; it stays inactive until Open, so the components start only
    /// after all their fields are set.
    /// </summary>
    public GameObject Root;
    public ArmoryManager Manager;
    public ItemCardPanelManager Panel;
    public ItemCardBase Card;
    /// <summary>
    /// One tab per ArmoryTabState value, in the enum's order; BrowsingTheArmory reads their
    /// positions by that index.
    /// </summary>
    public RectTransform[] CategoryTabs;
    public RectTransform[] FilterTabs;

    public ArmoryScene()
    {
        Root = new GameObject("Armory");
        Root.SetActive(false);
        Manager = Child<ArmoryManager>(Root, "ArmoryManager");
        Card = Child<ItemCardBase>(Root, "ItemCard");
        Fill(Card);
        Panel = Child<ItemCardPanelManager>(Root, "ItemCardPanel");
        // Set before Fill(Panel), which leaves any field that already holds an object, so these
        // two references survive.
        Set(Panel, "_cardInfo", Card);
        Set(Panel, "_armoryManager", Manager);
        Fill(Panel);
        // Each tab is a child named after its state, and the tab component's _currentTabState
        // holds that state.
        CategoryTabs = Enum.GetValues<ArmoryTabElement.ArmoryTabState>().Select(s =>
            Tab<ArmoryTabElement>(Root, s)).ToArray();
        FilterTabs = Enum.GetValues<ArmorySortingTab.ArmorySortingTabState>().Select(s =>
            Tab<ArmorySortingTab>(Root, s)).ToArray();
    }

    // Wakes the screen and runs its first frames (Start shows the first category; tabs slide).
    public ArmoryScene Open()
    {
        Root.SetActive(true);
        EngineHost.RunFrames(10);
        return this;
    }

    /// <summary>
    /// Returns the RectTransform rather than T because the tests read anchoredPosition.
    /// </summary>
    private static RectTransform Tab<T>(GameObject root, Enum state) where T : Component
    {
        RectTransform rect = Child<RectTransform>(root, state.ToString());
        Set(rect.gameObject.AddComponent<T>(), "_currentTabState", state);
        return rect;
    }

    public string Text(string field) => Get<Text>(Card, field).text;
    /// <summary>
    /// A field holding a GameObject is read directly; anything else is taken as a Component. Uses
    /// activeSelf, so a child counts as shown even under a hidden parent.
    /// </summary>
    public bool Shown(string field) => Get<object>(Card, field) is GameObject g ? g.activeSelf : Get<Component>(Card, field).gameObject.activeSelf;
    public Button Buy => Get<Button>(Card, "_buyButton");
    public string Counter(string field) => Get<Text>(Panel, field).text;
    public bool PreviousShown => Get<GameObject>(Panel, "_previousButton").activeSelf;
    public bool NextShown => Get<GameObject>(Panel, "_nextButton").activeSelf;
    /// <summary>
    /// Size of the panel's item list after the category and filter are applied.
    /// </summary>
    public int Listed => Get<List<ItemManagerAsset.Items>>(Panel, "_itemsList").Count;

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    // Gives every unset serialized GameObject, Text, Image and Button field its own child object.
    public static void Fill(Component owner)
    {
        foreach (FieldInfo f in owner.GetType().GetFields(Any))
        {
            // Skips static fields and any field that already holds an object, so references set by
            // hand before Fill are kept.
            if (f.IsStatic || f.GetValue(owner) is UnityEngine.Object o && o != null)
            {
                continue;
            }
            // A GameObject field gets a child named after the field, e.g. _previousButton becomes
            // a child "_previousButton" with a RectTransform.
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(owner, Child<RectTransform>(owner.gameObject, f.Name).gameObject);
            }
            else if (f.FieldType == typeof(Text) || f.FieldType == typeof(Image) || f.FieldType == typeof(Button))
            {
                Component c = Child<RectTransform>(owner.gameObject, f.Name).gameObject.AddComponent(f.FieldType);
                f.SetValue(owner, c);
            }
        }
    }

    // The tournament's current battle is on this arena (stands for the battles' TournamentAsset).
    public static void Arena(int arena)
    {
        TournamentAsset asset = ScriptableObject.CreateInstance<TournamentAsset>();
        // The arena number becomes the second |-separated field of the only battle's parameter
        // string; ResetStatics sets _instance back to null.
        Set(asset, "_battles", new[] { new TournamentAsset.BattleParameters("50|" + arena + "|||", 0) });
        SetStatic(typeof(TournamentAsset), "_instance", asset);
    }

    // Static state of the game's classes that outlives a test.
    public static void ResetStatics()
    {
        // Singletons are set to null so that none built for one test reaches the next.
        SetStatic(typeof(TournamentAsset), "_instance", null);
        SetStatic(typeof(ItemManagerAsset), "_instance", null);
        SetStatic(typeof(RPGObjectsAsset), "_instance", null);
        SetStatic(typeof(StaticCharacterCustomizator), "_human", null);
        ItemCardPanelManager.Instance = null;
        CharacterParamsCard.Instance = null;
        CharacterParamsCard.OnParameterUpgraded = null;
        CharacterParamsInAppPanel.Instance = null;
        // Handlers added by tests, such as the bought and upgraded flags, would otherwise run in
        // later tests.
        ItemCardBase.OnItemBougth = null;
        InAppsManager.OnStartManager = null;
        InAppsManager.OnEndManager = null;
        InAppsManager.difficitGold = 0;
        GameData.OnSaved = null;
        // Initializer is looked up by name in InteractiveObject's assembly; its list and the two
        // static dictionaries are emptied so objects from an earlier test are not found again.
        Type init = typeof(InteractiveObject).Assembly.GetType("TPC_Controller.DZInteractiveObject.Initializer");
        ((IList)init.GetField("_allObjects").GetValue(null)).Clear();
        ((IDictionary)typeof(InteractiveObject).GetField("_allIntrObjs", Any).GetValue(null)).Clear();
        ((IDictionary)typeof(RPGGOTransformsManager).GetField("_registeredRpgGOs", Any).GetValue(null)).Clear();
        SetStatic(typeof(TPCStaticActionListner), "_human", null);
    }

    // The menu's floor and its character, spawned where the spawner stands.
    public static Human MenuCharacter()
    {
        GameObject floor = new GameObject("Floor");
        // A 100 x 1 x 100 box centred at y = -0.5, so its top face lies at y = 0.
        floor.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        new GameObject("Spawner").AddComponent<MainCharacterSpawner>();
        // Five frames let the spawner run; the spawned Human is then read from
        // StaticCharacterCustomizator's static _human.
        EngineHost.RunFrames(5);
        return Get<Human>(null, "_human", typeof(StaticCharacterCustomizator));
    }

    public static Transform[] Held(Human human)
    {
        // Only hold interactions in which the human is the master count, giving the transforms of
        // what the model holds.
        return human.ActiveInteractions.OfType<HoldInteraction>().Where(h => h.MasterObject == human)
            .Select(h => h.SubmessiveObject.ObjTransform).ToArray();
    }

    /// <summary>
    /// GetWeapon takes the appearance first, then the type.
    /// </summary>
    public static Weapon Weapon(WeaponType type, int appearance) => RPGObjectsAsset.Instance.GetWeapon(appearance, type);

    public static void Gold(int gold)
    {
        GameData.GetGameData().CurrentGold = gold;
        GameData.GetGameData().Save();
    }

    public static void Own(params RPGGameObject[] items)
    {
        foreach (RPGGameObject item in items)
        {
            // Saved once after the loop; an empty call only saves.
            GameData.GetGameData().AddPurchasedItem(item);
        }
        GameData.GetGameData().Save();
    }

    public static RPGGameObject Carried(CarringType slot)
    {
        // Unloads GameData first, so the slot is read through a fresh GetGameData; SingleOrDefault
        // gives null for an empty slot and throws if two objects share it.
        GameData.Unload();
        return GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects
            .Where(c => c.UsedClosingType == slot).Select(c => c.CarredRPGGameObject).SingleOrDefault();
    }
}

/// <summary>
/// xUnit creates one instance per test, so the constructor and Dispose wrap every test;
/// CardLocksByRatingAndAsksForMissingGold overrides arena 1 per row.
/// </summary>
public class ArmoryTests : GameTest
{
    public ArmoryTests()
    {
        ArmoryScene.ResetStatics();
        ArmoryScene.Arena(1);
    }

    public override void Dispose()
    {
        base.Dispose();
        ArmoryScene.ResetStatics();
    }

    // The screen opens on one-handed weapons at the last unlocked card (the owned sword),
    // next steps to a locked card, a category tab and a filter tab change the list and slide.
    [Fact]
    public void BrowsingTheArmory()
    {
        ArmoryScene s = new ArmoryScene().Open();
        Assert.Equal("Legionary Sword", s.Text("_itemName"));
        Assert.Equal("Equipped", s.Text("_notFoundInfoText"));
        Assert.Equal("One-handed weapons 1/8", s.Counter("_oneHandCounterText"));
        Assert.Equal("Armor 0/6", s.Counter("_armorCounterText"));
        Assert.True(s.PreviousShown && s.NextShown);

        // false steps forward here, from the owned sword to the next card, which arena 1 still
        // locks behind the silver arena.
        s.Panel.ChangeCard(false);
        Assert.Equal("Broad Sword", s.Text("_itemName"));
        Assert.True(s.Shown("_lockItem") && s.Shown("_silverArenaIcon"));
        Assert.False(s.Buy.gameObject.activeSelf);

        s.Manager.OnShield();
        s.Panel.OnStore();
        EngineHost.RunFrames(10);
        Assert.Equal("Round Shield", s.Text("_itemName"));
        // Positions are in enum order; only the category tab at index 2 and the filter tab at
        // index 1 are expected to stand apart after the ten frames.
        Assert.Equal(new[] { 166f, 166f, 238f, 166f }, s.CategoryTabs.Select(t => t.anchoredPosition.x));
        Assert.Equal(new[] { 0f, 30f, 0f }, s.FilterTabs.Select(t => t.anchoredPosition.y));
    }

    // Closing and reopening the armory leaves each category tab listening once to each event.
    [Fact]
    public void ReopenedArmoryTabsListenOnce()
    {
        ArmoryScene s = new ArmoryScene().Open();
        // After an open, a close, a reopen and a close, every tab must have unsubscribed, leaving
        // all four events null.
        s.Root.SetActive(false);
        s.Root.SetActive(true);
        s.Root.SetActive(false);

        foreach (string e in new[] { "OnOneHandEvent", "OnTwoHandEvent", "OnShieldEvent", "OnArmorEvent" })
        {
            Assert.Null(Get<Delegate>(s.Manager, e));
        }
        s.Root.SetActive(true);
        // Four category tabs, one handler each; tabs that never unsubscribed would leave 4 x 3 =
        // 12 after three enables.
        Assert.Equal(4, Get<Delegate>(s.Manager, "OnTwoHandEvent").GetInvocationList().Length);
    }

    // ChangeArmoryState raises only the state's event and has the card list show that category.
    [Theory]
    [InlineData(ItemType.oneHand, "Legionary Sword")]
    [InlineData(ItemType.twoHand, "Long Spear")]
    [InlineData(ItemType.shield, "Round Shield")]
    [InlineData(ItemType.armor, "Padded Armor")]
    public void ChangeArmoryStateRaisesItsEventAndShowsItsCategory(ItemType state, string shown)
    {
        ArmoryScene s = new ArmoryScene().Open();
        List<ItemType> raised = new List<ItemType>();
        // Handlers are added after Open, so whatever the first category raised on start is not
        // recorded.
        s.Manager.OnOneHandEvent += () => raised.Add(ItemType.oneHand);
        s.Manager.OnTwoHandEvent += () => raised.Add(ItemType.twoHand);
        s.Manager.OnShieldEvent += () => raised.Add(ItemType.shield);
        s.Manager.OnArmorEvent += () => raised.Add(ItemType.armor);

        s.Manager.ChangeArmoryState(state);

        Assert.Equal(new[] { state }, raised);
        Assert.Equal(state, s.Manager.ArmoryCurrentState);
        Assert.Equal(shown, s.Text("_itemName"));
    }

    // The filters list every item, the unowned ones or the owned ones; when the first listed item
    // is locked (all unlocked ones are owned), the store shows it instead of reading index -1.
    [Fact]
    public void FiltersListAllUnownedOrOwnedItems()
    {
        // The default sword is appearance 3 (see the menu-character tests), so owning 0, 1 and 2
        // gives four owned one-handed items out of the eight listed at first.
        ArmoryScene.Own(ArmoryScene.Weapon(WeaponType.oneHand, 0), ArmoryScene.Weapon(WeaponType.oneHand, 1),
            ArmoryScene.Weapon(WeaponType.oneHand, 2));
        ArmoryScene s = new ArmoryScene().Open();
        Assert.Equal(8, s.Listed);
        Assert.Equal("One-handed weapons 4/8", s.Counter("_oneHandCounterText"));

        // The owned filter lists the four owned items; the unowned filter below lists the other
        // four.
        s.Panel.OnEquip();
        Assert.Equal(4, s.Listed);
        Assert.Equal("Falchion", s.Text("_itemName"));

        s.Panel.OnStore();
        Assert.Equal(4, s.Listed);
        Assert.Equal("Broad Sword", s.Text("_itemName"));
        Assert.True(s.Shown("_lockItem"));
        Assert.False(s.PreviousShown);
        Assert.True(s.NextShown);

        s.Manager.OnTwoHand();
        s.Panel.OnEquip();
        // No two-handed item is owned, so the owned filter lists nothing and the card shows its
        // not-found text instead of a name.
        Assert.Equal(0, s.Listed);
        Assert.True(s.Shown("_notFoundInfoText"));
        Assert.False(s.Shown("_itemName"));
    }

    // The catalogue ships one item per weapon and cloth of the RPG catalogue; remote settings
    // (version 1 with an item count) replace it whole.
    [Fact]
    public void CatalogueMatchesTheRpgCatalogueAndRemoteSettingsReplaceIt()
    {
        ItemManagerAsset.Items[] items = ItemManagerAsset.Instance.AllItems;
        // Counts per ItemType value in enum order, 24 in all.
        Assert.Equal(new[] { 8, 6, 4, 6 }, Enum.GetValues<ItemType>().Select(t => items.Count(i => i.ItemInnerType == t)));
        foreach (ItemManagerAsset.Items item in items)
        {
            // XLocalization.Get must return something other than the key, so every name has a
            // translation.
            Assert.NotEqual(item.ItemName, XLocalization.Get(item.ItemName));
            Assert.True(item.Price > 0 && item.RequiredRating >= 1 && item.RequiredRating <= 3);
        }

        RemoteSettings.SetForHost("itemCount", 1);
        RemoteSettings.SetForHost("item0", "1|2|4|item_two_hand_4|50");
        // Still 24: the count and the item alone do not replace the catalogue.
        Assert.Equal(24, ItemManagerAsset.Instance.AllItems.Length);
        RemoteSettings.SetForHost("remoteSettingsVersion", 1);
        // Once remoteSettingsVersion is 1 the remote list replaces it whole, and Serialize gives
        // back the exact string that was set.
        Assert.Equal("1|2|4|item_two_hand_4|50", ItemManagerAsset.Instance.AllItems.Single().Serialize());
    }

    // Buying takes the price, saves the item as owned, equips it and counts it.
    [Fact]
    public void BuyingAnItem()
    {
        // 800 gold against the 500 price leaves the 300 checked below.
        ArmoryScene.Gold(800);
        ArmoryScene s = new ArmoryScene().Open();
        bool bought = false;
        ItemCardBase.OnItemBougth += () => bought = true;
        s.Manager.OnTwoHand();
        Assert.Equal("500", s.Text("_itemPrice"));
        Assert.Equal("Buy", s.Text("_buttonText"));

        // Invoking onClick directly skips the IsUsable check that a pointer click makes.
        s.Buy.onClick.Invoke();

        Assert.True(bought);
        Assert.Equal("Equipped", s.Text("_notFoundInfoText"));
        Assert.Equal("Two-handed weapons 1/6", s.Counter("_twoHandCounterText"));
        Weapon spear = (Weapon)ArmoryScene.Carried(CarringType.inRightHand);
        Assert.Equal((WeaponType.twoHand, 1), (spear.Weapon_Type, spear.Appearance));
        Assert.Equal(300, GameData.GetGameData().CurrentGold);
        Assert.Contains(GameData.GetGameData().GetPurchasedItems(), i => i is Weapon w && w.Weapon_Type == WeaponType.twoHand);
    }

    // An unlocked card with too little gold offers the gold store with the shortfall; a card
    // above the arena's rating is locked with that arena's icon and sells nothing.
    [Theory]
    [InlineData(1, 150, "item_shield_0", true, false, false, 50)]
    [InlineData(1, 5000, "item_shield_1", false, true, false, 0)]
    [InlineData(2, 5000, "item_armor_5", false, false, true, 0)]
    public void CardLocksByRatingAndAsksForMissingGold(int arena, int gold, string name, bool inApp, bool silver, bool goldIcon, int deficit)
    {
        // Rows: an unlocked shield with 150 gold, 50 short, opens the gold store; a shield above
        // arena 1's rating shows the silver icon; armour above arena 2's rating shows the gold
        // icon.
        ArmoryScene.Arena(arena);
        ArmoryScene.Gold(gold);
        ArmoryScene s = new ArmoryScene().Open();
        ItemManagerAsset.Items item = ItemManagerAsset.Instance.AllItems.Single(i => i.ItemName == name);

        // The card is configured directly with the chosen item instead of being reached by
        // browsing.
        s.Card.CardConfiguration(item);

        bool locked = silver || goldIcon;
        Assert.Equal(locked, s.Shown("_lockItem"));
        Assert.Equal((silver, goldIcon), (s.Shown("_silverArenaIcon"), s.Shown("_goldArenaIcon")));
        Assert.Equal(inApp, s.Shown("_inAppButton"));
        Assert.Equal(!locked && !inApp, s.Buy.gameObject.activeSelf);
        Assert.Equal(item.Price.ToString(), s.Text("_itemPrice"));
        // On locked cards the state text must be shown and read exactly "You need more glory"; on
        // the others, not both.
        Assert.Equal(locked, s.Shown("_cardStateInfoText") && s.Text("_cardStateInfoText") == "You need more glory");
        Assert.Equal(deficit, InAppsManager.difficitGold);
    }

    // An owned item's card offers Equip; equipping it puts it in its slot on the saved
    // character, the shield beside the sword, armour on the body.
    [Fact]
    public void EquippingOwnedItems()
    {
        ArmoryScene.Own(ArmoryScene.Weapon(WeaponType.shield, 0), RPGObjectsAsset.Instance.GetCloth(1));
        ArmoryScene s = new ArmoryScene().Open();
        s.Manager.OnShield();
        Assert.Equal("Equip", s.Text("_buttonText"));

        // The first click equips the shield; after switching to armour, the second click equips
        // the armour on the card.
        s.Buy.onClick.Invoke();
        s.Manager.OnArmor();
        s.Buy.onClick.Invoke();

        Assert.Equal("Equipped", s.Text("_notFoundInfoText"));
        Weapon shield = (Weapon)ArmoryScene.Carried(CarringType.inLeftHand);
        Assert.Equal((WeaponType.shield, 0), (shield.Weapon_Type, shield.Appearance));
        Assert.Equal(1, ArmoryScene.Carried(CarringType.onBody).Appearance);
        // The right hand still holds appearance 3, the default sword.
        Assert.Equal(3, ArmoryScene.Carried(CarringType.inRightHand).Appearance);
    }

    // Each weapon kind is its own item type; anything else is armour.
    [Theory]
    [InlineData(WeaponType.oneHand, ItemType.oneHand)]
    [InlineData(WeaponType.twoHand, ItemType.twoHand)]
    [InlineData(WeaponType.shield, ItemType.shield)]
    [InlineData(WeaponType.Bow, ItemType.armor)]
    public void ItemTypeOfEachWeaponKind(WeaponType kind, ItemType expected)
    {
        Weapon weapon = new Weapon(Vector3.zero, Quaternion.identity, kind, 0, 1f, 1f);
        Assert.Equal(expected, weapon.ConvertToItemType());
        Assert.Equal(ItemType.armor, RPGObjectsAsset.Instance.GetCloth(0).ConvertToItemType());
    }
    // Each + adds a point at (value - 9) x 100 gold to the pending total; confirm pays and
    // saves; the stats card moves the armory camera to the stats view and back when it closes.
    [Fact]
    public void UpgradingStats()
    {
        // 400 gold pays exactly for the points clicked below: at (value - 9) x 100, health 10 and
        // 11 cost 100 and 200, and strength 10 costs 100.
        ArmoryScene.Gold(400);
        bool upgraded = false;
        CharacterParamsCard.OnParameterUpgraded += () => upgraded = true;
        StatsScene s = new StatsScene().Open();
        Assert.Equal(s.StatView.position, s.Camera.position);

        s.Health.Click();
        EngineHost.Step();
        s.Health.Click();
        EngineHost.Step();
        s.Strength.Click();
        // Health shows the pending 12, its next point at (12 - 9) x 100 = 300, and a total of 100
        // + 200 + 100 = 400.
        Assert.Equal("12", Get<Text>(s.Health, "_value").text);
        Assert.Equal("300", Get<Text>(s.Health, "_price").text);
        Assert.Equal("400", Get<Text>(s.Card, "_totalText").text);
        Assert.Equal("2", Get<Text>(s.Card, "_healthCounterText").text);

        s.Card.ConfirmPurchaseStat();
        Assert.True(upgraded);
        UnityEngine.Object.Destroy(s.Card.gameObject);
        EngineHost.Step();
        Assert.Equal(s.StartView.position, s.Camera.position);
        // Unloaded and read again, the saved character has two more health points, one more
        // strength point, and no gold left.
        GameData.Unload();
        HumanCharacter hero = GameData.GetGameData().MainCharacter;
        Assert.Equal((12f, 11f, 10f), (hero.MaxHealth, hero.MaxSterngth, hero.MaxEndurence));
        Assert.Equal(0, GameData.GetGameData().CurrentGold);
    }

    // Short of gold, + opens the popup with the deficit (hidden by a click outside it); cancel
    // drops the unconfirmed points.
    [Fact]
    public void StatDeficitPanelAndCancel()
    {
        ArmoryScene.Gold(150);
        StatsScene s = new StatsScene().Open();
        // From 150 gold the first point costs 100, leaving 50, which is less than the next point's
        // 200; after a step the + becomes the money button.
        s.Health.Click();
        EngineHost.Step();
        Assert.True(Get<Image>(s.Health, "_buttonMoney").gameObject.activeSelf);
        Assert.False(Get<GameObject>(s.Health, "_buttonPlus").activeSelf);

        // The second click opens the popup with a deficit of 200 - 50 = 150.
        s.Health.Click();
        GameObject popup = Get<GameObject>(s.InApp, "_inAppPanel");
        Assert.True(popup.activeSelf);
        Assert.Equal("150", Get<Text>(s.InApp, "_amountText").text);
        Assert.Equal(150, InAppsManager.difficitGold);
        EngineHost.RunFrames(30);
        // A press at (500, 500), expected to fall outside the popup, hides it and clears the
        // deficit.
        Input.mousePosition = new Vector3(500f, 500f, 0f);
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        Assert.False(popup.activeSelf);
        Assert.Equal(0, InAppsManager.difficitGold);

        // Cancel drops the pending point: health reads 10 in memory and on the card, and the total
        // card hides.
        s.Card.CancelPurchaseStat();
        Assert.Equal(10f, GameData.GetGameData().MainCharacter.MaxHealth);
        Assert.Equal("10", Get<Text>(s.Health, "_value").text);
        Assert.False(Get<GameObject>(s.Card, "_totalCard").activeSelf);
    }

    // A stat at 29 costs (29 - 9) x 100; at 30 it is capped: no price, no more points.
    [Fact]
    public void StatPriceAndCap()
    {
        GameData.GetGameData().MainCharacter.MaxSterngth = 29;
        ArmoryScene.Gold(5000);
        StatsScene s = new StatsScene().Open();
        // Its next point costs (29 - 9) x 100 = 2000.
        Assert.Equal("2000", Get<Text>(s.Strength, "_price").text);

        s.Strength.Click();
        EngineHost.Step();
        // At 30 the second click adds nothing, so the counter stays at 1.
        s.Strength.Click();

        // The pending point is already on the in-memory character before any confirm.
        Assert.Equal(30f, GameData.GetGameData().MainCharacter.MaxSterngth);
        Assert.Equal("1", Get<Text>(s.Card, "_strengthCounterText").text);
        Assert.False(Get<Text>(s.Strength, "_price").enabled);
        Assert.True(Get<Text>(s.Strength, "_atMaxText").gameObject.activeSelf);
        Assert.False(s.Strength.GetComponent<Button>().interactable);
    }

    // The menu character is the saved character with its sword in hand; a drag turns it,
    // releasing lets it turn back; the strength bar shows an unsaved rise.
    [Fact]
    public void MenuCharacterSpawnsTurnsAndShowsItsStats()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        Human hero = ArmoryScene.MenuCharacter();
        new GameObject("Rotater").AddComponent<MainCharacterRotater>();
        GameObject bars = new GameObject("Stats");
        // The bars' parent starts inactive, so the bar's fields are filled before its components
        // start.
        bars.SetActive(false);
        bars.AddComponent<MainCharacterParamsDelta>();
        ShowerCharParamDelta bar = ArmoryScene.Child<ShowerCharParamDelta>(bars, "Strength");
        ArmoryScene.Fill(bar);
        bars.SetActive(true);
        EngineHost.Step();
        Assert.Same(GameData.GetGameData().MainCharacter, RPGGOTransformsManager.GetRPGGO(hero.ObjTransform));
        // The model is registered to the saved MainCharacter itself and holds appearance 3, the
        // default sword.
        Assert.Equal(3, RPGGOTransformsManager.GetRPGGO(ArmoryScene.Held(hero).Single()).Appearance);

        // A press at x = 100 and a drag to x = 200, 100 pixels right, should turn the character to
        // 340 degrees about y, 20 degrees the negative way.
        Input.mousePosition = new Vector3(100f, 0f, 0f);
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        Input.mousePosition = new Vector3(200f, 0f, 0f);
        EngineHost.Step();
        Assert.Equal(340f, hero.ObjTransform.eulerAngles.y, 1);
        Input.SetMouseButton(0, false);
        // After release, 120 frames bring it back to within 1 degree of no rotation.
        EngineHost.RunFrames(120);
        Assert.True(Quaternion.Angle(Quaternion.identity, hero.ObjTransform.rotation) < 1f);

        // The rise is made in memory only; 40 frames later the saved bar shows the saved 10 at
        // 0.168 and the current bar shows 20 at 0.336, twice as much, in green.
        GameData.GetGameData().MainCharacter.MaxSterngth = 20f;
        EngineHost.RunFrames(40);
        Image saved = Get<Image>(bar, "_saved"), current = Get<Image>(bar, "_current");
        Assert.Equal(0.168f, saved.fillAmount, 3);
        Assert.Equal(0.336f, current.fillAmount, 3);
        Assert.Equal(new Color(0, 0.5f, 0, 1), current.color);
    }

    // On the menu character: equipping a shield, then new armour, keeps the sword in the right
    // hand and replaces the old armour, on the model and in the saved character.
    [Fact]
    public void EquippingOnTheMenuCharacterKeepsTheSword()
    {
        ClothArmor old = RPGObjectsAsset.Instance.GetCloth(0);
        ArmoryScene.Own(ArmoryScene.Weapon(WeaponType.shield, 0), old, RPGObjectsAsset.Instance.GetCloth(1));
        // The old armour is owned, worn and saved before the character spawns, so the model starts
        // wearing it.
        GameData.GetGameData().MainCharacter.ClosedOnHuman.TryCarryObject(CarringType.onBody, old);
        GameData.GetGameData().Save();
        Human hero = ArmoryScene.MenuCharacter();
        ArmoryScene s = new ArmoryScene().Open();

        s.Manager.OnShield();
        s.Buy.onClick.Invoke();
        s.Manager.OnArmor();
        s.Buy.onClick.Invoke();
        EngineHost.RunFrames(5);

        Assert.Equal(3, ((Weapon)ArmoryScene.Carried(CarringType.inRightHand)).Appearance);
        Assert.Equal(0, ((Weapon)ArmoryScene.Carried(CarringType.inLeftHand)).Appearance);
        Assert.Equal(1, ArmoryScene.Carried(CarringType.onBody).Appearance);
        // OrderBy sorts the tuples by item type, then by appearance; exactly three held pieces
        // means the old armour has left the model.
        Assert.Equal(new[] { (ItemType.oneHand, 3), (ItemType.shield, 0), (ItemType.armor, 1) }, ArmoryScene.Held(hero)
            .Select(t => RPGGOTransformsManager.GetRPGGO(t)).Select(o => (o.ConvertToItemType(), o.Appearance)).OrderBy(x => x));
    }
}

// The stats card of the armory: the camera with its two views, the card with its three + buttons
// and the "buy gold" popup.
public class StatsScene
{
    public GameObject Root;
    public Transform Camera, StartView, StatView;
    public CharacterParamsCard Card;
    public CharacterParamsSetting Health, Strength, Endurance;
    public CharacterParamsInAppPanel InApp;

    public StatsScene()
    {
        Root = new GameObject("Stats");
        Root.SetActive(false);
        Camera = ArmoryScene.Child<ArmoryMenuCameraController>(Root, "Camera").transform;
        StartView = new GameObject("Start").transform;
        StatView = new GameObject("Stat").transform;
        // The start view stays at the origin and the stat view moves to (1, 2, 3), so the tests
        // can tell where the camera is.
        StatView.position = new Vector3(1f, 2f, 3f);
        Set(Camera.GetComponent<ArmoryMenuCameraController>(), "_startPoint", StartView);
        Set(Camera.GetComponent<ArmoryMenuCameraController>(), "_charStatPoint", StatView);
        InApp = ArmoryScene.Child<CharacterParamsInAppPanel>(Root, "InApp");
        ArmoryScene.Fill(InApp);
        Card = ArmoryScene.Child<CharacterParamsCard>(Root, "Card");
        ArmoryScene.Fill(Card);
        Health = Setting("Health");
        Strength = Setting("Strength");
        Endurance = Setting("Endurance");
    }

    private CharacterParamsSetting Setting(string type)
    {
        RectTransform rect = ArmoryScene.Child<RectTransform>(Card.gameObject, type);
        // The Button is added before the setting; StatPriceAndCap later finds it with
        // GetComponent<Button>.
        rect.gameObject.AddComponent<Button>();
        CharacterParamsSetting setting = rect.gameObject.AddComponent<CharacterParamsSetting>();
        // _type is parsed from the same name, so Health, Strength and Endurance must be names in
        // that field's enum.
        FieldInfo f = typeof(CharacterParamsSetting).GetField("_type", Any);
        f.SetValue(setting, Enum.Parse(f.FieldType, type));
        ArmoryScene.Fill(setting);
        return setting;
    }

    public StatsScene Open()
    {
        Root.SetActive(true);
        EngineHost.Step();
        return this;
    }
}
