// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): telemetry is only recorded in Calls, never sent or printed.
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> Calls = new List<string>();

        public static void Start()
        {
            Calls.Add("Start");
        }
    }

    public static class GA
    {
        public static void StartLevel(string level)
        {
            Analytics.Calls.Add("StartLevel " + level);
        }

        public static void FinishLevel(string level)
        {
            Analytics.Calls.Add("FinishLevel " + level);
        }

        public static void FailLevel(string level)
        {
            Analytics.Calls.Add("FailLevel " + level);
        }

        public static void Event(string eventId)
        {
            Analytics.Calls.Add("Event " + eventId);
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            Analytics.Calls.Add("Event " + eventId + " " + string.Join(",", attributes));
        }
    }
}
