// Stands in for UnityEngine.Analytics: an event is only logged.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string name, IDictionary<string, object> data = null)
        {
            string args = "";
            if (data != null) foreach (var p in data) args += " " + p.Key + "=" + p.Value;
            Debug.Log("Analytics event: " + name + args);
        }
    }
}
