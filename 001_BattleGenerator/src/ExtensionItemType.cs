/*
 * Maps an engine object to its shop category. Weapons map by their weapon type, and any other
 * object, including a weapon of an unlisted type, falls through to armor.
 */
using DZ_RPG_Engine;

public static class ExtensionItemType
{
    public static ItemType ConvertToItemType(this RPGGameObject rpgGameObject)
    {
        if (rpgGameObject is Weapon weapon)
        {
            switch (weapon.Weapon_Type)
            {
                case WeaponType.SmallHand:
                    return ItemType.oneHand;
                case WeaponType.LargeHand:
                    return ItemType.twoHand;
                case WeaponType.Shield:
                    return ItemType.shield;
            }
        }

        return ItemType.armor;
    }
}
