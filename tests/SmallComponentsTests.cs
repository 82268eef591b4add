/*
 * Tests one small component at a time: the version label, screen no-sleep, platform visibility,
 * the gold and rating counters, the cell progress bar, a prefab shown at a point, the rising cage
 * and the loading window. Objects are made with Make, and frames run through EngineHost with an
 * optional frame time. The constructor and Dispose reset the gold and glory showers' static state
 * and the GameData events, so one test's values do not carry into another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BattleGenerator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The small components, each doing its one thing.
public class SmallComponentsTests : GameTest
{
    public SmallComponentsTests()
    {
        ResetShowers();
    }

    public override void Dispose()
    {
        ResetShowers();
        base.Dispose();
    }

    // The showers keep their shown value and texts in statics that outlive EngineHost.Reset.
    private static void ResetShowers()
    {
        const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(CurrentGoldShower).GetField("_currentGold", flags).SetValue(null, -1);
        ((List<Text>)typeof(CurrentGoldShower).GetField("_textes", flags).GetValue(null)).Clear();
        // Frozen is public, so it is found without the non-public flags.
        typeof(CurrentGoldShower).GetField("Frozen").SetValue(null, false);
        typeof(CurrentGloryShower).GetField("_currentGlory", flags).SetValue(null, 0);
        GameData.OnGoldChanged = null;
        GameData.OnRaitingChanged = null;
    }

    [Fact]
    public void StartupComponentsShowVersionKeepScreenOnAndHideOffPlatform()
    {
        // The platform is iPhone. A list of only Android hides its object, and a list that
        // includes iPhone keeps it shown.
        Application.version = "2.4.1";
        Application.platform = RuntimePlatform.IPhonePlayer;
        Make(out Text version, "version").AddComponent<AppVersionShower>();
        Make(out ScreenNoSleep _, "no sleep");
        Make(out VisibleByPlatform android, "android only");
        android.platforms = new[] { RuntimePlatform.Android };
        Make(out VisibleByPlatform apple, "apple");
        apple.platforms = new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };

        EngineHost.Step();

        Assert.Equal("VERSION: 2.4.1", version.text);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.False(android.gameObject.activeSelf);
        Assert.True(apple.gameObject.activeSelf);
    }

    [Fact]
    public void GoldAndRatingCountUpToTheSavedValuesOnEveryShower()
    {
        GameData data = GameData.GetGameData();
        data.CurrentGold = 100;
        data.CurrentProgress = 20;
        Make(out Text top, "gold top").AddComponent<CurrentGoldShower>();
        Make(out Text shop, "gold shop").AddComponent<CurrentGoldShower>();
        Make(out Text rating, "rating").AddComponent<CurrentGloryShower>();
        // A new gold shower shows the saved gold at once, while the rating shower starts from 0
        // and counts up.
        Assert.Equal("100", top.text);
        Assert.Equal("0", rating.text);

        data.CurrentGold = 1100;
        data.CurrentProgress = 30;
        // One 0.02 s frame moves both counters part way. Gold is strictly between 100 and 1100,
        // and both gold showers show the same value.
        EngineHost.Step(0.02f);
        int shown = int.Parse(top.text);
        Assert.InRange(shown, 101, 1099);
        Assert.Equal(top.text, shop.text);
        Assert.InRange(int.Parse(rating.text), 1, 29);

        // Frozen halts the gold count, so 50 frames later the text is unchanged.
        CurrentGoldShower.Frozen = true;
        EngineHost.RunFrames(50, 0.02f);
        Assert.Equal(shown.ToString(), top.text);
        CurrentGoldShower.Frozen = false;
        // 100 more frames let all three counters reach their targets.
        EngineHost.RunFrames(100, 0.02f);
        Assert.Equal("1100", top.text);
        Assert.Equal("1100", shop.text);
        Assert.Equal("30", rating.text);
    }

    /// <summary>
    /// Ten cells under one root, with only the first showing the "on" sprite.
    /// </summary>
    private static Image[] Bar(out ProgressBar bar)
    {
        Sprite on = new Sprite { name = "on" };
        Sprite off = new Sprite { name = "off" };
        GameObject root = new GameObject("bar");
        Image[] cells = new Image[10];
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = new GameObject("cell" + i).AddComponent<Image>();
            cells[i].transform.SetParent(root.transform);
            cells[i].sprite = i == 0 ? on : off;
        }
        bar = root.AddComponent<ProgressBar>();
        return cells;
    }

    private static int Lit(Image[] cells)
    {
        return cells.Count(c => c.sprite.name == "on");
    }

    [Fact]
    public void ProgressBarLightsCellsForProgressNeverBackAndRunsAMarquee()
    {
        Image[] cells = Bar(out ProgressBar bar);
        bar.Progress = 0.35f;
        EngineHost.Step();
        // 0.35 of ten cells lights 3, rounding down.
        Assert.Equal(3, Lit(cells));
        Assert.True(cells.Take(3).All(c => c.sprite.name == "on"));

        bar.Progress = 0.15f;
        EngineHost.Step();
        // Lowering progress to 0.15 still leaves 3 lit, so lit cells do not go back.
        Assert.Equal(3, Lit(cells));
        bar.Progress = 0.7f;
        EngineHost.Step();
        Assert.Equal(7, Lit(cells));

        bar.Marquee = true;
        EngineHost.RunFrames(6);
        // Under the marquee 4 cells are lit at a time, and six more frames change which ones.
        Assert.Equal(4, Lit(cells));
        // The second letter of each sprite name, 'n' or 'f', turns the cells into a pattern string
        // that can be compared.
        string before = string.Concat(cells.Select(c => c.sprite.name[1]));
        EngineHost.RunFrames(6);
        Assert.Equal(4, Lit(cells));
        Assert.NotEqual(before, string.Concat(cells.Select(c => c.sprite.name[1])));
    }

    [Fact]
    public void PrefabShowsAtThePointWhileEnabled()
    {
        GameObject assets = new GameObject("assets");
        // The prefab sits under an inactive parent, and the point starts inactive so the loader
        // runs its enable at SetActive(true).
        assets.SetActive(false);
        RectTransform prefab = new GameObject("badge").AddComponent<RectTransform>();
        prefab.SetParent(assets.transform);
        GameObject point = new GameObject("point");
        point.SetActive(false);
        point.transform.position = new Vector3(3f, 4f, 0f);
        LoadRectPrefubAtPoint loader = point.AddComponent<LoadRectPrefubAtPoint>();
        typeof(LoadRectPrefubAtPoint).GetField("_prefub", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loader, prefab);

        point.SetActive(true);
        // Enabling the point instantiates the prefab as its child at the point's position.
        Transform badge = point.transform.GetChild(0);
        Assert.Equal("badge(Clone)", badge.name);
        Assert.IsType<RectTransform>(badge);
        Assert.Equal(new Vector3(3f, 4f, 0f), badge.position);

        point.SetActive(false);
        // Disabling removes the clone, and the Step lets the destruction complete.
        EngineHost.Step();
        Assert.Equal(0, point.transform.childCount);
    }

    [Fact]
    public void CageRisesThreeMetresAfterTwoSeconds()
    {
        Make(out cageOpening cage, "cage");
        cage.transform.position = new Vector3(0f, 1f, 0f);
        // After 115 frames the cage has not moved. 600 more let it rise its 3 metres, with up to
        // 0.06 of overshoot allowed.
        EngineHost.RunFrames(115);
        Assert.Equal(1f, cage.transform.position.y);
        EngineHost.RunFrames(600);
        Assert.InRange(cage.transform.position.y - 1f, 3f, 3.06f);
    }

    [Fact]
    public void LoadingWindowShowsTheLoadingPrefab()
    {
        LoadingWindow.Show();
        // Show instantiates the loading prefab, found here by its clone name, and the clone
        // carries a Canvas.
        Assert.NotNull(GameObject.Find("loadingWindowPrefub(Clone)").GetComponent<Canvas>());
    }
}
