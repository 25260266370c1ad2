// Stand-in for the Crittercism crash reporter (Critter): keeps and logs the breadcrumbs and the user name a crash report would carry.
using System.Collections.Generic;
using UnityEngine;

public static class Critter {
    /// <summary>The most recent breadcrumbs, oldest first; like the service, it keeps the last 100.</summary>
    public static readonly List<string> breadcrumbs = new List<string>();
    public static string username;

    public static void LeaveBreadcrumb(string breadcrumb) {
        breadcrumbs.Add(breadcrumb);
        if (breadcrumbs.Count > 100) {
            breadcrumbs.RemoveAt(0);
        }
        Debug.Log("Crittercism breadcrumb: " + breadcrumb);
    }

    public static void SetUsername(string name) {
        username = name;
        Debug.Log("Crittercism username: " + name);
    }
}
