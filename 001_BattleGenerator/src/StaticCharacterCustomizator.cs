/*
 * Equips the GameData main character with clothing or weapons on two levels: the saved carry slots
 * in ClosedOnHuman and, once a figure is spawned, the hold interactions of that scene figure.
 * LoadCharOnScene spawns the figure or rebinds an existing one and stores the pose, which Reload
 * reuses after slot changes. _human, lastPos and lastRot are static and shared by every call.
 * Slots conflict by type: a Belt item excludes both side slots and the reverse, while the two
 * sides do not exclude each other.
 */
using DZ_RPG_Engine;
using TPC_Controller.DZInteractiveObject;
using ClothArmor = DZ_RPG_Engine.ClothArmor;
using UnityEngine;

public class StaticCharacterCustomizator
{
    /// <summary>
    /// The spawned figure; it stays null until LoadCharOnScene runs, and each ClothObject overload
    /// branches on it.
    /// </summary>
    static Human _human;

    static Vector3 lastPos;
    static Quaternion lastRot;

    /// <summary>
    /// With a live figure, only points its HumanAdapter at the current MainCharacter, without
    /// respawning. Otherwise writes the pose into MainCharacter and spawns from it. The pose is
    /// stored either way so Reload can repeat the call.
    /// </summary>
    public static void LoadCharOnScene(Vector3 position, Quaternion rotation)
    {
        lastPos = position;
        lastRot = rotation;
        if(_human != null && _human.ObjTransform != null)
        {
            _human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject = GameData.GetGameData().MainCharacter;
        }
        else
        {
            GameData.GetGameData().MainCharacter.Position    = position;
            GameData.GetGameData().MainCharacter.Orientation = rotation;

            _human = AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(GameData.GetGameData().MainCharacter) as Human;
        }

    }

