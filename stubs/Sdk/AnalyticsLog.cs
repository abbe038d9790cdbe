// Stand-in for the analytics servers the game reports to (Kongregate analytics, Crittercism): each call they are given
// is one line appended to analytics.log in the data folder, so a run's events can be read.
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Sdk
{
    internal static class AnalyticsLog
    {
        // One line: the service, the call and what it was given, as JSON.
        internal static void Append(string service, string call, params object[] given)
        {
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "analytics.log"),
                service + " " + call + " " + JsonConvert.SerializeObject(given) + "\n");
        }
    }
}
