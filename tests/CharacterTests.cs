/*
 * Provides the shared helpers for the character tests and end-to-end tests that run the game loop.
 * These cover spawning, movement, ledge hanging, damage and kills, HUD bars, taking and dropping
 * weapons, NPC behaviour and kill-camera slow motion, plus a time-scale limit test. The base class
 * empties several static registries and events by reflection before and after each test, and lays
 * a floor whose top is y 0. Tests spawn fighters from RPG data, step EngineHost for a counted
 * number of frames or until a condition holds, and then inspect components, interactions and data.
 */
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
        // The floor is a 100 × 1 × 100 box centred at y −0.5, so its top face lies exactly at y 0,
        // where fighters are placed.
        GameObject floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
    }

    public override void Dispose()
    {
        // The base cleanup runs first, and then the registries are emptied again so nothing from
        // this test reaches the next.
        base.Dispose();
        ClearStatics();
    }

    /// <summary>
    /// Empties by reflection the Initializer object list, the interactive-object and
    /// registered-transform dictionaries, the kill, damage and block handlers, the kick joystick
    /// position and the static action listener's fields. Without this, objects and handlers from an
    /// earlier test would still be found and invoked in the next one.
    /// </summary>
    private static void ClearStatics()
    {
        Type init = typeof(InteractiveObject).Assembly.GetType("TPC_Controller.DZInteractiveObject.Initializer");
        ((IList)init.GetField("_allObjects").GetValue(null)).Clear();
        Clear(typeof(InteractiveObject), "_allIntrObjs");
        Clear(typeof(RPGGOTransformsManager), "_registeredRpgGOs");
        HumanAdapter.OnKillingHum = null;
        TPCGlobalEventSystem.OnDamage = null;
        TPCGlobalEventSystem.OnBlock = null;
        TPC_Controller.UI.KickActivator.CurrentJoystickPositionUnclamped = Vector2.zero;
        // Both private statics of TPCStaticActionListner are set to null, so it no longer refers
        // to a character from the previous test.
        typeof(TPCStaticActionListner).GetField("_human", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(TPCStaticActionListner).GetField("_tpcTransform", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// The named field must be a non-public static that holds an IDictionary; a wrong name makes
    /// GetField return null and the call throw.
    /// </summary>
    private static void Clear(Type type, string field)
    {
        ((IDictionary)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    protected static Weapon CatalogueWeapon(int index)
    {
        return RPGObjectsAsset.Instance.GetWeapon(index);
    }

    /// <summary>
    /// Builds a fighter's RPG data, not its scene object. The fourth constructor value is 20, which
    /// the tests treat as full health; strength and endurance are both 10, and endurance starts
    /// full. The tests use FractionMask 1 for the player and 2 for NPCs, and each weapon is carried
    /// in its first listed carrying type, with a refused carry ignored.
    /// </summary>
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
        // The cast throws InvalidCastException if the spawner returns anything other than a Human.
        return (Human)SpawnerRPGObjects.Spawn(data);
    }

    // A player with sword #3 facing an NPC with sword #0 one metre away; the NPC's AI is removed so
    // it stands still, and its sword's block power has regenerated.
    protected static void Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc)
    {
        playerData = Fighter(Vector3.zero, 0f, true, 1, CatalogueWeapon(3));
        // Only the player gets strength 15. The NPC, one metre ahead at yaw 180, faces it.
        playerData.MaxSterngth = 15f;
        npcData = Fighter(new Vector3(0f, 0f, 1f), 180f, false, 2, CatalogueWeapon(0));
        player = Spawn(playerData);
        npc = Spawn(npcData);
        // Two frames let the spawned components come up before the AI is removed. Unity carries
        // out Destroy at the end of the frame, and the 300 frames after it cover the block power
        // regeneration.
        EngineHost.RunFrames(2);
        UnityEngine.Object.Destroy(npc.ObjTransform.GetComponent<AICharacterAdapter>());
        UnityEngine.Object.Destroy(npc.ObjTransform.GetComponent<TPC_Controller.AI.AIController>());
        EngineHost.RunFrames(300);
    }

    // The player's swing: a press on the fight HUD's SimpleAttackButton once it shows an attack.
    protected static void Swing(Human attacker, int frames = 90)
    {
        // A button already in the scene is reused, so several swings in one test press the same
        // one.
        TPC_Controller.UI.SimpleAttackButton button = UnityEngine.Object.FindObjectOfType<TPC_Controller.UI.SimpleAttackButton>() ??
            FightButton<TPC_Controller.UI.SimpleAttackButton>();
        // Waits up to 120 frames for both the button's active image and an available attack, so a
        // timeout fails here rather than at a later health check.
        Assert.True(EngineHost.RunUntil(() => button.ActiveImage.gameObject.activeSelf && attacker.Actions.Attacks.AnyAttack != null, 120));
        button.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
        // The default of 90 frames lets the blow land; the kill-camera test passes 0 so it can
        // watch every frame itself.
        EngineHost.RunFrames(frames);
    }

    protected static T FightButton<T>() where T : TPC_Controller.UI.BaseBtnLogic
    {
        // Makes a bare HUD button with its active and inactive images, then steps one frame so the
        // new component has gone through the engine loop before it is pressed.
        T button = new GameObject(typeof(T).Name).AddComponent<T>();
        button.ActiveImage = new GameObject("Active").AddComponent<UnityEngine.UI.Image>();
        button.InactiveImage = new GameObject("Inactive").AddComponent<UnityEngine.UI.Image>();
        EngineHost.RunFrames(1);
        return button;
    }

    // The battle camera: rig, pivot and the main camera with its offsets (free, fight to the right,
    // fight to the left) as the arena scene holds them.
    protected static Camera CameraRig()
    {
        GameObject rig = new GameObject("CameraRig");
        Transform pivot = new GameObject("Pivot").transform;
        pivot.SetParent(rig.transform);
        GameObject cam = new GameObject("Main Camera");
        // The MainCamera tag makes Camera.main return this camera.
        cam.tag = "MainCamera";
        cam.transform.SetParent(pivot);
        cam.transform.localPosition = new Vector3(0f, 1.5f, -3f);
        // One sample transform per OffsetMode, each placed exactly where the camera starts, at (0,
        // 1.5, −3) under the pivot.
        var offsets = new System.Collections.Generic.List<CameraAutoOffseter.CameraOffsetParameters>();
        foreach (CameraAutoOffseter.OffsetMode mode in Enum.GetValues(typeof(CameraAutoOffseter.OffsetMode)))
        {
            Transform sample = new GameObject(mode.ToString()).transform;
            sample.SetParent(pivot);
            sample.localPosition = cam.transform.localPosition;
            offsets.Add(new CameraAutoOffseter.CameraOffsetParameters { mode = mode, offsetSemple = sample });
        }
        Camera camera = cam.AddComponent<Camera>();
        // The camera object is inactive while CameraAutoOffseter is added and its pivot and
        // private _offsets are filled. Its Awake and OnEnable then run on reactivation with
        // everything already set.
        cam.SetActive(false);
        CameraAutoOffseter offseter = cam.AddComponent<CameraAutoOffseter>();
        offseter.offsetsPivot = pivot;
        typeof(CameraAutoOffseter).GetField("_offsets", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(offseter, offsets.ToArray());
        cam.AddComponent<CameraShowingInterestingEvents>();
        cam.SetActive(true);
        return camera;
    }

    protected static HoldInteraction[] Holds(Human human)
    {
        // Only holds this human is master of are returned; a hold where it is the other party is
        // left out.
        return human.ActiveInteractions.OfType<HoldInteraction>().Where(h => h.MasterObject == human).ToArray();
    }
}

public class CharacterTests : CharacterTest
{
    [Fact]
    public void PlayerAndCatalogueNpcSpawnHoldingTheirThingsAndLeaveOnRemove()
    {
        new GameObject("PlayerSpawnPoint").AddComponent<PlayerSpawnPoint>();
        // Catalogue NPC 1 is built with GetHuman(-1), moved 3 metres ahead and given strength 15
        // before it spawns.
        HumanCharacter npcData = RPGObjectsAsset.Instance.Npcs[1].GetHuman(-1);
        npcData.Position = new Vector3(0f, 0f, 3f);
        npcData.MaxSterngth = 15f;
        Human npc = Spawn(npcData);
        EngineHost.RunFrames(5);
        HumanCharacter playerData = GameData.GetGameData().MainCharacter;
        // The player comes from the spawn point, not from Spawn. It is found by matching each
        // HumanAdapter's RPG object against the GameData main character.
        Human player = (Human)InteractiveObject.Get(
            UnityEngine.Object.FindObjectsOfType<HumanAdapter>().Single(a => a.HumanRPGObject == playerData).transform);

        Assert.Equal(TakingTypes.inRightHand, Holds(player).Single().TakingType);
        Assert.Equal("mixamorig:RightHand", Holds(player).Single().SubmessiveObject.ObjTransform.parent.name);
        // OrderBy on t != inRightHand puts the right hand first, because false sorts before true,
        // and ThenBy orders the rest by enum value.
        Assert.Equal(new[] { TakingTypes.inRightHand, TakingTypes.inLeftHand, TakingTypes.onBody },
            Holds(npc).Select(h => h.TakingType).OrderBy(t => t != TakingTypes.inRightHand).ThenBy(t => t));
        Assert.NotNull(npc.ObjTransform.Find("Cloth"));
        Assert.NotNull(player.ObjTransform.GetComponent<UserController>());
        Assert.NotNull(npc.ObjTransform.GetComponent<AICharacterAdapter>());
        // At strength 15 all four bits are set: 1 + 8 + 4 + 2 = 15.
        Assert.Equal(1 + 8 + 4 + 2, npcData.AILevelMask);
        // Expected scale: 1.6 to the power 0.1 is about 1.048, which lies inside the 0.9 to 1.3
        // clamp, so the clamp leaves it unchanged.
        Assert.Equal(Vector3.one * Mathf.Clamp(Mathf.Pow(1.6f, 0.1f), 0.9f, 1.3f), npc.ObjTransform.parent.localScale);
        Assert.Equal("Player", player.ObjTransform.GetComponentsInChildren<Transform>().Single(t => t.name == "mixamorig:Head").tag);
        Assert.True(player.Data.isFootsOnGround);
        // The NPC must still stand exactly at its spawn point on the floor's top face.
        Assert.Equal(new Vector3(0f, 0f, 3f), npc.ObjTransform.position);

        // Enabling RemoveCharsOnEnable must remove every character within one frame.
        new GameObject("RemoveChars").AddComponent<RemoveCharsOnEnable>();
        EngineHost.RunFrames(1);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<HumanAdapter>());
    }

    [Fact]
    public void StickWalksAndTurnsWithTheCameraAndJumpLeavesTheGround()
    {
        Camera camera = CameraRig();
        CameraTurner turner = camera.transform.root.gameObject.AddComponent<CameraTurner>();
        GameObject follower = new GameObject("AutoCam");
        // The follower starts 5 metres off in both x and z, so the later distance check shows it
        // has moved to the head.
        follower.transform.position = new Vector3(5f, 0f, 5f);
        Human player = Spawn(Fighter(Vector3.zero, 0f, true, 1));
        var autoCam = follower.AddComponent<UnityStandardAssets.Cameras.AutoCamWithTargetGetter>();
        EngineHost.RunFrames(2);
        Assert.Equal("mixamorig:Head", autoCam.Target.name);
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Vertical", 0.8f);
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Horizontal", 1f);
        // The horizontal axis turns the camera rig to yaw 90 while it is held. The player is only
        // expected on that heading after the axis is released and sixty more frames pass.
        EngineHost.RunFrames(30);

        Assert.Equal(0.64f, player.Data.AnimatorTPC.GetFloat("Forward"), 3);
        Assert.Equal(180f * 0.5f, turner.transform.eulerAngles.y, 0);
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Horizontal", 0f);
        EngineHost.RunFrames(60);
        Assert.Equal(90f, player.ObjTransform.eulerAngles.y, 0);
        Assert.True(Vector3.Distance(follower.transform.position, autoCam.Target.position) < 1f);

        // The jump is checked in three stages, each with its own frame budget: leaving the ground,
        // rising above 0.5, and landing again.
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonDown("Jump");
        Assert.True(EngineHost.RunUntil(() => !player.Data.isFootsOnGround, 60));
        Assert.True(EngineHost.RunUntil(() => player.ObjTransform.position.y > 0.5f, 30));
        Assert.True(EngineHost.RunUntil(() => player.Data.isFootsOnGround, 180));
    }

    [Fact]
    public void JumpAtAWallHangsFromTheTopOfItsLedge()
    {
        CameraRig();
        GameObject wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 2f);
        // The wall spans x −2 to 2, y 0 to 3 and z 0.6 to 2.6, so its face is 0.6 metres in front
        // of the player.
        wall.transform.position = new Vector3(0f, 1.5f, 1.6f);
        Human player = Spawn(Fighter(Vector3.zero, 0f, true, 1));
        EngineHost.RunFrames(5);

        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonDown("Jump");
        Assert.True(EngineHost.RunUntil(() => player.Data.CurrentAnimationType == TPC_Animator.AnimationType.climbingHumanUpFromStay, 60));
        // The hang: 1.5 below the ledge top at y 3, half a metre out from the wall face at z 0.6.
        Assert.Equal(1.5f, player.ObjTransform.position.y, 2);
        Assert.Equal(0.1f, player.ObjTransform.position.z, 2);
    }

    [Fact]
    public void SwingHurtsByTheDamageRulesBlockLowersItAndTheLastHitKills()
    {
        Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc);
        HumanCharacter killer = null, victim = null;
        HumanAdapter.OnKillingHum = (k, v) => { killer = k; victim = v; };
        // The expected swing uses the game's own formulas with the same two values sword 3's
        // attack power is built from, and the player's strength of 15.
        float swing = MathFunctions.WeaponAttackPower(1.05f, 1.6f) * MathFunctions.AttackPowerMultiplier(15f);

        Swing(player);
        Assert.Equal(20f - swing, npcData.CurrentHealth, 3);

        // The NPC's block is started straight through its action, since the Duel removed its AI.
        npc.Actions.Attacks.BlockStart.StartAction(null);
        Swing(player);
        // The second swing meets a block of 1.5, and the extra health lost is the swing
        // recalculated against that block.
        float block = 1.5f;
        Assert.Equal(20f - swing - MathFunctions.WeaponRecalculateDamageValue(swing, block), npcData.CurrentHealth, 3);

        // Health of 0.5 is less than one swing, so the third swing is the killing one.
        npcData.CurrentHealth = 0.5f;
        Swing(player);
        Assert.Same(playerData, killer);
        Assert.Same(npcData, victim);
        Assert.Equal(DataTPC.RagdollState.dead, npc.Data.CurrentRagdollState);
    }

    // A deadly blow whose source is no character (a loose blade) still kills: no killer is named.
    [Fact]
    public void BlowFromNoCharacterKillsWithoutAKiller()
    {
        Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc);
        // killer starts as the player, so the null check proves the kill handler ran and overwrote
        // it.
        HumanCharacter killer = playerData, victim = null;
        HumanAdapter.OnKillingHum = (k, v) => { killer = k; victim = v; };
        InteractiveObject blade = SpawnerRPGObjects.Spawn(CatalogueWeapon(1));

        // The blow has no attack interaction and a spawned loose blade as its source. It carries
        // 1000 damage at the NPC's position and is started explicitly.
        new DamageInteraction(null, new DamageParameters(blade, 1000f, Vector3.forward, npc.ObjTransform.position), player, npc).Start();
        EngineHost.RunFrames(5);

        Assert.Null(killer);
        Assert.Same(npcData, victim);
        Assert.Equal(DataTPC.RagdollState.dead, npc.Data.CurrentRagdollState);
    }

    [Fact]
    public void PlayerLocksOnTheNearEnemyAndTheBarsShowHealthAndStamina()
    {
        // The bars are created before the Duel, so they already exist when the characters spawn.
        Make(out UnityEngine.UI.Image health, "HealthBar").AddComponent<HealthBar>();
        Make(out UnityEngine.UI.Image target, "TargetHealthBar").AddComponent<TargetHealthBar>();
        Make(out UnityEngine.UI.Image stamina, "Stamina");
        StaminaBar staminaBar = stamina.gameObject.AddComponent<StaminaBar>();
        staminaBar.ImageNormal = stamina;
        staminaBar.ImagePrediction = new GameObject("Prediction").AddComponent<UnityEngine.UI.Image>();
        Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc);

        // The player must have locked onto the nearest enemy during the Duel's frames, with no
        // input.
        Assert.Same(npc.ObjTransform, player.ObjTransform.GetComponent<UserController>().LookTarget);
        Swing(player);
        Assert.Equal(1f, health.fillAmount);
        // Each fill amount is current over maximum: the NPC's health over 20, and the player's
        // endurance over 10.
        Assert.Equal(npcData.CurrentHealth / 20f, target.fillAmount, 4);
        Assert.True(target.fillAmount < 1f);
        Assert.Equal(playerData.CurrentEndurence / 10f, stamina.fillAmount, 4);
        Assert.True(stamina.fillAmount < 1f);
    }

    [Fact]
    public void UseButtonSwapsForTheBetterSwordThenDropAndClothDresses()
    {
        GameObject buttonTemplate = new GameObject("UseButton");
        buttonTemplate.AddComponent<UnityEngine.UI.Button>();
        buttonTemplate.AddComponent<TPC_Controller.UI.UseObjectButton>();
        Make(out TPC_Controller.UI.PanelUseObjects panel, "PanelUseObjects");
        // The panel gets its button template through the private _btnPrefub field.
        typeof(TPC_Controller.UI.PanelUseObjects).GetField("_btnPrefub", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(panel, buttonTemplate.transform);
        HumanCharacter playerData = Fighter(Vector3.zero, 0f, true, 1, CatalogueWeapon(0));
        playerData.ClosedOnHuman.TryCarryObject(CarringType.onBody, RPGObjectsAsset.Instance.GetCloth(2));
        Weapon better = CatalogueWeapon(7);
        // The better sword lies 0.6 metres ahead, within taking reach.
        better.Position = new Vector3(0f, 0f, 0.6f);
        Human player = Spawn(playerData);
        MeleeWeapon ground = (MeleeWeapon)SpawnerRPGObjects.Spawn(better);
        // Seventy frames let the player settle and the panel offer the sword on the ground.
        EngineHost.RunFrames(70);
        MeleeWeapon old = (MeleeWeapon)Holds(player).Single(h => h.TakingType == TakingTypes.inRightHand).SubmessiveObject;
        // The worn cloth must be skinned to the player's own hips bone, and it must also act as a
        // block through a BlockInteraction that holds its ClothArmor.
        Assert.Same(player.Data.AnimatorTPC.GetBoneTransform(HumanBodyBones.Hips),
            player.ObjTransform.Find("Cloth").GetComponent<SkinnedMeshRenderer>().rootBone);
        Assert.Contains(player.ActiveInteractions, i => i is BlockInteraction b && b.ClothArmor != null);

        panel.GetComponentsInChildren<TPC_Controller.UI.UseObjectButton>().Single().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineHost.RunFrames(60);
        Assert.Same(ground, Holds(player).Single(h => h.TakingType == TakingTypes.inRightHand).SubmessiveObject);
        // The spawned sword and its RPG data stay linked: after the swap, the data names the
        // player's data as carrier.
        Assert.Same(playerData, better.CarredBy);
        // The old sword is left loose at the scene root, and its RPG record no longer has a
        // carrier.
        Assert.Null(old.ObjTransform.parent);
        Assert.Null(RPGGOTransformsManager.GetRPGGO(old.ObjTransform).CarredBy);

        // The drop is started directly as an interaction, without the panel.
        new DropInteraction(player, ground).Start();
        EngineHost.RunFrames(3);
        Assert.DoesNotContain(Holds(player), h => h.SubmessiveObject == ground);
        Assert.Null(ground.ObjTransform.parent);
        Assert.Null(better.CarredBy);
    }

    // The panel opened after the player came: once the player took the better sword, a worse one
    // on the ground gets no button.
    [Fact]
    public void PanelOpenedAfterThePlayerOffersNoWorseSwordThanTheTakenOne()
    {
        Human player = Spawn(Fighter(Vector3.zero, 0f, true, 1));
        EngineHost.RunFrames(2);
        GameObject buttonTemplate = new GameObject("UseButton");
        buttonTemplate.AddComponent<UnityEngine.UI.Button>();
        buttonTemplate.AddComponent<TPC_Controller.UI.UseObjectButton>();
        // The panel is created only after the player has spawned and run two frames.
        Make(out TPC_Controller.UI.PanelUseObjects panel, "PanelUseObjects");
        typeof(TPC_Controller.UI.PanelUseObjects).GetField("_btnPrefub", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(panel, buttonTemplate.transform);
        Weapon better = CatalogueWeapon(7);
        better.Position = new Vector3(0f, 0f, 0.6f);
        SpawnerRPGObjects.Spawn(better);
        EngineHost.RunFrames(70);
        panel.GetComponentsInChildren<TPC_Controller.UI.UseObjectButton>().Single().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineHost.RunFrames(60);
        // The player took the better sword and holds only that one.
        Assert.Single(Holds(player));

        // Catalogue weapon 0, on the same spot, is worse than the sword now held, so after the
        // panel's 70 frames no button may be offered.
        Weapon worse = CatalogueWeapon(0);
        worse.Position = new Vector3(0f, 0f, 0.6f);
        SpawnerRPGObjects.Spawn(worse);
        EngineHost.RunFrames(70);
        Assert.Empty(panel.GetComponentsInChildren<TPC_Controller.UI.UseObjectButton>());
    }

    [Fact]
    public void UnarmedNpcTakesTheWeaponOnTheGroundThenAttacksAnEnemyInSight()
    {
        // The player stands 1.6 metres in front of the unarmed NPC and faces it.
        HumanCharacter playerData = Fighter(new Vector3(0f, 0f, 1.6f), 180f, true, 1);
        HumanCharacter npcData = Fighter(Vector3.zero, 0f, false, 2);
        GameObject point = new GameObject("WeaponCreatorPoint");
        point.transform.position = new Vector3(0f, 0f, 0.7f);
        // The creator point stays inactive while its private min and max are both set to 3. This
        // pins the choice, so the created sword's Appearance must be 3.
        point.SetActive(false);
        WeaponCreatorPoint creator = point.AddComponent<WeaponCreatorPoint>();
        typeof(WeaponCreatorPoint).GetField("_numMin", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(creator, 3);
        typeof(WeaponCreatorPoint).GetField("_numMax", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(creator, 3);
        point.SetActive(true);
        Spawn(playerData);
        Human npc = Spawn(npcData);

        // The NPC gets up to 1200 frames to pick the sword up, and as many again to hurt the
        // player.
        Assert.True(EngineHost.RunUntil(() => Holds(npc).Any(h => h.TakingType == TakingTypes.inRightHand), 1200));
        Weapon sword = (Weapon)RPGGOTransformsManager.GetRPGGO(Holds(npc).Single().SubmessiveObject.ObjTransform);
        Assert.Equal(3, sword.Appearance);
        Assert.Same(npcData, sword.CarredBy);
        Assert.True(EngineHost.RunUntil(() => playerData.CurrentHealth < 20f, 1200));
    }

    [Fact]
    public void KillingBlowSlowsTimeAndTakesOverTheCamera()
    {
        Camera camera = CameraRig();
        // The predictor exists before the Duel spawns the characters.
        new GameObject("Predictor").AddComponent<PredictorHumanKillingByPlayer>();
        Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc);
        npcData.CurrentHealth = 0.5f;
        float lowest = 1f;
        bool cameraFreed = true;

        // Swinging with 0 frames returns right after the press, so the loop below sees the blow
        // from its first frame.
        Swing(player, 0);
        // Over 120 single steps, lowest keeps the minimum time scale, and cameraFreed turns false
        // if the offsetter is disabled on any frame.
        for (int i = 0; i < 120; i++)
        {
            EngineHost.Step();
            lowest = Mathf.Min(lowest, Time.timeScale);
            cameraFreed &= camera.GetComponent<CameraAutoOffseter>().enabled;
        }

        Assert.True(npcData.CurrentHealth <= 0f);
        Assert.Equal(0.1f, lowest, 3);
        Assert.False(cameraFreed);
        // The slow motion must then end, with the time scale back at 1 within 300 frames.
        Assert.True(EngineHost.RunUntil(() => Time.timeScale == 1f, 300));
    }
}

/// <summary>
/// Touches only Time.timeScale, so this test derives from GameTest without the character helpers.
/// </summary>
public class TimeScaleRuleTests : GameTest
{
    [Fact]
    public void TimeScaleFollowsTheLowestRegisteredLimitAndItsChanges()
    {
        // The manager is expected to hold Time.timeScale at the lowest MaxTimeScale among
        // registered limits, and at 1 when none is registered.
        var slow = new DZTimeScale.TimeScaleLimit(0.3f);
        var slower = new DZTimeScale.TimeScaleLimit(0.1f);
        try
        {
            DZTimeScale.TimeScaleManager.Add(slow);
            DZTimeScale.TimeScaleManager.Add(slower);
            Assert.Equal(0.1f, Time.timeScale);
            // Raising a limit after it is registered takes effect at once, so the lowest is now
            // the other limit's 0.3.
            slower.MaxTimeScale = 0.5f;
            Assert.Equal(0.3f, Time.timeScale);
            DZTimeScale.TimeScaleManager.Remove(slow);
            // Removing null must simply be ignored.
            DZTimeScale.TimeScaleManager.Remove(null);
            Assert.Equal(0.5f, Time.timeScale);
            DZTimeScale.TimeScaleManager.Remove(slower);
            Assert.Equal(1f, Time.timeScale);
        }
        finally
        {
            // Removing both again restores normal time even when an assertion failed, so removing
            // a limit that is already gone must do no harm.
            DZTimeScale.TimeScaleManager.Remove(slow);
            DZTimeScale.TimeScaleManager.Remove(slower);
        }
    }
}