    /// <summary>
    /// Without a figure, the first Back slot decides: the same cloth ends the call, and anything
    /// else is released before the cloth is carried on Back.
    /// </summary>
    static bool ClothObject(ClothArmor cloth)
    {
        if (_human == null)
        {
            foreach (var item in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
            {
                if(item.UsedClosingType == CarringType.Back)
                {
                    if(item.CarredRPGGameObject as ClothArmor == cloth)
                        return true;

                    GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                    break;
                }
            }

            GameData.GetGameData().MainCharacter.ClosedOnHuman.TryCarryObject(CarringType.Back, cloth);
            Reload();
            return true;
        }

        // With a figure, a held cloth with the same Appearance is just remapped to the new cloth
        // object, so no respawn or slot change happens.
        foreach (var interaction in _human.ActiveInteractions)
        {
            var hold = interaction as HoldInteraction;
            if (hold == null)
                continue;

            var heldCloth = AdapterRPGtoTPC.RPGGOTransformsManager.GetRPGGO(hold.SubmessiveObject.ObjTransform) as ClothArmor;
            if (heldCloth == null)
                continue;

            if (heldCloth.Appearance == cloth.Appearance)
            {
                AdapterRPGtoTPC.RPGGOTransformsManager.Add(hold.SubmessiveObject.ObjTransform, cloth);
                return true;
            }
        }

        // Otherwise the Back hold and slot are cleared, the cloth is carried, and Reload rebinds
        // the figure.
        DestroyBlockedClosedObject(TakingTypes.Back);
        GameData.GetGameData().MainCharacter.ClosedOnHuman.TryCarryObject(CarringType.Back, cloth);
        Reload();
        return true;
    }

    /// <summary>
    /// Clears both the figure's holds and the saved slots that block takeType: the same type,
    /// either side when takeType is Belt, and Belt when it is a side. Requires _human to be set.
    /// </summary>
    static void DestroyBlockedClosedObject(TakingTypes takeType)
    {
        foreach (var interaction in _human.ActiveInteractions)
        {
            var hold = interaction as HoldInteraction;
            if (hold != null)
            {
                if (takeType == hold.TakingType)
                {                    
                    hold.Break();
                    GameObject.Destroy(hold.SubmessiveObject.ObjTransform.gameObject);
                }
                else if (takeType == TakingTypes.Belt)
                {
                    if (hold.TakingType == TakingTypes.Side_Left || hold.TakingType == TakingTypes.Side_Right)
                    {
                        hold.Break();
                        GameObject.Destroy(hold.SubmessiveObject.ObjTransform.gameObject);
                    } 
                } 
                else if (hold.TakingType == TakingTypes.Belt)
                {
                    if (takeType == TakingTypes.Side_Left || takeType == TakingTypes.Side_Right)
                    {
                        hold.Break();
                        GameObject.Destroy(hold.SubmessiveObject.ObjTransform.gameObject);
                    }
                }
            }
        }

        // TakingTypes converts to CarringType by underlying value; only Belt is mapped by name.
        var carryType = (CarringType)takeType;
        if (takeType == TakingTypes.Belt)
            carryType = CarringType.Belt;

        var done = false;
        // The scan restarts after every Breake call and ends only after a full pass releases
        // nothing.
        while (!done)
        {
            done = true;
            foreach (var item in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
            {
                if (item.UsedClosingType == carryType)
                {
                    GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                    done = false;
                    break;
                }
                else if (item.UsedClosingType == CarringType.Belt)
                {
                    if (carryType == CarringType.Side_Left || carryType == CarringType.Side_Right)
                    {
                        GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                        done = false;
                        break;
                    } 
                } 
                else if (carryType == CarringType.Belt)
                {
                    if (item.UsedClosingType == CarringType.Side_Left || item.UsedClosingType == CarringType.Side_Right)
                    {
                        GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                        done = false;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// After GameData.Unload, the figure is pointed at the MainCharacter that GameData returns
    /// next.
    /// </summary>
    public static void Unload()
    {
        GameData.Unload();

        if( _human != null && _human.ObjTransform != null && 
            _human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>() != null)
        {
            _human.ObjTransform.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject = GameData.GetGameData().MainCharacter;
        }
    }

    /// <summary>
    /// Returns the object in the first slot of that type, or null when no such slot is used.
    /// </summary>
    public static RPGGameObject HasObjectIn(CarringType carringType)
    {
        foreach (var item in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
        {
            if(item.UsedClosingType == carringType)
            {
                return item.CarredRPGGameObject;
            }
        }
        return null;
    }


    /// <summary>
    /// Weapon is tested before ClothArmor; any other type is ignored.
    /// </summary>
    public static void ClothObject(RPGGameObject rpgObject)
    {
        if (rpgObject is Weapon)
        {
            ClothObject(rpgObject as Weapon);
            return;
        }        
        if (rpgObject is ClothArmor)
        {
            ClothObject(rpgObject as ClothArmor);
            return;
        }
    }

    public static void Save()
    {
        GameData.GetGameData().Save();
    }

    static bool ClothObject(Weapon weapon)
    {
        if (_human == null)
        {
            // Slot choice: a Bow goes to Belt, a Shield to Side_Left, and every other weapon to
            // Side_Right.
            var type = CarringType.Side_Right;

            if (weapon.Weapon_Type == WeaponType.Bow)
                type = CarringType.Belt;

            if (weapon.Weapon_Type == WeaponType.Shield)
                type = CarringType.Side_Left;

            var done = false;
            // Releases the same slot, any Belt item, and for a Belt weapon both sides, rescanning
            // after each release as in DestroyBlockedClosedObject.
            while (!done)
            {
                done = true;
                foreach (var item in GameData.GetGameData().MainCharacter.ClosedOnHuman.AllCarringObjects)
                {
                    if (item.UsedClosingType == type)
                    {
                        GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                        done = false;
                        break;
                    }
                    else if (item.UsedClosingType == CarringType.Belt)
                    {
                        GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                        done = false;
                        break;
                    }
                    else if (type == CarringType.Belt)
                    {
                        if (item.UsedClosingType == CarringType.Side_Left)
                        {
                            GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                            done = false;
                            break;
                        } 
                        else if (item.UsedClosingType == CarringType.Side_Right)
                        {
                            GameData.GetGameData().MainCharacter.ClosedOnHuman.Breake(item.CarredRPGGameObject);
                            done = false;
                            break;
                        } 
                    }
                }
            }

            // The weapon is written into a saved slot only in this figure-less branch.
            GameData.GetGameData().MainCharacter.ClosedOnHuman.TryCarryObject(type, weapon);

            Reload();
            return true;
        }



        var takeType = TakingTypes.Side_Right;

        switch (weapon.Weapon_Type)
        {
            case WeaponType.Bow:
                takeType = TakingTypes.Belt;
                break;

            case WeaponType.Shield:
                takeType = TakingTypes.Side_Left;
                break;
        }
        DestroyBlockedClosedObject(takeType);

        // The weapon is spawned at the figure's position and starts a take interaction into the
        // chosen hold, rather than being carried in a slot here.
        var meleeWeapon = AdapterRPGtoTPC.SpawnerRPGObjects.Spawn(weapon) as MeleeWeapon;
        meleeWeapon.ObjTransform.position = _human.ObjTransform.position;
        meleeWeapon.StartTakeInteraction(_human, takeType, true);

        return true;
    }

    /// <summary>
    /// Acts only with a live figure, repeating LoadCharOnScene with the stored pose so the figure
    /// is rebound to MainCharacter.
    /// </summary>
    static void Reload()
    {
        if (_human == null || _human.ObjTransform == null)
            return;

        LoadCharOnScene(lastPos, lastRot);
    }
}
