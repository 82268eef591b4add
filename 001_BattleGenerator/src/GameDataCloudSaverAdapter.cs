/*
 * Converts game data to and from the flat string fields that CloudSaver stores. GetDataToSave
 * reads gold, progress, character stats, equipped and purchased items, tutorial state, completed
 * purchases and dated rewards into named strings. OnDataLoaded writes back whichever named fields
 * arrived, ignoring unknown names and null values, then saves. Items travel as comma-joined short
 * codes, and weapons and cloth are looked up again by appearance in RPGObjectsAsset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DZ_RPG_Engine;
using PlayFab.ClientModels;
using UnityEngine;

public class GameDataCloudSaverAdapter : ICloudSaverAdapter
{
    
    public Dictionary<string, string> GetDataToSave()
    {
        var gameData = GameData.GetGameData();
        var mainCharacter = gameData.MainCharacter;

        var result = new Dictionary<string, string>();
        result.Add("gold", gameData.CurrentGold.ToString());
        result.Add("progress", gameData.CurrentProgress.ToString());
        result.Add("maxHp", mainCharacter.MaxHealth.ToString(CultureInfo.InvariantCulture));
        result.Add("maxSterngth", mainCharacter.MaxSterngth.ToString(CultureInfo.InvariantCulture));
        result.Add("maxEndurance", mainCharacter.MaxEndurence.ToString(CultureInfo.InvariantCulture));
        result.Add("clothedItems", Serialize(mainCharacter.ClosedOnHuman.AllCarringObjects));
        result.Add("puchasedItems", Serialize(gameData.GetPurchasedItems()));
        result.Add("tutorialProgress", gameData.TutorialProgress.ToString());
        result.Add("afterStoryProgress", gameData.AfterStoryProgress.ToString());
        result.Add("complitedNonConcumeblePurchases", Serialize(gameData.ComplitedNonConcumeblePurchases));
        result.Add("rewardsByDates", Serialize(gameData.RewardsByDates));
        return result;
    }

    public void OnDataLoaded(Dictionary<string, UserDataRecord> updatedFields)
    {
        // An empty set of fields returns without saving.
        if (!updatedFields.Any())
        {
            return;
        }

        var mainCharacter = GameData.GetGameData().MainCharacter;

        foreach (var updatedField in updatedFields)
        {
            string value = updatedField.Value.Value;
            
            // Null record values are skipped, leaving that part of the local data as it is.
            if (value == null)
            {
                continue;
            }

            switch (updatedField.Key)
            {
                case "gold":
                    GameData.GetGameData().CurrentGold = int.Parse(value);
                    break;
                case "progress":
                    GameData.GetGameData().CurrentProgress = int.Parse(value);
                    break;
                case "maxHp":
                    mainCharacter.MaxHealth = int.Parse(value);
                    break;
                case "maxSterngth":
                    mainCharacter.MaxSterngth = int.Parse(value);
                    break;
                case "maxEndurance":
                    mainCharacter.MaxEndurence = int.Parse(value);
                    break;
                case "puchasedItems":
                    // The purchased list is cleared and rebuilt, so items missing from the cloud
                    // text are removed locally.
                    GameData.GetGameData().ClearPuchasedItems();
                    foreach (var rpg in DeserializeRPGs(value))
                    {
                        GameData.GetGameData().AddPurchasedItem(rpg);
                    }
                    break;
                case "tutorialProgress":
                    GameData.GetGameData().TutorialProgress = int.Parse(value);
                    break;
                case "afterStoryProgress":
                    GameData.GetGameData().AfterStoryProgress = int.Parse(value);
                    break;
                case "complitedNonConcumeblePurchases":
                    GameData.GetGameData().ComplitedNonConcumeblePurchases = DeserializeStrings(value).ToList();
                    break;
                case "rewardsByDates":
                    GameData.GetGameData().RewardsByDates = DeserializeRewards(value).ToList();
                    break;
            }
        }
        
        // Equipped items are handled after the loop so purchased items from the same load are
        // already in place for FindPuchasedRpgObject to match.
        if (updatedFields.ContainsKey("clothedItems"))
        {
            // Everything currently worn is taken off one item at a time before the stored set is
            // put back on.
            while (mainCharacter.ClosedOnHuman.AllCarringObjects.Any())
            {
                mainCharacter.ClosedOnHuman.Breake(mainCharacter.ClosedOnHuman.AllCarringObjects.First().CarredRPGGameObject);
            }

            foreach (var carried in DeserializeCarrieds(updatedFields["clothedItems"].Value))
            {
                mainCharacter.ClosedOnHuman.TryCarryObject(carried.UsedClosingType, FindPuchasedRpgObject(carried));
            }
        }
        
        GameData.GetGameData().Save();
    }

    /// <summary>
    /// Returns the first purchased item whose appearance and item type match the carried one, or
    /// null when none matches. This links the equipped slot to the owned object rather than to the
    /// object returned by DeserializeRPG.
    /// </summary>
    private static RPGGameObject FindPuchasedRpgObject(CarredObject carredObject)
    {
        foreach (var rpg in GameData.GetGameData().GetPurchasedItems())
        {
            if (rpg.Appearance == carredObject.CarredRPGGameObject.Appearance &&
                ExtensionItemType.ConvertToItemType(rpg) == ExtensionItemType.ConvertToItemType(carredObject.CarredRPGGameObject))
            {
                return rpg;
            }
        }

        return null;
    }

    private string Serialize(IEnumerable<CarredObject> carredObjects)
    {
        // Each entry is the slot type as an integer followed by the item code; for example, slot 2
        // holding weapon appearance 5 of type 1 gives "2w5:1".
        return string.Join(",", carredObjects.Select(o => (int)o.UsedClosingType + Serialize(o.CarredRPGGameObject)).ToArray());
    }

    private string Serialize(IEnumerable<RPGGameObject> rpgGameObjects)
    {
        return string.Join(",", rpgGameObjects.Select(Serialize).ToArray());
    }

    private string Serialize(IEnumerable<string> strings)
    {
        return string.Join(",", strings.ToArray());
    }

    private string Serialize(IEnumerable<GameData.GoldRewardByDate> rewards)
    {
        return string.Join(",", rewards.Select(Serialize).ToArray());
    }

    /// <summary>
    /// Weapons become "w" plus appearance, a colon and the weapon type number, and cloth armor
    /// becomes "c" plus appearance, such as "w5:1" or "c3". Any other item gives empty text.
    /// </summary>
    private string Serialize(RPGGameObject rpgGameObject)
    {
        if (rpgGameObject is Weapon weapon)
        {
            return string.Format("w{0}:{1}", weapon.Appearance, (int)weapon.Weapon_Type);
        }

        if (rpgGameObject is ClothArmor armor)
        {
            return string.Format("c{0}", armor.Appearance);
        }

        return string.Empty;
    }
    
    private string Serialize(GameData.GoldRewardByDate reward)
    {
        // Fields are joined with "|" and the date is written in the invariant culture, which
        // DeserializeReward also uses, so it reads back the same on any device locale.
        return string.Format("{0}|{1}|{2}", reward.Gold, reward.Date.ToString(CultureInfo.InvariantCulture), reward.ID);
    }

    private IEnumerable<CarredObject> DeserializeCarrieds(string serialized)
    {
        // Empty text is handled here because splitting it would yield one empty entry rather than
        // none.
        if (string.IsNullOrEmpty(serialized))
        {
            return new List<CarredObject>();
        }

        return serialized.Split(',').Select(DeserializeCarried);
    }

    private CarredObject DeserializeCarried(string serialized)
    {
        // The slot number is the text before the first "w" or "c", so "2w5:1" gives slot 2 with
        // item code "w5:1", and "0c3" gives slot 0 with "c3".
        int rpgStartIndex = serialized.IndexOf("w", StringComparison.Ordinal);
        if (rpgStartIndex < 0)
        {
            rpgStartIndex = serialized.IndexOf("c", StringComparison.Ordinal);
        }

        var carryingType = (CarringType)int.Parse(serialized.Substring(0, rpgStartIndex));

        return new CarredObject(carryingType, DeserializeRPG(serialized.Substring(rpgStartIndex)));
    }

    private IEnumerable<RPGGameObject> DeserializeRPGs(string serialized)
    {
        if (string.IsNullOrEmpty(serialized))
        {
            return new List<RPGGameObject>();
        }

        return serialized.Split(',').Select(DeserializeRPG);
    }

    /// <summary>
    /// No empty check is needed here: RemoveEmptyEntries turns empty text into an empty sequence.
    /// </summary>
    private IEnumerable<string> DeserializeStrings(string serialized)
    {
        return serialized.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }

    private IEnumerable<GameData.GoldRewardByDate> DeserializeRewards(string serialized)
    {
        if (string.IsNullOrEmpty(serialized))
        {
            return new List<GameData.GoldRewardByDate>();
        }

        return serialized.Split(',').Select(DeserializeReward);
    }

    private RPGGameObject DeserializeRPG(string serialized)
    {
        // Reverses the item codes: "w5:1" splits after the "w" into appearance 5 and weapon type
        // 1. Text not starting with "w" is read as cloth, using the digits after its first
        // character.
        if (serialized[0] == 'w')
        {
            string[] split = serialized.Substring(1).Split(':');
            int appearance = int.Parse(split[0]);
            WeaponType weaponType = (WeaponType) int.Parse(split[1]);
            return RPGObjectsAsset.Instance.GetWeapon(appearance, weaponType);
        }
        else
        {
            int appearance = int.Parse(serialized.Substring(1));
            return RPGObjectsAsset.Instance.GetCloth(appearance);
        }
    }
    
    private GameData.GoldRewardByDate DeserializeReward(string serialized)
    {
        // Splits the text written by the reward serializer back into gold, invariant-culture date
        // and ID, in that order.
        var split = serialized.Split('|');
        return new GameData.GoldRewardByDate(int.Parse(split[0]), DateTime.Parse(split[1], CultureInfo.InvariantCulture), split[2]);
    }
}
