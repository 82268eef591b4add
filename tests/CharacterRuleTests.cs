/*
 * Checks the game's fighting, carrying and AI rules on small hand-built scenes. Most tests build
 * fighters with the base class's helpers and then either press a HUD button or construct an
 * interaction directly. They then step the engine a counted number of frames before reading
 * health, stamina, block power or the active interactions. Each test starts with the base class's
 * static registries emptied and a fresh floor under the fighters.
 */
using System.Linq;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using Xunit;

public class CharacterRuleTests : CharacterTest
{
    [Fact]
    public void SpawnedWeaponsTakeTheirFightingValuesFromLengthAndMass()
    {
        // Catalogue entry 3 must come out of the spawner as a MeleeWeapon, and the cast throws if
        // it does not. Its attack power is the product 1.05 × 1.6 = 1.68, checked to four
        // decimals.
        MeleeWeapon sword = (MeleeWeapon)SpawnerRPGObjects.Spawn(CatalogueWeapon(3));
        Assert.Equal(1.05f * 1.6f, sword.AttackPower, 4);
        Assert.Equal(2.05f, sword.AttackDistance, 4);
        Assert.Equal(0.8f, sword.AttackDuration, 4);
        Assert.Equal(0.4f, sword.DamageDelay, 4);
        // The block values are compared exactly, with no precision argument.
        Assert.Equal(40f, sword.BlockAngle);
        Assert.Equal(1.5f, sword.MaxBlockPower);

        // Entry 15 is expected to block wider and harder than the sword: angle 90 against 40, and
        // power 2.5 against 1.5.
        MeleeWeapon shield = (MeleeWeapon)SpawnerRPGObjects.Spawn(CatalogueWeapon(15));
        Assert.Equal(90f, shield.BlockAngle);
        Assert.Equal(2.5f, shield.MaxBlockPower);
    }

    // Held down, the power attack's multiplier grows 2 a second to 3, then it strikes by itself.
    [Fact]
    public void PowerAttackStrikesByItselfAtThreeTimesThePower()
    {
        Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc);
        var button = FightButton<TPC_Controller.UI.PowerAttackButton>();
        // The press only means something once the player's power-attack preparation is offered, so
        // the test waits up to 60 frames for it.
        Assert.True(EngineHost.RunUntil(() => player.Actions.Attacks.StartPrepering != null, 60));

        // Only pointer-down is sent and never pointer-up, so the button stays held and the blow
        // has to come from the automatic strike at full charge.
        button.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
        EngineHost.RunFrames(180);

