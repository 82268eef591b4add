using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: creates the loader scene's objects, runs frames until the scene switch, quits as the app
// does and prints what happened. The geo-IP service is the local stand-in, answering the country given
// as the argument.
public static class Program
{
    public static int Main(string[] args)
    {
        string country = args.Length > 0 ? args[0] : "US";
        using (GeoIpStandInServer geo = new GeoIpStandInServer(country))
        {
            geo.Start();
            geo.UseAsDefaultProxy();

            int tutorialProgress = GameData.GetGameData().TutorialProgress;
            Console.WriteLine("Saved TutorialProgress: " + tutorialProgress);

            SceneSwitcher switcher = LoaderScene.Build();
            GdprDialog gdpr = UnityEngine.Object.FindObjectOfType<GdprDialog>();
            int frames = 0;
            while (SceneManager.GetActiveScene().buildIndex == 0 && frames < 600)
            {
                // Frames come at 60 a second, as on a device, while the geo lookup runs beside them.
                EngineHost.Step();
                System.Threading.Thread.Sleep(16);
                frames++;
                if (gdpr.Dialog.activeSelf)
                {
                    Console.WriteLine("The GDPR dialog is shown (EU country or failed lookup); the player presses Accept.");
                    gdpr.Dialog.SetActive(false);
                    gdpr.Accept();
                }
            }
            // Unity writes PlayerPrefs when the app quits, so the next start keeps the answers.
            Application.Quit();
            Console.WriteLine("Country answered: " + country + "; GdprState: " + (GdprState)PlayerPrefs.GetInt("GdprState"));
            int loaded = SceneManager.GetActiveScene().buildIndex;
            if (loaded == 0)
            {
                Console.WriteLine("No scene switch after " + frames + " frames.");
                return 1;
            }
            Console.WriteLine("Progress bar at " + switcher.LoadingProgress.Progress.ToString("0.00") + " after " + frames + " frames.");
            Console.WriteLine("Loaded scene " + loaded + " (" + (Scene)loaded + "): "
                + (tutorialProgress > 0 ? "the tutorial is done, so the main menu." : "a first run, so the tutorial arena."));
            return 0;
        }
    }
}
