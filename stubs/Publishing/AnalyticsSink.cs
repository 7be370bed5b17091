// Stand-in for the Flurry analytics service: prints each event and keeps it for a test to read.
using System;
using System.Collections.Generic;

namespace TabTale.Publishing
{
    public static class AnalyticsSink
    {
        // Entries: "name", "name k=v k=v", either + " [timed]", and "end name".
        public static List<string> Events = new List<string>();

        public static void LogEvent(string name, Dictionary<string, string> parameters = null, bool timed = false)
        {
            string lEntry = name;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> lPair in parameters)
                {
                    lEntry += " " + lPair.Key + "=" + lPair.Value;
                }
            }
            Add(timed ? lEntry + " [timed]" : lEntry);
        }

        public static void EndTimedEvent(string name)
        {
            Add("end " + name);
        }

        public static void Clear()
        {
            Events.Clear();
        }

        private static void Add(string pEntry)
        {
            Events.Add(pEntry);
            Console.WriteLine("Analytics: " + pEntry);
        }
    }
}
