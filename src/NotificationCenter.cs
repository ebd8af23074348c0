/*
 * A process-wide publish/subscribe registry. Callbacks are listed per notification name, and
 * postNotification calls each one under that name with the sender.
 */
using System.Collections.Generic;

public class NotificationCenter
{
    public delegate void callback(UnityEngine.Object sender);

    private static NotificationCenter instance = null;
    private Dictionary<string, List<callback>> callbacks = new Dictionary<string, List<callback>>();

    public static NotificationCenter getI
    {
        get
        {
            if (instance == null)
            {
                instance = new NotificationCenter();
            }
            return instance;
        }
    }

    public void addCallback(string pName, callback pCallback)
    {
        if (!callbacks.ContainsKey(pName))
        {
            callbacks[pName] = new List<callback>();
        }
        // Duplicates are allowed, and each add means one more call per post.
        callbacks[pName].Add(pCallback);
    }

    public void removeCallback(string pName, callback pCallback)
    {
        if (callbacks.ContainsKey(pName))
        {
            // List.Remove takes out only the first matching entry, so a callback added twice stays
            // once.
            callbacks[pName].Remove(pCallback);
        }
    }

    public void postNotification(string pName, UnityEngine.Object sender)
    {
        if (!callbacks.ContainsKey(pName))
        {
            return;
        }
        // A callback may add or remove callbacks (or destroy its object) while the post runs:
        // walk a copy and skip those removed meanwhile.
        List<callback> list = callbacks[pName];
        foreach (var element in list.ToArray())
        {
            // Callbacks added during this post are not in the copy and wait for the next post.
            if (list.Contains(element))
            {
                element(sender);
            }
        }
    }
}
