// Stand-in for the Mixpanel analytics SDK: keeps every event it is sent, with the super properties merged in, and logs it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Mixpanel {
    public static string Token;
    public static string DistinctID;
    public static Dictionary<string, object> SuperProperties = new Dictionary<string, object>();

    /// <summary>Each event sent, in order: its name and its properties (an event's own win over super properties).</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, object>>> sentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public static void SendEvent(string eventName) {
        SendEvent(eventName, null);
    }

    public static void SendEvent(string eventName, IDictionary<string, object> properties) {
        Dictionary<string, object> merged = new Dictionary<string, object>(SuperProperties);
        if (properties != null) {
            foreach (KeyValuePair<string, object> property in properties) {
                merged[property.Key] = property.Value;
            }
        }
        sentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, merged));
        Debug.Log("Mixpanel " + eventName + " (" + DistinctID + "): " + string.Join(", ", merged.Select(p => p.Key + "=" + p.Value)));
    }
}
