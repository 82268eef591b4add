namespace DZ_RPG_Engine
{
    /// <summary>
    /// Where a character carries an object. The numbers are the ones of
    /// TPC_Controller.DZInteractiveObject.TakingTypes, because the adapters cast one into the other
    /// and the numbers are saved. The second group are synonyms the menu and battle parts use for the
    /// same slots.
    /// </summary>
    public enum CarringType
    {
        none = 0,
        inBothHands = 1,
        inRightHand = 2,
        inLeftHand = 3,
        onLeftBelt = 4,
        onRightBelt = 5,
        onSpineRightToLeft = 6,
        onSpineLeftToRight = 7,
        onBody = 8,

        RightHand = inRightHand,
        OneHand = inRightHand,
        Side_Right = inRightHand,
        BackShort = inRightHand,
        TightBack = inRightHand,
        Shield = inLeftHand,
        Side_Left = inLeftHand,
        Belt = onLeftBelt,
        ShoulderBack = onSpineRightToLeft,
        Back = onBody,
        Body = onBody,
        BackRight = onBody
    }

    /// <summary>
    /// Kind of weapon; the number is stored in the catalogue ("type|model|mass|length") and in saves.
    /// The character part spawns only the first three kinds. The second group are synonyms.
    /// </summary>
    public enum WeaponType
    {
        oneHand = 0,
        twoHand = 1,
        shield = 2,
        Bow = 3,

        SmallHand = oneHand,
        Sword = oneHand,
        Knife = oneHand,
        Melee = oneHand,
        rigthHand = oneHand,
        LargeHand = twoHand,
        Spear = twoHand,
        Range = twoHand,
        Slingshot = twoHand,
        Shield = shield,
        WeaponShield = shield
    }
}
