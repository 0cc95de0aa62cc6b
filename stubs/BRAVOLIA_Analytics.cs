// Stand-in for the analytics service: LogEvent writes the event and its key/value pairs to the log.
using System.Text;
using UnityEngine;

public static class BRAVOLIA_Analytics {

    public static void LogEvent(string name, params object[] pairs) {
        var line = new StringBuilder("analytics: " + name);
        for (var i = 0; i + 1 < pairs.Length; i += 2) {
            line.Append(" " + pairs[i] + "=" + pairs[i + 1]);
        }
        Debug.Log(line);
    }
}
