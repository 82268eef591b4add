/*
 * Holds an editor-authored list of notification texts (title, text and type) and gives the rest of
 * the game one shared copy through a lazily loaded singleton. NotifyController reads this list to
 * decide which types have saved times and which strings to show. It tracks actual scheduled times
 * in RuntimeNotification objects rather than in the asset.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppNotification : ScriptableObject {
    private const string BaseAssetPath = "Assets/PrilaVo/AppNotification";
    private const string AppNotificationSettingPath = "Resources";
    private const string AppNotificationSettingsAssetName = "AppNotification";
    private const string AppNotificationSettingsAssetExtension = ".asset";

    /// <summary>
    /// One authored entry; several entries may share a Type, and NotifyController picks one of them
    /// at random each time it schedules that type.
    /// </summary>
    [System.Serializable]
    public class TextDataNotification {

        [SerializeField]
        private string _Title = "Title";

        [SerializeField]
        private string _Text = "Text";

        [SerializeField]
        private NotificationType _Type = NotificationType.adsInApp;

        public string Title {
            get {
                return _Title;
            }
        }

        public string Text {
            get {
                return _Text;
            }
        }

        public NotificationType Type {
            get {
                return _Type;
            }
        }
    }


    [SerializeField]
    private List<TextDataNotification> _Notifications;

    public List<TextDataNotification> Notifications {
        get {
            return _Notifications;
        }
        set {
            _Notifications = value;
        }
    }

    private static AppNotification instance;

    /// <summary>
    /// Loaded once and cached. Resources.Load looks for an asset named AppNotification in any
    /// Resources folder; if none exists, a fresh in-memory instance is returned so callers still
    /// get an object, but it is not stored as an asset.
    /// </summary>
    public static AppNotification Instance {
        get {
            if (instance == null) {
                instance = Resources.Load<AppNotification>(AppNotificationSettingsAssetName);
                if (instance == null) {
                    instance = CreateInstance<AppNotification>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Pairs a notification type with the absolute local time it should fire; NotifyController
    /// keeps these in memory and persists only the time, keyed by type, in PlayerPrefs.
    /// </summary>
    [System.Serializable]
    public class RuntimeNotification {
        private System.DateTime _dateTimeNotification;

        public System.DateTime DateTimeNotification {
            get {
                return _dateTimeNotification;
            }

            set {
                _dateTimeNotification = value;
            }
        }


        private NotificationType _TypeID = NotificationType.adsInApp;

        public NotificationType TypeId {
            get {
                return _TypeID;
            }

            set {
                _TypeID = value;
            }
        }
    }
}
