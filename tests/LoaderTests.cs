using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DZ_RPG_Engine;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Loader scene: GDPR dialog with the geo lookup (J2), cloud save (J4), language (J7).
public class LoaderTests : GameTest
{
    private readonly GeoIpStandInServer _geo = new GeoIpStandInServer(null);

    public LoaderTests()
    {
        _geo.Start();
        _geo.UseAsDefaultProxy();
    }

    public override void Dispose()
    {
        _geo.Dispose();
        base.Dispose();
    }

    // The loader scene's GDPR part: the switcher (only its GdprReady flag matters here), the
    // dialog object with GeoCountry (disabled until GdprDialog.Start enables it) and the dialog panel.
    private static GdprDialog MakeGdpr(out SceneSwitcher switcher)
    {
        GameObject switcherObject = Make(out switcher, "SceneSwitcher");
        switcher.enabled = false;
        GameObject go = Make(out GdprDialog gdpr, "Gdpr");
        go.AddComponent<GeoCountry>().enabled = false;
        gdpr.Switcher = switcher;
        gdpr.Dialog = new GameObject("Dialog");
        gdpr.Dialog.SetActive(false);
        Button accept = gdpr.Dialog.AddComponent<Button>();
        accept.onClick.AddListener(gdpr.Accept);
        return gdpr;
    }

    private static GdprState SavedGdpr => (GdprState)PlayerPrefs.GetInt("GdprState");

    [Fact]
    public void GdprDialogAsksInTheEuAndAcceptUnblocksTheLoader()
    {
        _geo.CountryCode = "DE";
        GdprDialog gdpr = MakeGdpr(out SceneSwitcher switcher);
        EngineHost.RunFrames(2);

        Assert.True(gdpr.Dialog.activeSelf);
        Assert.False(switcher.GdprReady);
        Assert.Equal(1, _geo.RequestCount);

        gdpr.Dialog.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(GdprState.Accepted, SavedGdpr);
        Assert.True(switcher.GdprReady);
    }

    [Theory]
    [InlineData(GdprState.NotChecked, "US", true, GdprState.NotEuCountry)]
    [InlineData(GdprState.NotChecked, "FR", false, GdprState.Rejected)]
    [InlineData(GdprState.NotChecked, null, false, GdprState.Rejected)]
    [InlineData(GdprState.Rejected, "GB", false, GdprState.Rejected)]
    [InlineData(GdprState.Rejected, "JP", true, GdprState.NotEuCountry)]
    [InlineData(GdprState.Accepted, "IT", true, GdprState.Accepted)]
    [InlineData(GdprState.NotEuCountry, null, true, GdprState.Accepted)]
    [InlineData(GdprState.Accepted, "de", true, GdprState.NotEuCountry)]
    public void GdprStateFollowsTheSavedStateAndTheGeoAnswer(GdprState saved, string country, bool ready, GdprState after)
    {
        PlayerPrefs.SetInt("GdprState", (int)saved);
        _geo.CountryCode = country;
        GdprDialog gdpr = MakeGdpr(out SceneSwitcher switcher);
        EngineHost.RunFrames(2);

        Assert.Equal(ready, switcher.GdprReady);
        Assert.Equal(!ready, gdpr.Dialog.activeSelf);
        Assert.Equal(after, SavedGdpr);
    }

    [Fact]
    public void GdprWithoutNetworkAsksNothingAndShowsTheDialog()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        _geo.CountryCode = "US";
        GdprDialog gdpr = MakeGdpr(out SceneSwitcher switcher);
        EngineHost.RunFrames(2);

        Assert.Equal(0, _geo.RequestCount);
        Assert.True(gdpr.Dialog.activeSelf);
        Assert.Equal(GdprState.Rejected, SavedGdpr);
    }

    [Fact]
    public void GdprWithdrawHidesOutsideTheEuAndWithdrawGoesBackThroughTheLoader()
    {
        PlayerPrefs.SetInt("GdprState", (int)GdprState.NotEuCountry);
        Make(out GdprWithdraw outside);
        outside.HideIfNotGdpr = new[] { new GameObject("WithdrawButton") };
        EngineHost.Step();
        Assert.False(outside.HideIfNotGdpr[0].activeSelf);

        PlayerPrefs.SetInt("GdprState", (int)GdprState.Accepted);
        Make(out GdprWithdraw inside);
        inside.HideIfNotGdpr = new[] { new GameObject("WithdrawButton") };
        EngineHost.Step();
        Assert.True(inside.HideIfNotGdpr[0].activeSelf);

        inside.OpenPrivacyPolicy();
        Assert.Single(Application.OpenedUrls);
        inside.Withdraw();
        EngineHost.Step();
        Assert.Equal(GdprState.Rejected, SavedGdpr);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        FieldInfo next = typeof(SceneSwitcher).GetField("_sceneToSwitchTo", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.Equal(Scene.MainMenu, next.GetValue(null));
        next.SetValue(null, (Scene)0);
    }
}
