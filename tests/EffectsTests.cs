/*
 * Checks that hits, blood, decals, zone music, cutscenes, weapon hiding and gravity behave as the
 * game expects. Each test builds a small scene of bare GameObjects, fills private fields through
 * Set, steps the engine host frame by frame and then asserts. Statics that survive the engine
 * reset are cleared around every test: music zones, gravity effectors, global damage and block
 * events, and the interactive-object registries. Asset makes templates under an inactive holder,
 * Effects wires them into the effects controller, Fighter builds a registered Human and Hit
 * damages one Human from another the way an attack would.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using AdapterRPGtoTPC;
using DZ_Cutscenes;
using DZ_TPCEffectSystem;
using iRobi;
using RootMotion.FinalIK;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using Xunit;
using static Reflect;

// Effects and gravity.
public class EffectsTests : CharacterTest
{
    // Objects under this inactive holder stand for prefab assets: they never run, their clones do.
    private readonly Transform _assets;

    public EffectsTests()
    {
        // The base constructor has already reset the engine when this runs, so clearing the
        // statics here gives each test empty registries before any object is built.
        ResetStatics();
        _assets = new GameObject("assets").transform;
        // Switched off right after creation, so every component later added beneath it stays
        // inactive in the hierarchy and gets no Awake or Update while it remains there.
        _assets.gameObject.SetActive(false);
    }

    public override void Dispose()
    {
        // Cleared again before the base resets the engine and deletes save files, so what this
        // test registered does not carry into the next one.
        ResetStatics();
        base.Dispose();
    }

    // These statics outlive EngineHost.Reset (it runs no OnDisable or OnDestroy).
    private static void ResetStatics()
    {
        MusicZone.Zones.Clear();
        GlobalGravity.Effectors.Clear();
        TPCGlobalEventSystem.OnDamage = null;
        TPCGlobalEventSystem.OnBlock = null;
        InteractiveObject.OnInteractiveObjectCreated = null;
        InteractiveObject.OnInteractiveObjectDestroyed = null;
        // The Initializer type is fetched by name through reflection. Its done flag goes back to
        // false, and its list and InteractiveObject's dictionary are emptied, so a later Fighter
        // registers as if the game had just started.
        Type initializer = typeof(InteractiveObject).Assembly.GetType("TPC_Controller.DZInteractiveObject.Initializer");
        initializer.GetField("_initCompleted", Any).SetValue(null, false);
        ((IList)initializer.GetField("_allObjects", Any).GetValue(null)).Clear();
        ((IDictionary)typeof(InteractiveObject).GetField("_allIntrObjs", Any).GetValue(null)).Clear();
    }

    private T Asset<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(_assets);
        // A GameObject always has a Transform, so Asset<Transform> returns that one, and other
        // component types are added.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // The plainest fighter the TPC builds on waking: IK, a bare ability manager, a Mixamo spine bone.
    private static Human Fighter(string name, Vector3 position, Vector3 forward)
    {
        GameObject go = new GameObject(name);
        // Kept inactive while the bone and components are added, so their Awake calls run together
        // only at SetActive(true), with everything already in place.
        go.SetActive(false);
        go.transform.position = position;
        go.transform.forward = forward;
        Transform spine = new GameObject("mixamorig:Spine").transform;
        spine.SetParent(go.transform);
        // One metre above the root; Hit puts its damage point on this bone, and the blood test
        // expects the spawned effect as its child.
        spine.localPosition = Vector3.up;
        go.AddComponent<HitBox>();
        go.AddComponent<Animator>();
        go.AddComponent<FullBodyBipedIK>();
        go.AddComponent<InteractionSystem>();
        go.AddComponent<TPCController>();
        go.AddComponent<AbilityInicializer>();
        go.AddComponent<AbilityContainerObject>();
        go.SetActive(true);
        // Get looks up what was registered for this transform while waking, and the cast requires
        // it to be a Human.
        return (Human)InteractiveObject.Get(go.transform);
    }

    // The hit AttackInteraction deals: from attacker to victim, at the victim's spine.
    private static void Hit(Human attacker, Human victim, float damage)
    {
        // For the fighters used here, with the attacker at the origin and the victim at (0, 0, 1),
        // this gives (0, 0, 1).
        Vector3 vector = (victim.ObjTransform.position - attacker.ObjTransform.position).normalized;
        Vector3 point = victim.Data.AnimatorTPC.GetBoneTransform(HumanBodyBones.Spine).position;
        // Starting the interaction applies the hit at once; whatever it spawns shows up only after
        // the caller runs frames.
        new DamageInteraction(null, new DamageParameters(attacker, damage, vector, point), attacker, victim).Start();
    }

    private void Effects()
    {
        Make(out EffectsController effects, "effects");
        Transform[] blood = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            blood[i] = Asset<Transform>("blood" + i);
            // Each blood template gets a one-second lifetime, which the blood test checks by
            // waiting 65 more frames for the clone to be gone.
            Set(blood[i].gameObject.AddComponent<DestrotroyTime>(), "_time", 1f);
        }
        Set(effects, "_blood", blood);
        Set(effects, "_sparks", new[] { Asset<Transform>("sparks") });
        TrailRenderer trail = Asset<TrailRenderer>("trail");
        trail.startWidth = 0.2f;
        Set(effects, "trailMeeleWeapon", trail.transform);
        // One step so the controller wakes with its fields already filled.
        EngineHost.Step();
    }

    /// <summary>
    /// Damage chooses the template: 5 gives blood0, 3 still gives blood1 and 2.9 already gives
    /// blood2, so a boundary lies between 2.9 and 3.
    /// </summary>
    [Theory]
    [InlineData(5f, "blood0")]
    [InlineData(3f, "blood1")]
    [InlineData(2.9f, "blood2")]
    public void HitSpawnsBloodChosenByDamageOnTheSpineForASecond(float damage, string blood)
    {
        Effects();
        Human attacker = Fighter("attacker", Vector3.zero, Vector3.forward);
        Human victim = Fighter("victim", new Vector3(0f, 0f, 1f), Vector3.back);
        Transform spine = victim.Data.AnimatorTPC.GetBoneTransform(HumanBodyBones.Spine);

        Hit(attacker, victim, damage);
        // Two frames let the hit's effects spawn before the spine is inspected.
        EngineHost.RunFrames(2);

        Transform spawned = spine.GetChild(0);
        Assert.Equal(blood + "(Clone)", spawned.name);
        Assert.Equal(spine.position, spawned.position);
        // The hit direction here is (0, 0, 1), so facing Vector3.back means the blood points
        // against the hit, toward the attacker.
        Assert.True(Vector3.Angle(Vector3.back, spawned.forward) < 0.1f);
        EngineHost.RunFrames(65);
        // The clone has destroyed itself, leaving the spine bone with no children again.
        Assert.Equal(0, spine.childCount);
    }

    [Fact]
    public void SpawnedSwordsGetTrailsAtTheBladeTipAndTheirHitsBleedOrSpark()
    {
        // The shipped blade mesh is blank art; here it is 1 m long along z, its centre 0.5 m ahead of the grip.
        Resources.Load<Mesh>("Weapons/Blade").bounds = new Bounds(new Vector3(0f, 0f, 0.5f), new Vector3(0.1f, 0.1f, 1f));
        Effects();
        Duel(out _, out Human player, out _, out Human npc);
        // The player's only held object is expected to be the sword spawned for the duel, so the
        // cast to MeleeWeapon holds.
        MeleeWeapon sword = (MeleeWeapon)Holds(player).Single().SubmessiveObject;
        Transform spine = npc.Data.AnimatorTPC.GetBoneTransform(HumanBodyBones.Spine);

        // The trail is a clone of the template from Effects, parented to the sword itself.
        Assert.Equal("trail(Clone)", sword.TrailRender.name);
        Assert.Same(sword.ObjTransform, sword.TrailRender.transform.parent);
        // The blade centre at 0.5 plus its half-length of 0.5 puts the tip at 1 m, and the
        // expected trail sits 0.1 m back from it, at z = 0.9.
        Assert.Equal(new Vector3(0f, 0f, 0.5f + 0.5f - 0.1f), sword.TrailRender.transform.localPosition);

        Swing(player, 40);
        // A plain hit is expected to leave a blood clone under the NPC's spine.
        Assert.Contains(spine.Cast<Transform>(), t => t.name.StartsWith("blood"));
        ((MeleeWeapon)Holds(npc).Single().SubmessiveObject).CurrentBlockPower = 10f;
        // With block power set and blocking started, the next swing is expected to be blocked, so
        // sparks appear instead of blood.
        npc.Actions.Attacks.BlockStart.StartAction(null);
        Swing(player);
        // GameObject.Find returns only active objects, so the spark clone must still be alive when
        // the swing returns.
        Assert.NotNull(GameObject.Find("sparks(Clone)"));
    }

    [Fact]
    public void HitsPaintBloodOnVictimAndSwordFourTimesAtMostThenItWashesOff()
    {
        Make(out BloodUVPaintController paint, "paint");
        Texture2D decal = new Texture2D();
        // There is only one decal texture, so every paint is expected to carry that same texture.
        Set(paint, "_decals", new[] { decal });
        Human attacker = Fighter("attacker", Vector3.zero, Vector3.forward);
        Human victim = Fighter("victim", new Vector3(0f, 0f, 1f), Vector3.back);
        GameObject body = new GameObject("body");
        // The renderer under the victim is where the victim's paints are expected to land.
        body.AddComponent<SkinnedMeshRenderer>();
        body.transform.SetParent(victim.ObjTransform);
        MeleeWeapon sword = (MeleeWeapon)SpawnerRPGObjects.Spawn(CatalogueWeapon(3));
        new HoldInteraction(TakingTypes.inRightHand, attacker, sword, HoldAnimationTypes.oneHandSword).Start();
        // One step after equipping puts the held sword in place before the first hit.
        EngineHost.Step();

        // Five hits of 2 damage land four frames apart. Body and sword are each expected to keep
        // only four paints, so the fifth hit adds none to either.
        for (int i = 0; i < 5; i++)
        {
            Hit(attacker, victim, 2f);
            EngineHost.RunFrames(4);
        }

        var onBody = UVPaint.Painted.Where(p => p.Target == body).ToList();
        Assert.Equal(4, onBody.Count);
        Assert.Equal(new Vector3(0f, 1f, 0f), onBody[0].Position);
        Assert.Same(decal, onBody[0].Decal);
        Assert.Equal(0.7f, onBody[0].Size);
        Assert.Equal(4, UVPaint.Painted.Count(p => p.Target == sword.ObjTransform.gameObject));

        // At 1 s per frame the paint is still present after 95 s and gone by 105 s, so the
        // wash-off lands between those times.
        EngineHost.RunFrames(95, 1f);
        Assert.NotEmpty(UVPaint.Painted);
        EngineHost.RunFrames(10, 1f);
        Assert.Empty(UVPaint.Painted);
        // Washing off is also expected to remove the restore component from the body and empty the
        // per-object paint counts.
        Assert.Null(body.GetComponent<BloodUVPaintAutoRestore>());
        Assert.Empty(BloodUVPaintController.ObjectsPaintedCount);
    }

    [Fact]
    public void BloodParticlesPaintOrLayDecalWhereTheyHit()
    {
        GameObject wall = new GameObject("wall");
        BoxCollider wallCollider = wall.AddComponent<BoxCollider>();
        // A single collision on the wall at (1, 2, 3) with a normal facing -z, and both particle
        // systems below report this same event.
        var hit = new ParticleCollisionEvent(new Vector3(1f, 2f, 3f), Vector3.back, wallCollider);
        Texture2D texture = new Texture2D();

        GameObject drop = new GameObject("drop");
        drop.AddComponent<ParticleSystem>().SetCollisionEventsForHost(wall, hit);
        // The drop paints into the wall's texture, while the spray further down lays a decal mesh.
        Set(drop.AddComponent<BloodUVPaint>(), "_decals", new[] { texture });

        GameObject spray = new GameObject("spray");
        spray.AddComponent<ParticleSystem>().SetCollisionEventsForHost(wall, hit);
        Decal decal = Asset<Decal>("decal");
        decal.material = new Material();
        decal.sprite = new Sprite();
        decal.pushDistance = 0.01f;
        // pushDistance 0.01 is set on the template and is expected to reach the decal builder as
        // Push.
        Set(spray.AddComponent<BloodDecalsGenerator>(), "_bloodDecals", new[] { decal.transform });
        EngineHost.Step();

        // SendMessage calls OnParticleCollision on each component of the object that defines it,
        // passing the wall as the other object.
        drop.SendMessage("OnParticleCollision", wall);
        spray.SendMessage("OnParticleCollision", wall);
        EngineHost.Step();

        UVPaint.Paint paint = UVPaint.Painted.Single();
        Assert.Same(wall, paint.Target);
        // The paint point is the hit point moved 1 m along the normal: (1, 2, 3) + (0, 0, -1) =
        // (1, 2, 2).
        Assert.Equal(new Vector3(1f, 2f, 2f), paint.Position);
        Assert.Equal(2f, paint.Size);
        // Unity's == reports a destroyed object as null, so the drop is expected to have destroyed
        // itself after painting.
        Assert.True(drop == null);

        DecalBuilder.Build build = DecalBuilder.Built.Single();
        Assert.Same(wall, build.Target);
        Assert.Equal(0.01f, build.Push);
        Transform laid = wall.transform.GetChild(0);
        // The laid decal sits on the unmoved hit point as a child of the wall and carries the
        // built mesh.
        Assert.Equal(new Vector3(1f, 2f, 3f), laid.position);
        Assert.Same(build.Mesh, laid.GetComponent<MeshFilter>().mesh);
        // With 1 s frames the laid decal is gone within 11 s.
        EngineHost.RunFrames(11, 1f);
        Assert.Equal(0, wall.transform.childCount);
    }

    [Fact]
    public void MusicFollowsTheZoneTheCameraIsIn()
    {
        AudioClip calm = new AudioClip { name = "calm" };
        AudioClip battle = new AudioClip { name = "battle" };
        Make(out MusicZone outside, "outside");
        Set(outside, "_musicTracks", new[] { calm });
        Make(out MusicZone arena, "arena");
        Set(arena, "_musicTracks", new[] { battle });
        arena.transform.position = new Vector3(50f, 0f, 0f);
        arena.transform.localScale = new Vector3(20f, 20f, 20f);
        // The MainCamera tag makes this Camera.main, whose position picks the zone.
        GameObject cameraObject = new GameObject("camera") { tag = "MainCamera" };
        cameraObject.AddComponent<Camera>();
        GameObject player = new GameObject("music");
        AudioSource source = player.AddComponent<AudioSource>();
        // Music starts in the outside zone; the arena is centred at (50, 0, 0) and scaled to 20.
        Set(player.AddComponent<MusicByZoneController>(), "_defaultZone", outside);

        EngineHost.Step();
        Assert.Same(calm, source.clip);
        Assert.True(source.isPlaying);

        cameraObject.transform.position = new Vector3(55f, 5f, -5f);
        // The camera now sits in the arena, yet the track is expected to change only after a
        // delay: still calm after 170 frames, battle by 190.
        EngineHost.RunFrames(170);
        Assert.Same(calm, source.clip);
        EngineHost.RunFrames(20);
        Assert.Same(battle, source.clip);
    }

    [Fact]
    public void CutsceneSilencesTheRestUntilItEnds()
    {
        Make(out Camera mainCamera, "main camera");
        Make(out Canvas hud, "hud");
        Make(out AudioSource muted, "muted");
        muted.enabled = false;
        GameObject scene = new GameObject("cutscene");
        // Built inactive so the cutscene's own camera is already its child when the cutscene is
        // enabled.
        scene.SetActive(false);
        Cutscene cutscene = scene.AddComponent<Cutscene>();
        Camera own = new GameObject("cutscene camera").AddComponent<Camera>();
        own.transform.SetParent(scene.transform);
        bool ended = false;
        // The flag records whether OnCutsceneDisabled has fired.
        cutscene.OnCutsceneDisabled += () => ended = true;

        // Enabling the cutscene turns off the main camera and the HUD canvas and leaves its own
        // camera on.
        scene.SetActive(true);
        Assert.False(mainCamera.enabled);
        Assert.False(hud.enabled);
        Assert.True(own.enabled);

        // The cutscene is expected to end between 290 and 310 frames after starting.
        EngineHost.RunFrames(290);
        Assert.False(ended);
        EngineHost.RunFrames(20);
        Assert.True(ended);
        // Once ended, the cutscene object is destroyed, and Unity's == then reports it as null.
        Assert.True(scene == null);
        Assert.True(mainCamera.enabled);
        Assert.True(hud.enabled);
        // An audio source that was already disabled before the cutscene is expected to stay
        // disabled after it ends.
        Assert.False(muted.enabled);
    }

    [Fact]
    public void WeaponMeshShowsInTaggedStatesAndHidesDuringMarkedState()
    {
        Make(out Animator animator, "fighter");
        GameObject mesh = new GameObject("shield mesh");
        SkinnedMeshRenderer meshRenderer = mesh.AddComponent<SkinnedMeshRenderer>();
        WeaponHide weaponHide = mesh.AddComponent<WeaponHide>();
        // WeaponHide watches this animator and shows the mesh only in states tagged "armed".
        Set(weaponHide, "animator", animator);
        Set(weaponHide, "tag", "armed");
        mesh.AddComponent<HiderInTime>();
        HidingMachineBehaviour hiding = ScriptableObject.CreateInstance<HidingMachineBehaviour>();
        // The hiding behaviour targets the mesh by name with a delay of 0.5 and is attached to the
        // Throw state below.
        Set(hiding, "t", 0.5f);
        Set(hiding, "meshName", "shield mesh");
        animator.AddBehaviourForHost("Throw", hiding);

        // An untagged state hides the mesh, and a state tagged "armed" shows it one step later.
        animator.SetStateForHost(0, "Idle", 0f, "");
        EngineHost.Step();
        Assert.False(meshRenderer.enabled);
        animator.SetStateForHost(0, "Fight", 0f, "armed");
        EngineHost.Step();
        Assert.True(meshRenderer.enabled);

        animator.SetStateForHost(0, "Throw", 0f, "armed");
        // In Throw the mesh stays shown through 20 frames and is hidden by frame 35, once the
        // hiding delay has passed.
        EngineHost.RunFrames(20);
        Assert.True(meshRenderer.enabled);
        EngineHost.RunFrames(15);
        Assert.False(meshRenderer.enabled);
        // After the delayed hide, turned is expected to be false.
        Assert.False(weaponHide.turned);

        animator.SetStateForHost(0, "Fight", 0f, "armed");
        EngineHost.Step();
        Assert.True(meshRenderer.enabled);

        // The marked state left before its hide delay: the weapon stays shown.
        animator.SetStateForHost(0, "Throw", 0f, "armed");
        EngineHost.RunFrames(10);
        animator.SetStateForHost(0, "Fight", 0f, "armed");
        EngineHost.RunFrames(40);
        // Leaving Throw after 10 frames keeps the mesh shown even 40 frames later, and turned
        // stays true.
        Assert.True(weaponHide.turned);
        Assert.True(meshRenderer.enabled);
    }

    [Fact]
    public void GravityIsSceneGravityPlusEveryEnabledEffectorInRange()
    {
        // Effectors keep their default force and radius, apart from side, which gets force 16 and
        // radius 5.
        Make(out GravityEffector above, "above");
        above.transform.position = new Vector3(0f, 3f, 0f);
        Make(out GravityEffector side, "side");
        side.transform.position = new Vector3(4f, 0f, 0f);
        Set(side, "_force", 16f);
        Set(side, "_radius", 5f);
        Make(out GravityEffector far, "far");
        far.transform.position = new Vector3(0f, -15f, 0f);
        Make(out GravityEffector off, "off");
        off.transform.position = new Vector3(0f, -1f, 0f);
        // Disabled, so it is expected to add nothing although it is the closest.
        off.enabled = false;

        Vector3 gravity = GlobalGravity.GetGravity(Vector3.zero);

        // At the origin, side pulls toward +x and above pulls up, each by 6.67. Far is out of
        // range and off is disabled, so neither adds anything and z stays 0.
        Assert.Equal(6.67f, gravity.x, 3);
        Assert.Equal(Physics.gravity.y + 6.67f, gravity.y, 3);
        Assert.Equal(0f, gravity.z, 3);
    }

    [Fact]
    public void RagdollBodiesFallByGlobalGravityOnce()
    {
        // An effector 10 m along +x with force 100 gives a pull that differs from scene gravity
        // alone.
        Make(out GravityEffector effector, "planet");
        effector.transform.position = new Vector3(10f, 0f, 0f);
        Set(effector, "_force", 100f);
        GameObject ragdoll = new GameObject("ragdoll");
        Rigidbody[] bodies = new Rigidbody[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject limb = new GameObject("limb" + i);
            limb.transform.SetParent(ragdoll.transform);
            bodies[i] = limb.AddComponent<Rigidbody>();
        }
        // The second limb already carries the effect, to check that the ragdoll component does not
        // add a second one.
        bodies[1].gameObject.AddComponent<AddGlobalGravityEffect>();
        // The expected pull is read before the ragdoll component exists, at the origin where both
        // limbs sit.
        Vector3 pull = GlobalGravity.GetGravity(Vector3.zero);
        ragdoll.AddComponent<AddGlobalGravityOnRagdoll>();

        // Two 0.02 s frames let the ragdoll component add its effects before the velocity baseline
        // is taken.
        EngineHost.RunFrames(2, 0.02f);
        Vector3[] before = bodies.Select(b => b.velocity).ToArray();
        EngineHost.RunFrames(5, 0.02f);

        for (int i = 0; i < 2; i++)
        {
            Assert.Single(bodies[i].GetComponents<AddGlobalGravityEffect>());
            // The pull already includes Physics.gravity, so the limbs must stop using built-in
            // gravity or scene gravity would count twice.
            Assert.False(bodies[i].useGravity);
            Vector3 gained = bodies[i].velocity - before[i];
            Assert.True(Vector3.Angle(pull, gained) < 1f);
            // Five frames of 0.02 s are 0.1 s, so each limb should gain the pull times 0.1 in
            // velocity, pointing along the pull.
            Assert.Equal(pull.magnitude * 0.1f, gained.magnitude, 2);
        }
    }
}
