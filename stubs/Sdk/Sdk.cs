// Stand-ins for the analytics service (Umeng) and the crash reporter (Bugly): services outside
// this project. Each records what it was handed, where a host or test can read it.
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void Event(string eventId) { Events.Add(eventId); }

        public static void Event(string eventId, string label) { Events.Add(eventId + ":" + label); }
    }
}

public static class BuglyAgent
{
    public static int EnableCount { get; private set; }

    public static void EnableExceptionHandler() { EnableCount++; }
}