        // Expected damage is 1.05 × 1.6 × 1.5 × 3 = 7.56 off the NPC's 20, which leaves 12.44.
        Assert.Equal(20f - 1.05f * 1.6f * 1.5f * 3f, npcData.CurrentHealth, 3);
        // The stamina spent may lie between 5 × 1 and 5 × 1.1, plus 0.84, so the player's
        // endurance must end between 3.66 and 4.16.
        Assert.InRange(playerData.CurrentEndurence, 10f - 1.1f * 5f - 0.84f, 10f - 1f * 5f - 0.84f);
    }

    // After a revive the character takes no damage until the delay has counted down each second.
    [Fact]
    public void RevivedCharacterIsUnhurtUntilItsUndeadDelayRunsOut()
    {
        Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc);
        // UndeadDelay lives on the NPC's HumanAdapter component, not on its RPG data, and it is
        // set after the Duel has already spawned the NPC.
        npc.ObjTransform.GetComponent<HumanAdapter>().UndeadDelay = 3;

        Swing(player);
        // The first swing lands while the delay is still running, so health stays at the full 20.
        Assert.Equal(20f, npcData.CurrentHealth);
        // Two hundred frames let the delay run out, so the second swing must now lower health.
        EngineHost.RunFrames(200);
        Swing(player);
        Assert.True(npcData.CurrentHealth < 20f);
    }

    // Locked on a near enemy, a flick of the stick up kicks only past 1.5 stick ranges.
    [Theory]
    [InlineData(120f, false)]
    [InlineData(200f, true)]
    public void LockedOnFlickUpKicksPastOneAndAHalfRanges(float flick, bool kicked)
    {
        // The joystick object stays inactive while its fields are filled and KickActivator is
        // added. Unity runs a component's Awake and OnEnable only when the object is activated, so
        // they see every field already set.
        GameObject stick = new GameObject("Joystick");
        stick.SetActive(false);
        MobileJoystick joystick = stick.AddComponent<MobileJoystick>();
        joystick.trStick = new GameObject("Stick", typeof(RectTransform)).GetComponent<RectTransform>();
        joystick.joyAnimator = stick.AddComponent<Animator>();
        joystick.onDragJoystick = new MobileJoystick.EventDataJoystick();
        stick.AddComponent<TPC_Controller.UI.KickActivator>();
        stick.SetActive(true);
        Duel(out HumanCharacter playerData, out Human player, out HumanCharacter npcData, out Human npc);
        // The kick rule applies only while locked on, so the test first requires the player's
        // LookTarget to be set.
        Assert.NotNull(player.ObjTransform.GetComponent<UserController>().LookTarget);

        var pointer = new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100f, 100f) };
        joystick.OnPointerDown(pointer);
        // The drag moves straight up by the flick distance: 120 must stay under the kick threshold
        // and 200 must pass it.
        pointer.position = new Vector2(100f, 100f + flick);
        joystick.OnDrag(pointer);
        EngineHost.RunFrames(10);
        // Ten frames are enough for the kick's AttackInteraction to appear. The thirty after that
        // give the NPC time to be knocked into a fall.
        Assert.Equal(kicked, player.ActiveInteractions.OfType<AttackInteraction>().Any(a => a.AttackType == TPCActionAttack.AttackTypes.kick));
        EngineHost.RunFrames(30);
        Assert.Equal(kicked, npc.ActiveInteractions.OfType<DamageInteraction>().Any(d => d.InFalling));
    }

    // A blow of 2 (push 1 for the armour) on an NPC that faces the attacker, or turns its back.
    [Theory]
    [InlineData("none", 1.5f, false, 2f, 1f)]
    [InlineData("sword", 1.5f, false, 0.5f, 1f)]
    [InlineData("sword", 3f, false, 0f, 1f)]
    [InlineData("sword", 1.5f, true, 2f, 1f)]
    [InlineData("cloth", 0.3f, false, 1.7f, 0.85f)]
    public void BlockTakesItsPowerOffTheDamageWithinItsAngleAndNeverBelowZero(string block, float power, bool fromBehind, float damage, float push)
    {
        Human player = Spawn(Fighter(Vector3.zero, 0f, true, 1));
        // One metre ahead at yaw 180 the NPC faces the player, while yaw 0 turns its back, which
        // the from-behind row relies on.
        Human npc = Spawn(Fighter(new Vector3(0f, 0f, 1f), fromBehind ? 0f : 180f, false, 2));
        // This sword is never spawned and never held by the NPC. It only supplies the block power
        // for the sword rows and the weapon for the attack.
        MeleeWeapon sword = new MeleeWeapon(2f, 1f, 1f, 0.5f, 40f, 3f, null);
        if (block == "sword")
        {
            sword.CurrentBlockPower = power;
            new BlockInteraction(npc, sword).Start();
        }
        if (block == "cloth")
        {
            new BlockInteraction(npc, new TPC_Controller.DZInteractiveObject.ClothArmor(0, power)).Start();
        }
        // A push of 1 is passed only for the cloth row; every other row passes 0 and expects 0
        // back.
        DamageParameters blow = new DamageParameters(player, 2f, Vector3.forward, Vector3.zero, block == "cloth" ? 1f : 0f);

        // Constructing the DamageInteraction without Start is enough, because the asserts read the
        // blow as the block already changed it. Rows: 2 − 1.5 = 0.5; 2 − 3 clamps at 0; from
        // behind the full 2 gets through; cloth 0.3 leaves 1.7, and the push of 1 shrinks in the
        // same ratio, 1 × 1.7 / 2 = 0.85.
        new DamageInteraction(new AttackInteraction(player, sword, TPCActionAttack.AttackTypes.toLeft), blow, player, npc);

        Assert.Equal(damage, blow.ValueDamag, 4);
        Assert.Equal(block == "cloth" ? push : 0f, blow.ValuePush, 4);
        if (block == "sword" && !fromBehind)
        {
            // Blocking drains the sword by the blow: 1.5 − 2 clamps to 0, and 3 − 2 leaves 1.
            Assert.Equal(Mathf.Max(0f, power - 2f), sword.CurrentBlockPower);
        }
    }

    // A blow of 2 taken whole by a block: only the animated weapon block plays the sword reaction.
    [Theory]
    [InlineData("sword", true)]
    [InlineData("attack", false)]
    [InlineData("cloth", false)]
    public void WholeBlockedBlowPlaysTheSwordReactionOnlyForTheAnimatedWeaponBlock(string block, bool reaction)
    {
        Human player = Spawn(Fighter(Vector3.zero, 0f, true, 1));
        Human npc = Spawn(Fighter(new Vector3(0f, 0f, 1f), 180f, false, 2));
        MeleeWeapon sword = new MeleeWeapon(2f, 1f, 1f, 0.5f, 40f, 3f, null);
        // A power of 3 is more than the blow of 2, so every row blocks the blow whole and the
        // damage must be 0.
        sword.CurrentBlockPower = 3f;
        if (block == "cloth")
        {
            new BlockInteraction(npc, new TPC_Controller.DZInteractiveObject.ClothArmor(0, 3f)).Start();
        }
        else
        {
            // The third argument is true only for the sword row. The attack row blocks with the
            // same sword but passes false, so it must not play the reaction.
            new BlockInteraction(npc, sword, block == "sword").Start();
        }
        DamageParameters blow = new DamageParameters(player, 2f, Vector3.forward, Vector3.zero);

        new DamageInteraction(new AttackInteraction(player, sword, TPCActionAttack.AttackTypes.toLeft), blow, player, npc);

        Assert.Equal(0f, blow.ValueDamag);
        Assert.Equal(reaction, npc.Data.CurrentAnimationType == TPC_Animator.AnimationType.blockBySwordReaction);
    }

    // Nothing in the game fills an object's available carrying types, so the test gives the sword
    // of GetPosibleCarrings' own example the hands and the body.
    [Fact]
    public void CarryingSlotsBlockThemselvesAndBothHandsBlocksEitherHand()
    {
        HumanCharacter human = new HumanCharacter(Vector3.zero, Quaternion.identity, 0, 20f);
        Weapon sword = CatalogueWeapon(0);
        Weapon probe = CatalogueWeapon(1);
        // Reflection writes the probe's private _avalibleCarringTypes field and gives it all four
        // slots, so GetPosibleCarrings has something to filter.
        typeof(RPGGameObject).GetField("_avalibleCarringTypes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(probe, new[] { CarringType.inRightHand, CarringType.inBothHands, CarringType.inLeftHand, CarringType.onBody });

        Assert.True(human.ClosedOnHuman.TryCarryObject(CarringType.inRightHand, sword));
        Assert.Same(human, sword.CarredBy);
        // With the sword in the right hand, both the right-hand and both-hands slots are gone.
        // Only the left hand and the body remain, in that order.
        Assert.Equal(new[] { CarringType.inLeftHand, CarringType.onBody }, human.ClosedOnHuman.GetPosibleCarrings(probe));

        Assert.True(human.ClosedOnHuman.Breake(sword));
        Assert.Null(sword.CarredBy);
        // A second release of a sword that is no longer carried returns false.
        Assert.False(human.ClosedOnHuman.Breake(sword));
        human.ClosedOnHuman.TryCarryObject(CarringType.inBothHands, sword);
        human.ClosedOnHuman.TryCarryObject(CarringType.onBody, RPGObjectsAsset.Instance.GetCloth(1));
        // Carrying in both hands takes every hand slot and the cloth takes the body, so no slot is
        // left for the probe.
        Assert.Empty(human.ClosedOnHuman.GetPosibleCarrings(probe));
    }

    [Fact]
    public void ObjectCanBeTakenOnlyNearByABuilderForTheSlotAndNotFromAnotherHand()
    {
        Human player = Spawn(Fighter(Vector3.zero, 0f, true, 1));
        // The NPC stands 3 metres to the side and holds catalogue weapon 1, so its sword is
        // already taken.
        Human npc = Spawn(Fighter(new Vector3(3f, 0f, 0f), 0f, false, 2, CatalogueWeapon(1)));
        Weapon near = CatalogueWeapon(0);
        near.Position = new Vector3(0f, 0f, 0.6f);
        Weapon far = CatalogueWeapon(2);
        far.Position = new Vector3(0f, 0f, 9f);
        TakebleObject nearSword = (TakebleObject)SpawnerRPGObjects.Spawn(near);
        TakebleObject farSword = (TakebleObject)SpawnerRPGObjects.Spawn(far);
        // Three frames let the NPC's hold interaction start before its sword is looked up through
        // Holds.
        EngineHost.RunFrames(3);
        TakebleObject npcSword = (TakebleObject)Holds(npc).Single().SubmessiveObject;

        // The near sword, 0.6 metres ahead, may go to the right hand or the left belt but not to
        // the left hand. The far one, 9 metres off, goes nowhere. A held sword can be taken
        // neither by the player nor by its own holder.
        Assert.True(nearSword.ChecPosibleToTake(player, TakingTypes.inRightHand));
        Assert.True(nearSword.ChecPosibleToTake(player, TakingTypes.onLeftBelt));
        Assert.False(nearSword.ChecPosibleToTake(player, TakingTypes.inLeftHand));
        Assert.False(farSword.ChecPosibleToTake(player, TakingTypes.inRightHand));
        Assert.False(npcSword.ChecPosibleToTake(player, TakingTypes.inRightHand));
        Assert.False(npcSword.ChecPosibleToTake(npc, TakingTypes.inRightHand));
    }

    /// <summary>
    /// Each step of strength adds one bit: 10 gives 0, 11 gives 1 + 8 = 9, 12 adds 4 for 13, and 15
    /// adds 2 for 15.
    /// </summary>
    [Theory]
    [InlineData(10f, 0)]
    [InlineData(11f, 1 + 8)]
    [InlineData(12f, 1 + 8 + 4)]
    [InlineData(15f, 1 + 8 + 4 + 2)]
    public void AiLevelMaskGrowsWithStrength(float strength, int mask)
    {
        HumanCharacter npc = Fighter(Vector3.zero, 0f, false, 2);
        // Strength is set on the data before Spawn, and the mask is read from the same data object
        // afterwards.
        npc.MaxSterngth = strength;
        Spawn(npc);
        Assert.Equal(mask, npc.AILevelMask);
    }
}
