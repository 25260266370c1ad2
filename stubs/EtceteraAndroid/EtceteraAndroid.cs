// Stand-in for the EtceteraAndroid device plugin: records and logs the alerts, shares and local notifications the device would show.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid {
    /// <summary>"title: message [button]" of the last alert shown.</summary>
    public static string lastAlert;
    /// <summary>The text of the last native share sheet.</summary>
    public static string lastShare;
    /// <summary>Pending local notifications by id: "in N s: title - subtitle".</summary>
    public static readonly Dictionary<int, string> scheduledNotifications = new Dictionary<int, string>();
    private static int _lastNotificationId;

    public static void showAlert(string title, string message, string positiveButton) {
        lastAlert = title + ": " + message + " [" + positiveButton + "]";
        Debug.Log("EtceteraAndroid alert: " + lastAlert);
    }

    public static void shareWithNativeShareIntent(string text, string subject, string chooserText, string fileUri) {
        lastShare = text;
        Debug.Log("EtceteraAndroid share (" + subject + ", " + chooserText + ", " + fileUri + "): " + text);
    }

    /// <summary>Returns the new notification's id.</summary>
    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode) {
        int id = ++_lastNotificationId;
        scheduledNotifications[id] = "in " + secondsFromNow + " s: " + title + " - " + subtitle;
        Debug.Log("EtceteraAndroid notification " + id + " scheduled " + scheduledNotifications[id]);
        return id;
    }

    public static void cancelNotification(int notificationId) {
        scheduledNotifications.Remove(notificationId);
        Debug.Log("EtceteraAndroid notification " + notificationId + " cancelled");
    }
}
