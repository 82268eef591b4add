using System.Collections.Generic;

/// <summary>
/// The one place the game sends analytics events from; forwards them to Unity Analytics.
/// </summary>
public static class MediatorUnityAnalytics
{
    public static void SendEvent(string eventName, Dictionary<string, object> data)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
    }
}
