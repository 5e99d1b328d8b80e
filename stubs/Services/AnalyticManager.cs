// Stands in for the analytics SDKs: every event, user property and dimension is logged and recorded; bucketed values as their bucket.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public enum AnalyticPlatform { All }

    public class AnalyticRecord
    {
        public string Kind;
        public string Name;
        public string Value;
        public Dictionary<string, object> Parameters;

        public override string ToString()
        {
            string p = Parameters == null ? "" : " {" + string.Join(", ", Parameters.Select(kv => kv.Key + "=" + Format(kv.Value))) + "}";
            return $"{Kind}{(Name == null ? "" : " " + Name)}{p}{(Value == null ? "" : " = " + Value)}";
        }

        internal static string Format(object value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class AnalyticManager
    {
        public const string Event = "Event", UserProperty = "UserProperty", Dimension = "Dimension", Dimension02 = "Dimension02";
        public readonly List<AnalyticRecord> Records = new List<AnalyticRecord>();

        public void SendEvent(string eventName, AnalyticPlatform platform) => Record(Event, eventName, null, null);
        public void SendEvent(string eventName, float value) => Record(Event, eventName, AnalyticRecord.Format(value), null);
        public void SendEvent(string eventName, Dictionary<string, object> parameters) => Record(Event, eventName, null, parameters);
        public void SendEvent(string eventName, Dictionary<string, object> parameters, float value) => Record(Event, eventName, AnalyticRecord.Format(value), parameters);
        public void SetUserProperty(string name, string value) => Record(UserProperty, name, value, null);

        public void SetUserProperty(string name, int value, List<int> buckets)
        {
            var below = buckets.Where(b => b <= value).ToList();
            Record(UserProperty, name, AnalyticRecord.Format(below.Count > 0 ? below.Max() : buckets.Min()), null);
        }

        public void SetCustomDimension(string name, int value, Dictionary<string, int> dimension) => Record(Dimension, name, Bucket(value, dimension), null);
        public void SetCustomDimension02(int value, Dictionary<string, int> dimension) => Record(Dimension02, null, Bucket(value, dimension), null);

        public void Clear() => Records.Clear();

        private static string Bucket(int value, Dictionary<string, int> dimension)
        {
            var ordered = dimension.OrderBy(kv => kv.Value).ToList();
            var below = ordered.Where(kv => kv.Value <= value).ToList();
            return below.Count > 0 ? below[below.Count - 1].Key : ordered[0].Key;
        }

        private void Record(string kind, string name, string value, Dictionary<string, object> parameters)
        {
            var record = new AnalyticRecord { Kind = kind, Name = name, Value = value, Parameters = parameters == null ? null : new Dictionary<string, object>(parameters) };
            Records.Add(record);
            Debug.Log("Analytics: " + record);
        }
    }
}
