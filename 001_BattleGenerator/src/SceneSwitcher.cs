/*
 * SwitchScene stores a target scene and reloads build index 0. That scene's Start begins loading
 * the target in the background and holds activation until cloud saving has finished and GdprReady
 * is set, showing a marquee until saving finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitcher : MonoBehaviour
{
    public ProgressBar LoadingProgress;
    public CloudSaverInitializer Saver;
    public bool GdprReady;

    private static Scene _sceneToSwitchTo = 0;

    public void Start()
    {
        // A target still at 0 means no SwitchScene call chose one, as at launch, so the first
        // scene depends on tutorial progress.
        if (_sceneToSwitchTo == 0)
        {
            MediatorUnityAnalytics.SendEvent("Start_Application", AnalyticEventOnBtnUp.dictionryForAnalityc);
            if (GameData.GetGameData().TutorialProgress > 0)
            {
                _sceneToSwitchTo = Scene.MainMenu;
            }
            else
            {
                _sceneToSwitchTo = Scene.TutorialArena;
            }
        }
        asyncLoad = SceneManager.LoadSceneAsync((int)_sceneToSwitchTo);
        asyncLoad.allowSceneActivation = false;
        LoadingProgress.Marquee = false;
    }

    AsyncOperation asyncLoad;
    void Update()
    {
        LoadingProgress.Marquee = !Saver.FinishedLoading;
        if (asyncLoad != null)
        {
            asyncLoad.allowSceneActivation = Saver.FinishedLoading && GdprReady;

            // Eases the bar toward the load progress by a capped fraction each frame. For example,
            // a 0.02 s frame gives 0.06, moving the bar 6% of the way to the target.
            var delta = Time.deltaTime * 3;
            if (delta > 1)
            {
                delta = 1;
            }
            LoadingProgress.Progress += (asyncLoad.progress - LoadingProgress.Progress) * delta;
        }
    }

    public static void SwitchScene(Scene scene)
    {
        _sceneToSwitchTo = scene;
        SceneManager.LoadScene(0);
    }
}
