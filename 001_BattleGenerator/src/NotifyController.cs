/*
 * Schedules local notifications so they fire only while the app is in the background. It keeps an
 * in-memory list of pending (type, time) entries. Whenever the component is enabled or the app
 * regains focus, it cancels the OS notification for each listed type. When the app pauses, it
 * sends one for each entry still in the future and writes those times to PlayerPrefs under
 * "TimeNotify_<type>". The list is rebuilt from PlayerPrefs on the first cancel pass, which
 * OnEnable runs when the component is added. The static methods reach one shared instance,
 * creating a persistent GameObject if none exists yet.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NotifyController : MonoBehaviour {

    private List<AppNotification.RuntimeNotification> listNotification;

    private static NotifyController _instance;
    /// <summary>
    /// Set when InstanceController creates the object, so that object's own Start, which finds
    /// _instance already assigned, keeps it alive instead of treating it as a duplicate.
    /// </summary>
    private static bool isForceCreateInstance = false;

    private static NotifyController InstanceController {
        get {
            if (_instance == null) {
                GameObject go = new GameObject("NotificationController");
                _instance = go.AddComponent<NotifyController>();

                isForceCreateInstance = true;
            }
            return NotifyController._instance;
        }
    }

	/// <summary>
	/// The first component to start claims the singleton and survives scene loads; a scene-placed
	/// copy that starts after an instance exists is destroyed.
	/// </summary>
	void Start () {
        if (_instance == null) {
            _instance = this;

            DontDestroyOnLoad(this.gameObject);
        }
        else {
            if (isForceCreateInstance) {
                DontDestroyOnLoad(this.gameObject);
                isForceCreateInstance = false;
            }
            else {
                GameObject.Destroy(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Entries are cancelled only at the OS level and stay in the list, so the next pause sends
    /// them again with their remaining delay.
    /// </summary>
    private void DisableNotification() {

        // Builds the in-memory list from the times stored in PlayerPrefs once; later calls keep
        // what was set or cancelled since.
        if (listNotification == null) {
            LoadNotication();
        }

        foreach (AppNotification.RuntimeNotification notificaton in listNotification) {
            LocalNotification.CancelNotification((int)notificaton.TypeId);
        }
    }

    void OnEnable() {
        DisableNotification();
    }

    /// <summary>
    /// Adds one entry per authored text whose saved time is still ahead, so a type with three texts
    /// yields three entries with the same time. A missing key falls back to the current time, which
    /// is already past when compared, so that entry is dropped. Example: a delay of 3600 set at
    /// 12:00 is saved as 13:00; reopening at 12:30 restores it, but reopening at 13:30 does not.
    /// </summary>
    private void LoadNotication() {
        listNotification = new List<AppNotification.RuntimeNotification>();
        foreach (AppNotification.TextDataNotification dataNotification in AppNotification.Instance.Notifications) {
            DateTime notifyTime = DateTime.Parse(PlayerPrefs.GetString(string.Format("TimeNotify_{0}", dataNotification.Type), DateTime.Now.ToString()));

            if ((notifyTime - DateTime.Now).TotalSeconds < 0) {
                continue;
            }

            AppNotification.RuntimeNotification notification = new AppNotification.RuntimeNotification();
            notification.TypeId = dataNotification.Type;
            notification.DateTimeNotification = notifyTime;
            listNotification.Add(notification);
        }
    }

    /// <summary>
    /// Times are saved with ToString and read back with DateTime.Parse in LoadNotication. Past
    /// entries are not written, and their old keys are left in place; LoadNotication skips them
    /// because their time has passed.
    /// </summary>
    private void SaveNotication() {
        foreach (AppNotification.RuntimeNotification notify in listNotification) {

            if ((notify.DateTimeNotification - DateTime.Now).TotalSeconds < 0) {
                continue;
            }

            PlayerPrefs.SetString(string.Format("TimeNotify_{0}", notify.TypeId), notify.DateTimeNotification.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Regaining focus clears scheduled OS notifications so none appear while the player is in the
    /// app.
    /// </summary>
    void OnApplicationFocus(bool hasFocus) {
        if (hasFocus) {
            DisableNotification();
        }
    }

    /// <summary>
    /// Only the transition into pause schedules anything; resuming is handled by
    /// OnApplicationFocus.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            SendNotification();
        }
    }

    private void SendNotification() {
        foreach (AppNotification.RuntimeNotification notification in listNotification) {
            // The delay passed on is the remaining span, e.g. an entry due at 13:00 paused at
            // 12:15 fires in 45 minutes. The text is drawn with Random.Range, whose integer upper
            // bound is exclusive, giving an index from 0 to Count - 1.
            if ((notification.DateTimeNotification - DateTime.Now).TotalSeconds > 0) {
                List<AppNotification.TextDataNotification> listNotifyData = AppNotification.Instance.Notifications.FindAll(delegate (AppNotification.TextDataNotification notificationBase) {
                    return notificationBase.Type == notification.TypeId;
                }
                );
                AppNotification.TextDataNotification dataNotification = listNotifyData[UnityEngine.Random.Range(0, listNotifyData.Count)];

                LocalNotification.SendNotification((int)notification.TypeId, notification.DateTimeNotification - DateTime.Now,
                    XLocalization.Get(dataNotification.Title), XLocalization.Get(dataNotification.Text), new Color32(0xff, 0xff, 0xff, 255),
                    true, true, true, "app_icon", null, "default", new LocalNotification.Action[0]
                );
            }

        }

        // Persisting after scheduling lets the next launch rebuild the list even if the process
        // ends while paused.
        SaveNotication();
    }

    /// <summary>
    /// Delay is in seconds from now. Any pending entries of the same type are replaced. The new
    /// time reaches PlayerPrefs and the OS only at the next pause.
    /// </summary>
    public static void SetNotificationStatic(NotificationType notificationType, int delay) {
        NotifyController.InstanceController.SetNotification(notificationType, delay);
    }

    private void SetNotification(NotificationType notificationType, int delay) {
        CancelNotification(notificationType);

        AppNotification.RuntimeNotification notification = new AppNotification.RuntimeNotification();
        notification.TypeId = notificationType;
        notification.DateTimeNotification = DateTime.Now.AddSeconds(delay);
        listNotification.Add(notification);
    }

    public static void CancelNotificationStatic(NotificationType notificationType) {
        NotifyController.InstanceController.CancelNotification(notificationType);
    }

    /// <summary>
    /// Matches are collected first so listNotification is not changed while it is being enumerated.
    /// This clears only the list and the saved key; OS-level cancelling happens in
    /// DisableNotification.
    /// </summary>
    private void CancelNotification(NotificationType notificationType) {
        List<AppNotification.RuntimeNotification> list = listNotification.FindAll(delegate (AppNotification.RuntimeNotification notificationBase) {
            return notificationBase.TypeId == notificationType;
        }
        );

        foreach (AppNotification.RuntimeNotification notification in list) {
            listNotification.Remove(notification);
        }

        PlayerPrefs.DeleteKey(string.Format("TimeNotify_{0}", notificationType));
        PlayerPrefs.Save();
    }

    public static AppNotification.RuntimeNotification GetNotificationStatic(NotificationType notificationType) {
        return NotifyController.InstanceController.GetNotification(notificationType);
    }

    /// <summary>
    /// Returns the first entry of that type, or null when none is pending.
    /// </summary>
    private AppNotification.RuntimeNotification GetNotification(NotificationType notificationType) {
        return listNotification.Find(delegate (AppNotification.RuntimeNotification notificationBase) {
            return notificationBase.TypeId == notificationType;
        }
        );
    }

}
