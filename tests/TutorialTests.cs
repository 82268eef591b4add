/*
 * Tests the tutorial arena: its chain of TutorialStep components, each built inactive and pointing
 * on through _nextStep, plus its hints, comic helpers and the scene switches out of the arena.
 * Arena builds the UI, the chain and a TutorialSpawner, steps once so the player and enemy exist,
 * and can start at a later step. Tests drive input through CrossPlatformInputManager axes and
 * direct pointer calls, step EngineHost frame by frame, and check time scale, active objects,
 * health and recorded analytics events. The constructor clears statics that survive between tests
 * and hooks a loader rebuild on scene 0, which Dispose removes.
 */
using System;
using System.Linq;
using System.Reflection;
using BattleGenerator.Tutorial;
using DZTimeScale;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using static Reflect;

// The tutorial arena, its step chain, hints, comics and the scene switches out of it.
public class TutorialTests : CharacterTest
{
    /// <summary>
    /// Kept in a field so Dispose can unsubscribe the same delegate instance; a new lambda would
    /// not match it.
    /// </summary>
    private readonly Action<int> _loader;

    public TutorialTests()
    {
        // These statics outlive a test: the scene target, the comic button's _stratTime, the
        // MessagesManager instance, time-scale limits, the main menu window stack and the cached
        // _human.
        SetStatic(typeof(SceneSwitcher), "_sceneToSwitchTo", (Scene)0);
        SetStatic(typeof(BtnForComixSkiping), "_stratTime", -1f);
        SetStatic(typeof(MessagesManager), "_instance", null);
        ((System.Collections.IList)GetStatic(typeof(TimeScaleManager), "_limits")).Clear();
        GladiatorMainMenu.MainMenuManager.WindowPrefubsStack.Clear();
        SetStatic(typeof(TPC_Controller.TPCStaticActionListner), "_human", null);
        // Exits from the tutorial go through scene 0, so each time it loads, the loader is rebuilt
        // and the switcher can go on to the chosen scene.
        _loader = index =>
        {
            if (index == 0)
            {
                BuildLoaderScene();
            }
        };
        EngineHost.SceneLoading += _loader;
    }

    public override void Dispose()
    {
        EngineHost.SceneLoading -= _loader;
        base.Dispose();
    }

    private static int ActiveScene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// True if any analytics event with this name was recorded.
    /// </summary>
    private static bool Sent(string name) => Analytics.RecordedEvents.Any(e => e.name == name);

    [Fact]
    public void TutorialRunsFromSpawnThroughEveryStepToTheMainMenu()
    {
        // Starting from the simple attack step, the spawner must create exactly two characters,
        // hide the HUD, and leave the enemy's AI off.
        Arena arena = new Arena(a => a.Chain.Simple);
        Assert.Equal(2, AdapterRPGtoTPC.RPGGOTransformsManager.GetAllRPG().Length);
        Assert.False(arena.Ui.Attack.gameObject.activeSelf || arena.Ui.Joystick.activeSelf || arena.Ui.Init.ScoreBar.activeSelf);
        Assert.False(arena.EnemyAi.enabled);

        // Each wait has a frame limit, so a step that never appears makes RunUntil return false
        // and fails the assert instead of hanging.
        Assert.True(EngineHost.RunUntil(() => arena.Ui.Attack.gameObject.activeSelf, 120));
        Tap(arena.Ui.Attack.gameObject);
        Assert.True(arena.Chain.Evade.gameObject.activeSelf);

        Assert.True(EngineHost.RunUntil(() => arena.Ui.Joystick.activeSelf, 300));
        // Swipe(-1) pushes the joystick fully left for one frame.
        Swipe(-1f);
        Assert.True(EngineHost.RunUntil(() => arena.Chain.Power.gameObject.activeSelf, 120));

        Assert.True(EngineHost.RunUntil(() => arena.Ui.Attack.gameObject.activeSelf, 300));
        // The power attack is a hold: the pointer is pressed and kept down until the kill step
        // appears, and is released only then.
        PointerEventData pointer = new PointerEventData(null);
        arena.Ui.Attack.GetComponent<EventTrigger>().OnPointerDown(pointer);
        Assert.True(EngineHost.RunUntil(() => arena.Chain.Kill.gameObject.activeSelf, 300));
        arena.Ui.Attack.GetComponent<EventTrigger>().OnPointerUp(pointer);

        Assert.True(EngineHost.RunUntil(() => arena.Ui.Joystick.activeSelf, 300));
        Assert.True(arena.EnemyAi.enabled);
        // In the fight, a tap every 30 frames keeps attacking for up to 60 × 60 = 3600 frames
        // until the final cutscene step is active; by then the enemy must be dead.
        int frame = 0;
        Assert.True(EngineHost.RunUntil(() =>
        {
            if (frame++ % 30 == 0)
            {
                Tap(arena.Ui.Attack.gameObject);
            }
            return arena.Chain.Final.gameObject.activeSelf;
        }, 60 * 60));
        Assert.True(arena.EnemyData.CurrentHealth <= 0f);
        EngineHost.Step();
        // One step after the final cutscene starts, the player object must be gone.
        Assert.True(arena.Player == null);

        // The final step leaves for the main menu through the loader; the reload after Unload
        // proves that TutorialProgress 1 was saved.
        Assert.True(EngineHost.RunUntil(() => ActiveScene == (int)Scene.MainMenu, 10 * 60));
        GameData.Unload();
        Assert.Equal(1, GameData.GetGameData().TutorialProgress);
    }

