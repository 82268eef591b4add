/*
 * Tests the game's start-up path: LoaderScene.Build creates the loader scene (build index 0) with
 * a SceneSwitcher, and EngineHost advances it frame by frame until the switcher leaves for another
 * scene. Each test first clears SceneSwitcher's static _sceneToSwitchTo, because that value
 * outlives scene loads just as it would in a running process. The first two tests check what holds
 * the loader back (GDPR acceptance, the saver and the login) and where it goes next (the tutorial
 * arena on a first run, the main menu once TutorialProgress is set). The last test checks that the
 * slot enums and WeaponType names pair up to the same numbers.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DZ_RPG_Engine;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    public StartTests()
    {
        // The scene chosen by an earlier start is static, as in the game process.
        typeof(SceneSwitcher).GetField("_sceneToSwitchTo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (Scene)0);
    }

    /// <summary>
    /// Build index of the active scene; 0 is the loader, so any other value means the switcher has
    /// moved on.
    /// </summary>
    private static int ActiveScene => SceneManager.GetActiveScene().buildIndex;

    [Fact]
    public void FirstRunGoesToTheTutorialOnlyOnceGdprIsAccepted()
    {
        // Offline start: the saver still has to finish and the GDPR dialog still has to appear
        // without any network answer.
        Application.internetReachability = NetworkReachability.NotReachable;
        SceneSwitcher switcher = LoaderScene.Build();
        EngineHost.RunFrames(60);

        Assert.True(switcher.Saver.FinishedLoading);
        Assert.True(UnityEngine.Object.FindObjectOfType<GdprDialog>().Dialog.activeSelf);
        // After 60 frames, with the saver done but the dialog still open, the switcher must still
        // be on scene 0.
        Assert.Equal(0, ActiveScene);

        UnityEngine.Object.FindObjectOfType<GdprDialog>().Accept();
        Assert.True(EngineHost.RunUntil(() => ActiveScene != 0, 60));
        Assert.Equal((int)Scene.TutorialArena, ActiveScene);

        // The app quits and starts again: a new process finds only the files that were written.
        Application.Quit();
        // Every file under persistentDataPath is read into memory before EngineHost.Reset and
        // written back afterwards, so the simulated restart sees only what reached disk.
        var written = Directory.GetFiles(Application.persistentDataPath).ToDictionary(f => f, File.ReadAllBytes);
        EngineHost.Reset();
        foreach (var file in written)
        {
            File.WriteAllBytes(file.Key, file.Value);
        }
        // The dialog is not accepted a second time, so reaching the tutorial again shows that the
        // acceptance was persisted and not only held in memory.
        typeof(SceneSwitcher).GetField("_sceneToSwitchTo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (Scene)0);
        Application.internetReachability = NetworkReachability.NotReachable;
        LoaderScene.Build();
        Assert.True(EngineHost.RunUntil(() => ActiveScene != 0, 60));
        Assert.Equal((int)Scene.TutorialArena, ActiveScene);
    }

    [Fact]
    public void AfterTheTutorialTheMainMenuLoadsOnceTheSaverHasFinished()
    {
        // TutorialProgress 1 and a stored Accepted state make this a returning player.
        GameData.GetGameData().TutorialProgress = 1;
        PlayerPrefs.SetInt("GdprState", (int)GdprState.Accepted);
        Application.internetReachability = NetworkReachability.NotReachable;
        SceneSwitcher switcher = LoaderScene.Build();
        PlayFabLogin login = UnityEngine.Object.FindObjectOfType<PlayFabLogin>();
        // Disabling PlayFabLogin holds the login back, so the test can see the loader waiting with
        // the saver and GDPR ready.
        login.enabled = false;
        EngineHost.RunFrames(60);

        Assert.True(switcher.GdprReady);
        // While the login is held back the progress bar runs in marquee mode.
        Assert.True(switcher.LoadingProgress.Marquee);
        Assert.Equal(0, ActiveScene);

        login.enabled = true;
        Assert.True(EngineHost.RunUntil(() => ActiveScene != 0, 60));
        Assert.Equal((int)Scene.MainMenu, ActiveScene);

        // SwitchScene goes through the loader again, which then loads the chosen scene.
        Action<int> loaderScene = index => { if (index == 0) LoaderScene.Build(); };
        // The handler is removed in finally so it cannot fire during later tests.
        EngineHost.SceneLoading += loaderScene;
        try
        {
            SceneSwitcher.SwitchScene(Scene.TutorialArena);
            Assert.True(EngineHost.RunUntil(() => ActiveScene == (int)Scene.TutorialArena, 120));
        }
        finally
        {
            EngineHost.SceneLoading -= loaderScene;
        }
    }

    [Fact]
    public void CarringTypeAndTakingTypesGiveEachSlotOneNumber()
    {
        // Every TakingTypes name must also exist in CarringType with the same value; Enum.Parse
        // throws on a missing name, and that fails the test.
        foreach (string name in Enum.GetNames(typeof(TakingTypes)))
        {
            Assert.Equal((int)Enum.Parse<TakingTypes>(name), (int)Enum.Parse<CarringType>(name));
        }
        // Each alias name must have the same value as the name it pairs with.
        Assert.Equal((int)CarringType.onBody, (int)CarringType.Body);
        Assert.Equal((int)CarringType.inLeftHand, (int)CarringType.Shield);
        Assert.Equal(WeaponType.oneHand, WeaponType.Sword);
        Assert.Equal(WeaponType.twoHand, WeaponType.Spear);
        Assert.Equal(WeaponType.shield, WeaponType.WeaponShield);
    }
}
