// Stand-in for Unity Analytics' UnityEngine.Analytics.Analytics (not Unity's code): CustomEvent
// records each event (its name and a copy of its data) in RecordedEvents and logs it; nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        InvalidData
    }

    public static class Analytics
    {
        // One recorded custom event (not Unity's type).
        public class RecordedEvent
        {
            public string name;
            public Dictionary<string, object> data;
        }

        // Host hook (not Unity's): every event CustomEvent received, oldest first; emptied by EngineHost.Reset.
        public static readonly List<RecordedEvent> RecordedEvents = new List<RecordedEvent>();

        static Analytics()
        {
            EngineHost.Resetting += () => RecordedEvents.Clear();
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            Dictionary<string, object> copy = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            RecordedEvents.Add(new RecordedEvent { name = customEventName, data = copy });
            Debug.Log("Analytics stand-in: " + customEventName + " {" + string.Join(", ", copy.Select(p => p.Key + "=" + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
