// Stand-in for Unity's UnityEngine.Application (not Unity's code): paths, platform and device facts that a
// host or test may set, OpenURL and Quit recorded for the host (Quit writes PlayerPrefs, as Unity does on
// quitting); RuntimePlatform, SystemLanguage and NetworkReachability enums with the values the game names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        Android,
        WSAPlayerX86,
        WSAPlayerX64,
        WSAPlayerARM,
        tvOS
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        Portuguese,
        Russian,
        Spanish,
        Turkish,
        ChineseSimplified,
        ChineseTraditional,
        Unknown
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // Host side: what the game asked for.
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.standin.game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool isPlaying
        {
            get { return true; }
        }

        // UNITY_PERSISTENT_DATA_PATH, else a folder under the temp directory; created on first use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
        }

        // Host side: the app goes to the background / comes back (OnApplicationPause and OnApplicationFocus
        // on every live, enabled behaviour).
        public static void SetPausedForHost(bool paused)
        {
            World.Broadcast("OnApplicationFocus", !paused);
            World.Broadcast("OnApplicationPause", paused);
        }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
            platform = RuntimePlatform.Android;
            version = "1.0";
            identifier = "com.standin.game";
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
