using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using Xunit;

// Helpers for the character tests: an arena floor, fighters spawned from RPG data, the game's
// static registries emptied between tests.
public abstract class CharacterTest : GameTest
{
    protected CharacterTest()
    {
        ClearStatics();
        System.Console.SetOut(DebugLog);
        GameObject floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
    }

    private static readonly System.IO.StringWriter DebugLog = new System.IO.StringWriter();

    public override void Dispose()
    {
        System.IO.File.AppendAllText("/tmp/chargen/console.log", DebugLog.ToString());
        DebugLog.GetStringBuilder().Clear();
        base.Dispose();
        ClearStatics();
    }

    private static void ClearStatics()
    {
        Type init = typeof(InteractiveObject).Assembly.GetType("TPC_Controller.DZInteractiveObject.Initializer");
        ((IList)init.GetField("_allObjects").GetValue(null)).Clear();
        Clear(typeof(InteractiveObject), "_allIntrObjs");
        Clear(typeof(RPGGOTransformsManager), "_registeredRpgGOs");
        HumanAdapter.OnKillingHum = null;
        TPCGlobalEventSystem.OnDamage = null;
        TPCGlobalEventSystem.OnBlock = null;
    }

    private static void Clear(Type type, string field)
    {
        ((IDictionary)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    protected static Weapon CatalogueWeapon(int index)
    {
        return RPGObjectsAsset.Instance.GetWeapon(index);
    }

    protected static HumanCharacter Fighter(Vector3 position, float yaw, bool player, int fraction, params Weapon[] weapons)
    {
        HumanCharacter human = new HumanCharacter(position, Quaternion.Euler(0f, yaw, 0f), 0, 20f);
        human.MaxSterngth = 10f;
        human.MaxEndurence = 10f;
        human.CurrentEndurence = 10f;
        human.ControlledByPlayer = player;
        human.FractionMask = fraction;
        foreach (Weapon w in weapons)
        {
            human.ClosedOnHuman.TryCarryObject(w.CarringTypes[0], w);
        }
        return human;
    }

    protected static Human Spawn(HumanCharacter data)
    {
        return (Human)SpawnerRPGObjects.Spawn(data);
    }

    protected static HoldInteraction[] Holds(Human human)
    {
        return human.ActiveInteractions.OfType<HoldInteraction>().Where(h => h.MasterObject == human).ToArray();
    }
}

public class CharacterTests : CharacterTest
{
    [Fact]
    public void J11_PlayerAndNpcSpawnFromRpgDataHoldingTheirWeapons()
    {
        HumanCharacter playerData = Fighter(Vector3.zero, 0f, true, 1, CatalogueWeapon(3));
        HumanCharacter npcData = Fighter(new Vector3(0f, 0f, 3f), 180f, false, 2, CatalogueWeapon(8));
        npcData.MaxHealth = 40f;
        npcData.MaxSterngth = 15f;

        Human player = Spawn(playerData);
        Human npc = Spawn(npcData);
        EngineHost.RunFrames(5);

        Assert.Equal(TakingTypes.inRightHand, Holds(player).Single().TakingType);
        Assert.Equal(TakingTypes.inBothHands, Holds(npc).Single().TakingType);
        Assert.Equal("mixamorig:RightHand", Holds(player).Single().SubmessiveObject.ObjTransform.parent.name);
        Assert.Same(playerData, RPGGOTransformsManager.GetRPGGO(player.ObjTransform));
        Assert.NotNull(player.ObjTransform.GetComponent<UserController>());
        Assert.NotNull(npc.ObjTransform.GetComponent<AICharacterAdapter>());
        Assert.Equal(1 + 8 + 4 + 2, npcData.AILevelMask);
        Assert.Equal(Vector3.one * Mathf.Pow(4f, 0.1f), npc.ObjTransform.parent.localScale);
        Assert.Equal("Player", player.ObjTransform.GetComponentsInChildren<Transform>().Single(t => t.name == "mixamorig:Head").tag);
        Assert.True(player.Data.isFootsOnGround);
        Assert.Equal(new Vector3(0f, 0f, 3f), npc.ObjTransform.position);
    }
}
