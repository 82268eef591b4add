/*
 * Project-wide settings asset, loaded lazily from a Resources asset named AppInfo. A blank
 * in-memory instance is used when that asset is missing. Besides serialized store links and the
 * default language, it wraps player name, rating, and music and sound volumes as PlayerPrefs
 * entries with defaults. It also holds a pause flag that sets Time.timeScale.
 */
#undef UNITY_IAP_USING
using UnityEngine;

using OSConst  = System.OperatingSystem;
using System;
using UnityEngine.Purchasing;

namespace PrilaVo
{
    public class AppInfo : ScriptableObject
    {
        #region Constants

        public string FacebookPublicUrl = "https://www.facebook.com/sampleappstudio";
        private const string AppInfoSettingPath = "Resources";
        private const string AppInfoSettingsAssetName = "AppInfo";
        private const string AppInfoSettingsAssetExtension = ".asset";

        #endregion

        #region Fields

        public string AndroidAppUrl = string.Empty;
        public string AndroidAccountUrl = string.Empty;
        public string IOSAppUrl = string.Empty;
        public string IOSAccountUrl = string.Empty;
        public string MacOSAccountUrl = string.Empty;
        public string MacOSAppUrl = string.Empty;
        /// <summary>
        /// Read by Languages.Init; None there means the device language decides.
        /// </summary>
        public LANGUAGE DefaultLanguage;

        public bool proVersion;
        public string[] sharingKeywords;
        public string[] notifications;

        private bool pause = false;
        private static AppInfo instance;
        #endregion

        #region Properties
        public string AccountUrl
        {
            get
            {
                return AndroidAccountUrl;
            }
        }

        public string AppUrl
        {
            get
            {
                return AndroidAppUrl;
            }
        }

        /// <summary>
        /// Player user name
        /// </summary>
        public string PlayerName
        {
            get
            {
                // Persists through PlayerPrefs under a fixed key; until set, it reads "New
                // Player".
                return PlayerPrefs.GetString("AppPlayerName", "New Player");
            }

            set
            {
                PlayerPrefs.SetString("AppPlayerName", value);
            }
        }

        /// <summary>
        /// Player rating, 0 = default
        /// </summary>
        public int Rating
        {
            get
            {
                // An unset rating reads as 0.
                return PlayerPrefs.GetInt("AppRating", 0);
            }
            set
            {
                PlayerPrefs.SetInt("AppRating", value);
            }
        }

        /// <summary>
        /// Background music volume
        /// </summary>
        public float MusicVolume
        {
            get
            {
                // Volumes read as 1 until set.
                return PlayerPrefs.GetFloat("AppMusicVolume", 1f);
            }
            set
            {
                PlayerPrefs.SetFloat("AppMusicVolume", value);
            }
        }

        /// <summary>
        /// Sound effects volume
        /// </summary>
        public float SoundVolume
        {
            get
            {
                return PlayerPrefs.GetFloat("AppSoundVolume", 1f);
            }
            set
            {
                PlayerPrefs.SetFloat("AppSoundVolume", value);
            }
        }

        /// <summary>
        /// Pause game
        /// </summary>
        public bool Pause
        {
            get
            {
                return pause;
            }

            set
            {
                // Pausing sets timeScale to 0, which stops scaled time. Unpausing sets it to 1
                // rather than any earlier value, so a scale of 0.5 becomes 1 after a pause and
                // resume.
                Time.timeScale = value ? 0 : 1;
                pause = value;
            }
        }
        #endregion

        /// <summary>
        /// Member order sets the values: None 0, English 1 through Portuguese 6. ToString gives the
        /// member name that Languages compares against its list.
        /// </summary>
        public enum LANGUAGE
        {
                None=0, 
                English, 
                Russian,
                Spanish,
                Chinese,
                Turkish,
                Portuguese
        }

        public static AppInfo Instance
        {
            get
            {
                // The first access caches the result. When no asset is found, the fresh default
                // instance is cached as well, so the load is not retried.
                if (instance == null)
                {
                    instance = Resources.Load<AppInfo>(AppInfoSettingsAssetName);

                    if (instance == null)
                    {
                        instance = CreateInstance<AppInfo>();
                    }
                }

                return instance;
            }
        }
    }
}
