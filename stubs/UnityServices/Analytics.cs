// Stand-in for Unity Analytics (Unity.Services.Analytics, UnityEngine.Analytics): events recorded, printed to stderr on Flush.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Unity.Services.Analytics
{
    public abstract class Event
    {
        internal readonly JObject json;

        protected Event(string name)
        {
            json = new JObject { ["eventName"] = name, ["eventParams"] = new JObject() };
        }

        protected void SetParameter(string name, object value) => json["eventParams"][name] = JToken.FromObject(value);
    }

    public class AnalyticsService
    {
        public static AnalyticsService Instance { get; } = new AnalyticsService();
        readonly List<string> buffered = new List<string>();

        public void RecordEvent(Event e)
        {
            var json = (JObject)e.json.DeepClone();
            json["userID"] = UnityEngine.Analytics.AnalyticsSessionInfo.customUserId;
            json["eventTimestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            buffered.Add(json.ToString(Newtonsoft.Json.Formatting.None));
        }

        public void Flush()
        {
            // Nothing is sent over the network, whereas Unity's Flush uploads the buffered events
            // to the Analytics service.
            foreach (var line in buffered) Console.Error.WriteLine("[Analytics] " + line);
            buffered.Clear();
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsSessionInfo
    {
        public static string customUserId { get; set; }
    }
}
