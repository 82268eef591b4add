// Stand-in for the Android local-notification plug-in's LocalNotification class (not its code),
// written from NotifyController: nothing is shown by an operating system; each scheduled
// notification is recorded by id in Scheduled (the same id replaces the old one) and
// CancelNotification removes it. Cleared on EngineHost.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    // A button on a notification; the game never gives any.
    public class Action
    {
    }

    public class Notification
    {
        public int Id;
        public DateTime FireTime;
        public string Title;
        public string Message;
        public Color32 BgColor;
        public bool Sound;
        public bool Vibrate;
        public bool Lights;
        public string BigIcon;
        public string SoundName;
        public string Channel;
        public Action[] Actions;
    }

    // Host/test view: the notifications waiting to be shown, by id.
    public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

    static LocalNotification()
    {
        EngineHost.Resetting += () => Scheduled.Clear();
    }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        Scheduled[id] = new Notification
        {
            Id = id,
            FireTime = DateTime.Now + delay,
            Title = title,
            Message = message,
            BgColor = bgColor,
            Sound = sound,
            Vibrate = vibrate,
            Lights = lights,
            BigIcon = bigIcon,
            SoundName = soundName,
            Channel = channel,
            Actions = actions,
        };
    }

    public static void CancelNotification(int id)
    {
        Scheduled.Remove(id);
    }
}
