using UnityEngine;
using UnityEngine.UI;

// The loader scene's objects as the scene holds them (there are no scene files here): the engine's
// part of the start, shared by the example and the tests.
public static class LoaderScene
{
    public static SceneSwitcher Build()
    {
        CloudSaverInitializer saver = new GameObject("CloudSaver").AddComponent<CloudSaverInitializer>();

        ProgressBar bar = new GameObject("ProgressBar").AddComponent<ProgressBar>();
        for (int i = 0; i < 10; i++)
        {
            Image cell = new GameObject("Cell" + i).AddComponent<Image>();
            cell.sprite = new Sprite { name = i == 0 ? "CellOn" : "CellOff" };
            cell.transform.SetParent(bar.transform);
        }

        SceneSwitcher switcher = new GameObject("SceneSwitcher").AddComponent<SceneSwitcher>();
        switcher.LoadingProgress = bar;
        switcher.Saver = saver;

        GameObject gdprObject = new GameObject("Gdpr");
        gdprObject.AddComponent<GeoCountry>().enabled = false;
        GdprDialog gdpr = gdprObject.AddComponent<GdprDialog>();
        gdpr.Switcher = switcher;
        gdpr.Dialog = new GameObject("GdprWindow");
        gdpr.Dialog.SetActive(false);

        PlayFabLogin login = new GameObject("PlayFabLogin").AddComponent<PlayFabLogin>();
        login.CurrentCloudSaverInitializer = saver;

        new GameObject("AdsManager").AddComponent<AdsManager>();
        return switcher;
    }
}
