/*
 * Exercises GameData's save file and load path: a new game's items, a save-and-reload round trip,
 * recovery from an empty or unreadable file, moving legacy PlayerPrefs keys into the save, and
 * Clear. Each test calls GameData.Unload so the next GetGameData loads from the file rather than
 * returning the held instance.
 */
using System.IO;
using System.Linq;
using DZ_RPG_Engine;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    private static string SavePath => Path.Combine(Application.persistentDataPath, "gladiatorSaveFile_ver03.bin");

    [Fact]
    public void NewGameSavesAndLoadsBack()
    {
        GameData data = GameData.GetGameData();
        Weapon sword = (Weapon)data.GetPurchasedItems().Single();
        Assert.Equal(WeaponType.oneHand, sword.Weapon_Type);
        // The one owned item is the same weapon object the main character carries.
        Assert.Same(sword, data.MainCharacter.ClosedOnHuman.AllCarringObjects.Single().CarredRPGGameObject);

        data.CurrentGold = 1234;
        data.TutorialProgress = 1;
        data.Save();
        GameData.Unload();

        GameData loaded = GameData.GetGameData();
        Assert.NotSame(data, loaded);
        Assert.Equal(1234, loaded.CurrentGold);
        Assert.Equal(1, loaded.TutorialProgress);
        var carried = loaded.MainCharacter.ClosedOnHuman.AllCarringObjects.Single();
        // After reload the sword is again carried on the back and is linked to the loaded
        // character, not the old one.
        Assert.Equal(CarringType.BackShort, carried.UsedClosingType);
        Assert.Same(loaded.MainCharacter, carried.CarredRPGGameObject.CarredBy);
    }

    [Fact]
    public void EmptyOrBrokenSaveFileStartsANewGame()
    {
        // An empty file is deleted and a new game starts.
        File.WriteAllBytes(SavePath, new byte[0]);
        Assert.Equal(0, GameData.GetGameData().CurrentGold);
        Assert.False(File.Exists(SavePath));

        GameData.Unload();
        // Four junk bytes also give a new game, and it is saved over them as a longer file.
        File.WriteAllBytes(SavePath, new byte[] { 1, 2, 3, 4 });
        GameData data = GameData.GetGameData();
        Assert.Single(data.GetPurchasedItems());
        Assert.True(new FileInfo(SavePath).Length > 4);
    }

    [Fact]
    public void LegacyPrefsMoveIntoTheLoadedSaveOnce()
    {
        GameData.GetGameData().Save();
        GameData.Unload();
        PlayerPrefs.SetInt("afterStoryCurrentBattle", 3);
        PlayerPrefs.SetInt("afterStoryCurrentBattlesCount", 30);
        PlayerPrefs.SetInt("IsTutorialStarted", 1);

        GameData data = GameData.GetGameData();
        Assert.Equal(3 + 25 + 20, data.AfterStoryProgress);
        Assert.Equal(1, data.TutorialProgress);
        // Migrated keys are deleted, so a later load does not apply them again.
        Assert.False(PlayerPrefs.HasKey("afterStoryCurrentBattle"));
        Assert.False(PlayerPrefs.HasKey("IsTutorialStarted"));
    }

    [Fact]
    public void ClearSavesANewGameAndEventsReportGoldAndRating()
    {
        int gold = -1, rating = -1;
        GameData.OnGoldChanged = value => gold = value;
        GameData.OnRaitingChanged = value => rating = value;
        try
        {
            GameData data = GameData.GetGameData();
            data.CurrentGold = 50;
            // Setting 60 is stored and reported as 45. Both events fire with the stored values.
            data.CurrentProgress = 60;
            Assert.Equal(50, gold);
            Assert.Equal(45, rating);
            Assert.Equal(45, data.CurrentProgress);

            GameData.Clear();
            GameData.Unload();
            Assert.Equal(0, GameData.GetGameData().CurrentGold);
            Assert.Equal(0, GameData.GetGameData().CurrentProgress);
        }
        finally
        {
            GameData.OnGoldChanged = null;
            GameData.OnRaitingChanged = null;
        }
    }
}
