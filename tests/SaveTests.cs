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
        Assert.Equal(CarringType.BackShort, carried.UsedClosingType);
        Assert.Same(loaded.MainCharacter, carried.CarredRPGGameObject.CarredBy);
    }
}
