// Stand-in for the Flurry analytics plug-in (namespace Analytics): it keeps the events it logs,
// and refuses an event before a session has started.
using System.Collections.Generic;

namespace Analytics
{
    public enum EventRecordStatus
    {
        Failed,
        Recorded
    }

    public class Flurry
    {
        public static readonly Flurry Instance = new Flurry();

        public bool sessionStarted { get; private set; }

        public readonly List<(string name, Dictionary<string, string> parameters)> events = new List<(string, Dictionary<string, string>)>();

        public void StartSession(string androidApiKey, string iosApiKey) { sessionStarted = true; }

        public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            if (!sessionStarted)
            {
                return EventRecordStatus.Failed;
            }
            events.Add((eventName, new Dictionary<string, string>(parameters)));
            return EventRecordStatus.Recorded;
        }
    }

    public static class FlurryAndroid
    {
        public static void SetLogEnabled(bool enabled)
        {
        }
    }
}
