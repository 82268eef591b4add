/// <summary>
/// Armory category of an item. Remote data gives it as a number, so the order is fixed.
/// </summary>
public enum ItemType
{
    oneHand = 0,
    twoHand = 1,
    shield = 2,
    armor = 3
}

/// <summary>
/// Kind of local notification. The number is the notification id given to the OS.
/// </summary>
public enum NotificationType
{
    adsInApp = 1,
    starterPackInApp = 2
}

/// <summary>
/// State of the "gold for an ad" button in the in-app store.
/// </summary>
public enum AdButtonState
{
    NoInternet,
    TimerActive,
    AdNotFound,
    FullActive
}

/// <summary>
/// Scenes by build index. 0 is the loader scene (SceneSwitcher reads 0 as "not chosen"), 1 to 3
/// are the arenas (a battle's SceneID).
/// </summary>
public enum Scene
{
    TutorialArena = 2,
    MainMenu = 4
}