    [Fact]
    public void EvadeStepWaitsForAFullSwipeOnTheShownJoystick()
    {
        Arena arena = new Arena(a => a.Chain.Evade);
        // The player's Human is looked up from its transform so its dodge animation can be read
        // later.
        TPC_Controller.DZInteractiveObject.Human player = (TPC_Controller.DZInteractiveObject.Human)TPC_Controller.DZInteractiveObject.InteractiveObject.Get(arena.Player);
        // A swipe made before the joystick is shown does not finish the step: time is still
        // paused, the swipe hint points at the joystick's first child, and the enemy is untouched.
        Swipe(1f);
        Assert.True(EngineHost.RunUntil(() => arena.Ui.Joystick.activeSelf, 300));
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(arena.Ui.Joystick.transform.GetChild(0), arena.Ui.Canvas.GetComponentInChildren<JoystickSwipeHint>().Target);
        Assert.Equal(arena.EnemyData.MaxHealth, arena.EnemyData.CurrentHealth);

        // A 0.3 push is not a full swipe: 90 frames later the joystick is still waiting.
        Swipe(0.3f);
        EngineHost.RunFrames(90);
        Assert.True(arena.Ui.Joystick.activeSelf);

        // A 0.8 push counts: in the same step the player dodges right, the joystick hides and time
        // runs at 1 again.
        Swipe(0.8f);
        Assert.Equal(TPC_Animator.AnimationType.dodgeRight, player.Data.CurrentAnimationType);
        Assert.False(arena.Ui.Joystick.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // The step stays active for at least 50 frames after the dodge and hands over to the power
        // attack within 65.
        EngineHost.RunFrames(50);
        Assert.True(arena.Chain.Evade.gameObject.activeSelf);
        EngineHost.RunFrames(15);
        Assert.True(arena.Chain.Power.gameObject.activeSelf);
    }

    [Fact]
    public void PowerAttackStepNeedsAHoldAndGivesTheAttackButtonBack()
    {
        Arena arena = new Arena(a => a.Chain.Power);
        EventTrigger trigger = arena.Ui.Attack.GetComponent<EventTrigger>();
        Assert.True(EngineHost.RunUntil(() => arena.Ui.Attack.gameObject.activeSelf, 300));
        // The enemy's max health is 1e7 during this step and 10 once the kill step starts.
        Assert.Equal(1e7f, arena.EnemyData.MaxHealth);
        // The button's own EventTrigger entries are copied before any press so the test can check
        // that they are replaced afterwards.
        var own = trigger.triggers.ToList();

        PointerEventData pointer = new PointerEventData(null);
        // A six-frame press is a tap, not a hold: the step is still active 120 frames later.
        trigger.OnPointerDown(pointer);
        EngineHost.RunFrames(6);
        trigger.OnPointerUp(pointer);
        EngineHost.RunFrames(120);
        Assert.True(arena.Chain.Power.gameObject.activeSelf);

        // Holding the press, with no release, is enough to finish the step.
        trigger.OnPointerDown(pointer);
        Assert.True(EngineHost.RunUntil(() => arena.Chain.Kill.gameObject.activeSelf, 300));
        Assert.Equal(10f, arena.EnemyData.MaxHealth);
        // Afterwards the trigger has exactly two entries, none of them from the copied set.
        Assert.Equal(2, trigger.triggers.Count);
        Assert.Empty(trigger.triggers.Intersect(own));
    }

    [Fact]
    public void KillStepHealsTheEnemyUntilTheFightStartsThenEndsAfterTheKill()
    {
        Arena arena = new Arena(a => a.Chain.Kill);
        EngineHost.RunFrames(60);
        // Before the fight starts, health lost is healed back to 10 on the next step; once the
        // joystick and the enemy HP bar are shown, a drop to 0.5 stays.
        arena.EnemyData.CurrentHealth = 1f;
        EngineHost.Step();
        Assert.Equal(10f, arena.EnemyData.CurrentHealth);

        Assert.True(EngineHost.RunUntil(() => arena.Ui.Joystick.activeSelf, 120));
        Assert.True(arena.Ui.Attack.gameObject.activeSelf && arena.Ui.Init.EnemyHpBar.activeSelf && arena.EnemyAi.enabled);
        Assert.Equal(XLocalization.Get("tutorial03"), arena.Ui.MessageText.text);
        arena.EnemyData.CurrentHealth = 0.5f;
        EngineHost.Step();
        Assert.Equal(0.5f, arena.EnemyData.CurrentHealth);

        Assert.True(EngineHost.RunUntil(() => { Tap(arena.Ui.Attack.gameObject); return arena.EnemyData.CurrentHealth <= 0f; }, 600));
        // The killing blow slows time to the 0.2 set on Kill's TimeScaleLimitContainer in Chain,
        // and speed is back to 1 once the final step is active.
        Assert.Equal(0.2f, Time.timeScale);
        Assert.True(EngineHost.RunUntil(() => arena.Chain.Final.gameObject.activeSelf, 400));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void KillStepStaysWhenTheEnemyKillsThePlayer()
    {
        Arena arena = new Arena(a => a.Chain.Kill);
        Assert.True(EngineHost.RunUntil(() => arena.Ui.Joystick.activeSelf, 300));
        // The player's RPG character is reached through its HumanAdapter; at 0.5 health the
        // enemy's AI can finish it off.
        DZ_RPG_Engine.HumanCharacter player = arena.Player.GetComponent<AdapterRPGtoTPC.HumanAdapter>().HumanRPGObject;
        player.CurrentHealth = 0.5f;

        Assert.True(EngineHost.RunUntil(() => player.CurrentHealth <= 0f, 60 * 60));
        // After the player dies, 400 more frames pass, and the tutorial must still be on Kill,
        // with Final inactive and no finish event recorded.
        EngineHost.RunFrames(400);
        Assert.True(arena.Chain.Kill.gameObject.activeSelf);
        Assert.False(arena.Chain.Final.gameObject.activeSelf);
        Assert.False(Sent("Tutorial_Step_Finish"));
    }

    [Fact]
    public void FinalCutsceneControllerTakesThePlayerOffTheControlsAndWalksHim()
    {
        // The first step is a bare TutorialStep, so the cutscene controller is the only tutorial
        // component acting on the player.
        Arena arena = new Arena(a => MakeStep<TutorialStep>("Idle", out _));
        Transform mark = new GameObject("Mark").transform;
        mark.position = new Vector3(5f, 0f, 5f);
        mark.rotation = Quaternion.Euler(0f, 90f, 0f);
        // The controller is added while its object is inactive, so _playerPosition is set before
        // it starts; its first step moves the player to the mark and its second removes the
        // player's control components.
        GameObject cutscene = Inactive("FinalCutscene");
        Set(cutscene.AddComponent<FinalCutsceneController>(), "_playerPosition", mark);
        cutscene.SetActive(true);
        EngineHost.Step();
        Assert.Equal(mark.position, arena.Player.position);
        EngineHost.Step();
        Assert.True(arena.Player.GetComponent<TPC_Controller.UserController>() == null);
        Assert.True(arena.Player.GetComponent<AdapterRPGtoTPC.UserCharacterAdapter>() == null);

        EngineHost.RunFrames(100);
        var human = (TPC_Controller.DZInteractiveObject.Human)TPC_Controller.DZInteractiveObject.InteractiveObject.Get(arena.Player);
        // After 100 frames the player walks forward at half axis with animation number 70.
        Assert.Equal(0.5f, human.Data.MoveAxis.ForwardAxis);
        Assert.Equal(70, arena.Player.GetComponent<Animator>().GetInteger("AnimationNum"));
    }

    [Fact]
    public void SimpleAttackStepPausesWithHintAndGoesOnAtTheAttackTap()
    {
        // Only the UI is built here, without the spawner or characters, so the step runs against
        // the HUD alone.
        ArenaUi ui = new ArenaUi();
        TSSimpleAttack step = MakeStep<TSSimpleAttack>("SimpleAttack", out TutorialStep next);
        Set(step, "_buttonClickHintPrefab", ui.ClickHintPrefab);
        ui.Attack.gameObject.SetActive(false); // as TutorialSpawner leaves the HUD
        step.gameObject.SetActive(true);

        // The step pauses after more than 30 frames but within 70: at 30, time is 1 and the button
        // hidden; at 70, time is 0, with the button, the tutorial00 message and a click hint on
        // the button.
        EngineHost.RunFrames(30);
        Assert.False(ui.Attack.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        EngineHost.RunFrames(40);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(ui.Attack.gameObject.activeSelf);
        Assert.Equal(XLocalization.Get("tutorial00"), ui.MessageText.text);
        Assert.True(ui.Message.activeSelf);
        ButtonClickHint hint = ui.Canvas.GetComponentInChildren<ButtonClickHint>();
        Assert.Same(ui.Attack.transform, hint.Target);

        // The attack click ends the pause: one step later time is 1, the next step is active, the
        // button, message and hint are gone, and both analytics events are recorded.
        ui.Attack.onClick.Invoke();
        EngineHost.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(step.gameObject.activeSelf);
        Assert.True(next.gameObject.activeSelf);
        Assert.False(ui.Attack.gameObject.activeSelf);
        Assert.False(ui.Message.activeSelf);
        Assert.True(hint == null);
        Assert.True(Sent("Tutorial_Step_Pause1") && Sent("Tutorial_Step_Attack"));
    }

    [Fact]
    public void SkipStepFinishesTheStepAndJumpsToTheSkipTarget()
    {
        ArenaUi ui = new ArenaUi();
        TSSimpleAttack step = MakeStep<TSSimpleAttack>("SimpleAttack", out TutorialStep next);
        TutorialStep skipTo = MakeStep<TutorialStep>("SkipTo", out _);
        Set(step, "_skipToStep", skipTo);
        Set(step, "_buttonClickHintPrefab", ui.ClickHintPrefab);
        step.gameObject.SetActive(true);
        // 70 frames let the step reach its pause, as in the previous test, before it is skipped.
        EngineHost.RunFrames(70);

        // Skipping activates _skipToStep instead of the next step and undoes the pause, the
        // message and the hint.
        step.SkipStep();
        EngineHost.Step();
        Assert.False(step.gameObject.activeSelf);
        Assert.True(skipTo.gameObject.activeSelf);
        Assert.False(next.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(ui.Message.activeSelf);
        Assert.Null(ui.Canvas.GetComponentInChildren<ButtonClickHint>());

        // The attack tap no longer belongs to the skipped step.
        ui.Attack.onClick.Invoke();
        Assert.False(next.gameObject.activeSelf);
    }

    [Fact]
    public void FinalCutsceneRunsItsTimeUnlessSkippedThenEndsTheTutorialInTheMainMenu()
    {
        RectTransform panel = new GameObject("PreloadedPanel").AddComponent<RectTransform>();
        TSCutsceneFinal final = MakeStep<TSCutsceneFinal>("Final", out _);
        Set(final, "_preloadedPanel", panel);
        final.gameObject.SetActive(true);
        // The cutscene must not push its preloaded panel while it plays: 240 frames pass with the
        // window stack empty.
        EngineHost.RunFrames(4 * 60);
        Assert.Empty(GladiatorMainMenu.MainMenuManager.WindowPrefubsStack);

        // No skip target: skipping the cutscene finishes it.
        final.SkipStep();
        Assert.True(EngineHost.RunUntil(() => ActiveScene == (int)Scene.MainMenu, 60));
        // Finishing leaves _preloadedPanel as the only entry on the main menu's window stack and
        // saves TutorialProgress 1.
        Assert.Same(panel, GladiatorMainMenu.MainMenuManager.WindowPrefubsStack.Single());
        GameData.Unload();
        Assert.Equal(1, GameData.GetGameData().TutorialProgress);
        Assert.True(Sent("CutScene2_Start") && Sent("CutScene2_Skip"));
    }

    [Fact]
    public void TutorialRestarterReloadsTheTutorialArenaThroughTheLoader()
    {
        // RestartTutorila first loads scene 0; the SceneLoading handler rebuilds the loader there,
        // and the loader then moves on to the tutorial arena.
        new GameObject("Restart").AddComponent<TutorialRestarter>().RestartTutorila();
        EngineHost.Step();
        Assert.Equal(0, ActiveScene);
        Assert.True(EngineHost.RunUntil(() => ActiveScene == (int)Scene.TutorialArena, 60));
    }

    [Fact]
    public void ButtonClickHintPressesTheButtonWhileTheFingerIsDown()
    {
        Time.timeScale = 0f; // the hints play during the tutorial's pause
        RectTransform canvas = new GameObject("Canvas").AddComponent<RectTransform>();
        Button button = MakeButton(canvas, new Vector3(100f, 50f, 0f));
        Image image = button.GetComponent<Image>();
        ButtonClickHint hint = MakeClickHint(canvas);
        hint.Target = button.GetComponent<RectTransform>();
        // The frames below run at time scale 0, so the hint has to make progress while scaled time
        // is stopped.
        hint.TimeOnButton = 0.5f;
        hint.DrawCircle = true;
        hint.gameObject.SetActive(true);
        Animator finger = hint.GetComponentInChildren<Animator>();
        GameObject circle = (GameObject)Get(hint, "_circle");
        // While the finger is down, the hint is expected to tint the button's image to this grey,
        // and white otherwise.
        Color pressed = new Color(0.78f, 0.78f, 0.78f, 1f);

        // Within 10 frames the hint sits on the button and the finger's "down" flag is set, but
        // the image stays white until the FingerDown state is reached.
        EngineHost.RunFrames(10);
        Assert.Equal(button.transform.position, hint.transform.position);
        Assert.True(finger.GetBool("down"));
        Assert.Equal(Color.white, image.color);

        // SetStateForHost puts the finger animator into a named state, so the test decides when
        // each part of the animation is reached.
        finger.SetStateForHost(0, "FingerDown", 1f);
        EngineHost.Step();
        Assert.Equal(pressed, image.color);
        Assert.True(circle.activeSelf);

        // 35 frames later the press is over: white again, circle hidden, down flag cleared.
        EngineHost.RunFrames(35);
        Assert.Equal(Color.white, image.color);
        Assert.False(circle.activeSelf);
        Assert.False(finger.GetBool("down"));

        // After FingerUp the cycle repeats: the down flag returns and the next FingerDown presses
        // the button again.
        finger.SetStateForHost(0, "FingerUp", 1f);
        EngineHost.RunFrames(80);
        Assert.True(finger.GetBool("down"));
        finger.SetStateForHost(0, "FingerDown", 1f);
        EngineHost.Step();
        Assert.Equal(pressed, image.color);

        // Destroying the hint in the middle of a press must give the button back its white color.
        UnityEngine.Object.Destroy(hint.gameObject);
        EngineHost.Step();
        Assert.Equal(Color.white, image.color);
    }

    [Fact]
    public void JoystickSwipeHintSwipesAcrossHalfTheJoystickAndBack()
    {
        Time.timeScale = 0f;
        Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
        // With a stick 200 wide and scaleFactor 2, half the width scaled is 100 × 2 = 200, the top
        // of the range that the farthest offset must reach.
        canvas.scaleFactor = 2f;
        RectTransform stick = NewUi("Stick", canvas.transform);
        stick.sizeDelta = new Vector2(200f, 100f);
        stick.position = new Vector3(300f, 100f, 0f);
        RectTransform root = NewUi("SwipeHint", canvas.transform);
        // The root is inactive while the component is added, so Target is set before the hint
        // starts.
        root.gameObject.SetActive(false);
        JoystickSwipeHint hint = root.gameObject.AddComponent<JoystickSwipeHint>();
        Animator hand = NewUi("Hand", root).gameObject.AddComponent<Animator>();
        hint.Target = stick;
        root.gameObject.SetActive(true);

        EngineHost.RunFrames(10);
        Assert.Equal(stick.position, root.position);
        // For the first frames the hint rests on the stick, with the hand animator off.
        Assert.False(hand.enabled);

        float farthest = 0f;
        bool turned = true;
        // Each frame records the farthest offset to the right and, while the hint is right of the
        // stick, checks that the hand is animating and turned 180°; the loop ends once the hint
        // has moved and is back on the stick.
        EngineHost.RunUntil(() =>
        {
            float x = root.position.x - stick.position.x;
            if (x > 0f)
            {
                turned &= hand.enabled && hand.transform.localRotation == Quaternion.Euler(0f, 0f, 180f);
            }
            farthest = Math.Max(farthest, x);
            return farthest > 0f && root.position == stick.position;
        }, 120);
        Assert.InRange(farthest, 190f, 200f);
        Assert.True(turned);
        // At the end the hand's reset flag is set and its rotation is back to identity.
        Assert.True(hand.GetBool("reset"));
        Assert.Equal(Quaternion.identity, hand.transform.localRotation);
    }

    [Fact]
    public void ComixTextTypesTheLocalisedLineLetterByLetter()
    {
        Time.timeScale = 0f;
        GameObject go = Inactive("ComixText");
        Text text = go.AddComponent<Text>();
        ComixTextShower shower = go.AddComponent<ComixTextShower>();
        // _textKey is set while the object is inactive, so the shower starts with it.
        Set(shower, "_textKey", "tutorial00");
        string line = XLocalization.Get("tutorial00");
        go.SetActive(true);

        // With 0.25 as each step's delta, three frames give the first three letters, and
        // line.Length + 5 more give the whole line.
        EngineHost.RunFrames(3, 0.25f);
        Assert.Equal(line.Substring(0, 3), text.text);
        EngineHost.RunFrames(line.Length + 5, 0.25f);
        Assert.Equal(line, text.text);

        // Deactivating and reactivating the object restarts the typing from the first letter.
        go.SetActive(false);
        go.SetActive(true);
        EngineHost.Step(0.25f);
        Assert.Equal(line.Substring(0, 1), text.text);
    }

    [Fact]
    public void ComixSkipButtonSpeedsUpOnTheFirstTapAndSkipsOnTheSecond()
    {
        GameObject comix = new GameObject("Comix");
        Animator pages = new GameObject("Pages").AddComponent<Animator>();
        pages.transform.SetParent(comix.transform);
        BtnForComixSkiping button = new GameObject("Skip").AddComponent<BtnForComixSkiping>();
        button.transform.SetParent(comix.transform);
        int skips = 0;
        button.OnSecondClick.AddListener(() => skips++);

        // After the first release, the pages' speed is still 0 120 frames later; the next release
        // sets it to 10 without skipping, and a release 90 frames after that fires OnSecondClick
        // once.
        button.OnPointerUp(new PointerEventData(null));
        EngineHost.RunFrames(120);
        Assert.Equal(0f, pages.GetFloat("speed"));

        button.OnPointerUp(new PointerEventData(null));
        Assert.Equal(10f, pages.GetFloat("speed"));
        Assert.Equal(0, skips);

        EngineHost.RunFrames(90);
        button.OnPointerUp(new PointerEventData(null));
        Assert.Equal(1, skips);
    }

    [Fact]
    public void FinalCutsceneControllerWithoutAPlayerRemovesItself()
    {
        GameObject go = new GameObject("FinalCutscene");
        go.AddComponent<FinalCutsceneController>();
        // Without a player, the controller must destroy its own object within two frames; go ==
        // null is Unity's check for a destroyed object.
        EngineHost.RunFrames(2);
        Assert.True(go == null);
    }

    // ---- the tutorial arena's objects, as its scene holds them ----

    private sealed class ArenaUi
    {
        public readonly Canvas Canvas;
        public readonly TutorialInitializer Init;
        public readonly Button Attack;
        public readonly GameObject Joystick;
        public readonly GameObject Message;
        public readonly Text MessageText;
        public readonly ButtonClickHint ClickHintPrefab;
        public readonly JoystickSwipeHint SwipeHintPrefab;

        /// <summary>
        /// Wires TutorialInitializer to the attack button, the joystick with its Stick child and
        /// the HP and score bars; gives MessagesManager a hidden message box and its text; and
        /// keeps both hint prefabs under an inactive Prefabs object so they do not run until
        /// instantiated.
        /// </summary>
        public ArenaUi()
        {
            Canvas = new GameObject("Canvas").AddComponent<Canvas>();
            Canvas.gameObject.AddComponent<RectTransform>();
            Init = new GameObject("TutorialInitializer").AddComponent<TutorialInitializer>();
            Attack = MakeButton(Canvas.transform, new Vector3(900f, 100f, 0f));
            Joystick = NewUi("MoveJoystick", Canvas.transform).gameObject;
            NewUi("Stick", Joystick.transform);
            Init.AttackButton = Attack;
            Init.MoveJoystick = Joystick;
            Init.HeroHpBar = NewUi("HeroHp", Canvas.transform).gameObject;
            Init.EnemyHpBar = NewUi("EnemyHp", Canvas.transform).gameObject;
            Init.ScoreBar = NewUi("Score", Canvas.transform).gameObject;

            MessagesManager messages = new GameObject("MessagesManager").AddComponent<MessagesManager>();
            RectTransform message = NewUi("Message", Canvas.transform);
            message.gameObject.SetActive(false);
            Message = message.gameObject;
            MessageText = NewUi("Content", message).gameObject.AddComponent<Text>();
            Set(messages, "_message", message);
            Set(messages, "_content", MessageText);

            GameObject prefabs = Inactive("Prefabs");
            ClickHintPrefab = MakeClickHint(prefabs.transform);
            RectTransform swipe = NewUi("SwipeHint", prefabs.transform);
            SwipeHintPrefab = swipe.gameObject.AddComponent<JoystickSwipeHint>();
            NewUi("Hand", swipe).gameObject.AddComponent<Animator>();
        }
    }

    // The tutorial arena with the spawner and the step chain, after the spawner's first frame.
    private sealed class Arena
    {
        public readonly ArenaUi Ui = new ArenaUi();
        public readonly Chain Chain;
        public readonly Transform Player;
        public readonly Transform Enemy;
        public readonly DZ_RPG_Engine.HumanCharacter EnemyData;

        // first: the step the spawner starts; a later step is started a few frames after the spawn,
        // as it would be after the steps before it.
        public Arena(Func<Arena, TutorialStep> first)
        {
            Ui.Attack.gameObject.AddComponent<TPC_Controller.UI.PowerAndSimpleAttackButton>();
            Chain = new Chain(Ui);
            TutorialSpawner spawner = new GameObject("TutorialSpawner").AddComponent<TutorialSpawner>();
            Set(spawner, "_playerSpawnPoint", new GameObject("PlayerPoint").transform);
            Transform enemyPoint = new GameObject("EnemyPoint").transform;
            // The enemy point is 1.5 units ahead and turned 180° about y, facing the player's
            // point at the origin.
            enemyPoint.position = new Vector3(0f, 0f, 1.5f);
            enemyPoint.rotation = Quaternion.Euler(0f, 180f, 0f);
            Set(spawner, "_enemieSpawnPoint", enemyPoint);
            TutorialStep step = first(this);
            // A later first step is not handed to the spawner: it gets a bare Before step, and the
            // chosen step is activated by hand after the spawn.
            bool later = step != Chain.Simple;
            Set(spawner, "_initTutStep", later ? MakeStep<TutorialStep>("Before", out _) : step);
            // One step lets the spawner create both characters, which are then told apart by
            // ControlledByPlayer.
            EngineHost.Step();
            foreach (DZ_RPG_Engine.RPGGameObject o in AdapterRPGtoTPC.RPGGOTransformsManager.GetAllRPG())
            {
                DZ_RPG_Engine.HumanCharacter human = (DZ_RPG_Engine.HumanCharacter)o;
                if (human.ControlledByPlayer)
                {
                    Player = AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(o);
                }
                else
                {
                    Enemy = AdapterRPGtoTPC.RPGGOTransformsManager.GetTransform(o);
                    EnemyData = human;
                }
            }
            if (later)
            {
                // The simple attack step has shown the attack button once (its handlers start then).
                Ui.Attack.gameObject.SetActive(true);
                EngineHost.RunFrames(5);
                Ui.Attack.gameObject.SetActive(false);
                step.gameObject.SetActive(true);
            }
        }

        public AdapterRPGtoTPC.AICharacterAdapter EnemyAi => Enemy.GetComponent<AdapterRPGtoTPC.AICharacterAdapter>();
    }

    // The scene's step chain: simple attack, evade, power attack, kill, final cutscene.
    private sealed class Chain
    {
        public readonly TSSimpleAttack Simple;
        public readonly TSEvade Evade;
        public readonly TSPowerAttack Power;
        public readonly TSKill Kill;
        public readonly TSCutsceneFinal Final;

        public Chain(ArenaUi ui)
        {
            Simple = MakeStep<TSSimpleAttack>("SimpleAttack", out _);
            Evade = MakeStep<TSEvade>("Evade", out _);
            Power = MakeStep<TSPowerAttack>("PowerAttack", out _);
            Kill = MakeStep<TSKill>("Kill", out _);
            Final = MakeStep<TSCutsceneFinal>("Final", out _);
            // Each step first points to its own spare next step from MakeStep; these Set calls
            // replace those links to form the chain, and Final's null next step ends it.
            Set(Simple, "_nextStep", Evade);
            Set(Evade, "_nextStep", Power);
            Set(Power, "_nextStep", Kill);
            Set(Kill, "_nextStep", Final);
            Set(Final, "_nextStep", null);
            Set(Kill.GetComponent<TimeScaleLimitContainer>(), "_maxTimeScale", 0.2f); // slow motion, not a pause
            Set(Simple, "_buttonClickHintPrefab", ui.ClickHintPrefab);
            Set(Power, "_buttonClickHintPrefab", ui.ClickHintPrefab);
            Set(Evade, "_joystickSwipeHintPrefab", ui.SwipeHintPrefab);
            Set(Final, "_preloadedPanel", new GameObject("PreloadedPanel").AddComponent<RectTransform>());
        }
    }

    // The move joystick pushed to one side for a frame.
    private static void Swipe(float horizontal)
    {
        // Setting the axis back to 0 after the step keeps the push from reaching later frames.
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Horizontal", horizontal);
        EngineHost.Step();
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Horizontal", 0f);
    }

    // A finger's tap on a UI object: down, up and click to every handler on it.
    private static void Tap(GameObject target)
    {
        // The same event data goes to every handler in down, up, click order; the handlers are
        // called directly, with no EventSystem or raycast.
        PointerEventData data = new PointerEventData(null);
        foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>())
        {
            h.OnPointerDown(data);
        }
        foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>())
        {
            h.OnPointerUp(data);
        }
        foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>())
        {
            h.OnPointerClick(data);
        }
    }

    // The loader scene (0): SceneSwitcher with a progress bar and a finished saver.
    private static void BuildLoaderScene()
    {
        GameObject loader = new GameObject("Loader");
        new GameObject("Cell").AddComponent<Image>().transform.SetParent(loader.transform);
        CloudSaverInitializer saver = loader.AddComponent<CloudSaverInitializer>();
        // The saver is started before the switcher is added, so the switcher is handed a saver
        // that has already begun.
        saver.StartSaverInitialazer();
        SceneSwitcher switcher = loader.AddComponent<SceneSwitcher>();
        switcher.LoadingProgress = loader.AddComponent<ProgressBar>();
        switcher.Saver = saver;
        // GdprReady is set directly, so the rebuilt loader does not wait for the GDPR dialog.
        switcher.GdprReady = true;
    }

    // A step object, inactive as in the scene, with its pause container off and an inactive next step.
    private static T MakeStep<T>(string name, out TutorialStep next) where T : TutorialStep
    {
        GameObject go = Inactive(name);
        go.AddComponent<TimeScaleLimitContainer>().enabled = false;
        T step = go.AddComponent<T>();
        // A plain TutorialStep gets no next step, which ends the recursion; any subclass gets an
        // inactive plain step named name + "Next", which tests check for activation.
        next = typeof(T) == typeof(TutorialStep) ? null : MakeStep<TutorialStep>(name + "Next", out _);
        Set(step, "_nextStep", next);
        return step;
    }

    private static ButtonClickHint MakeClickHint(Transform parent)
    {
        // The hint is built under an inactive holder so it cannot start during setup; if the
        // target parent is active, the root is deactivated before the move, so the hint starts
        // only when a test or step activates it.
        GameObject holder = Inactive("HintPrefab");
        RectTransform root = NewUi("ClickHint", holder.transform);
        ButtonClickHint hint = root.gameObject.AddComponent<ButtonClickHint>();
        Set(hint, "_animator", NewUi("Finger", root).gameObject.AddComponent<Animator>());
        GameObject circle = NewUi("Circle", root).gameObject;
        circle.SetActive(false);
        Set(hint, "_circle", circle);
        if (parent.gameObject.activeInHierarchy)
        {
            root.gameObject.SetActive(false);
        }
        root.SetParent(parent, false);
        return hint;
    }

    private static Button MakeButton(Transform parent, Vector3 position)
    {
        RectTransform rt = NewUi("AttackButton", parent);
        rt.position = position;
        rt.gameObject.AddComponent<Image>();
        return rt.gameObject.AddComponent<Button>();
    }

    private static RectTransform NewUi(string name, Transform parent)
    {
        // Adding RectTransform replaces the plain Transform; SetParent with worldPositionStays
        // false keeps local values, so the object sits at its parent's origin.
        RectTransform rt = new GameObject(name).AddComponent<RectTransform>();
        rt.SetParent(parent, false);
        return rt;
    }

    private static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        // Adding components to an object that is already inactive lets fields be set before their
        // Awake and OnEnable run.
        go.SetActive(false);
        return go;
    }
}
