/*
 * Keeps one pending local notification for the next free gift time. When the app is paused or
 * quits, it computes the next scheduled date and replaces any earlier notification, whose id is
 * stored in PlayerPrefs so it can be cancelled. Nothing is scheduled until Register has stored the
 * registration flag.
 */
using System;
using UnityEngine;

public class LocalNotificationController : MonoBehaviour {
    private void OnApplicationPause(bool pause) {
        if (pause == true) {
            ScheduleFreeGift();
        } else {
            ClearBadge();
        }
    }

    private void OnApplicationQuit() {
        ScheduleFreeGift();
    }

    private void Start() {
        ClearBadge();
    }

    private void ScheduleFreeGift() {
        Debug.Log("Scheduling Free Gift");
        DateTime nextScheduledDate = FreeGiftController.GetNextScheduledDate();
        Schedule(nextScheduledDate);
    }

    // Registering / IsRegistered
    public static void Register() {
        PlayerPrefs.SetInt("local_notif_registered", 1);
    }

    public static bool IsRegistered() {
        // Any stored value other than 0 counts as registered, and a missing key reads as 0.
        return PlayerPrefs.GetInt("local_notif_registered", 0) == 0 ? false : true;
    }

    public const string callToAction = "Get coins";
    public const string message = "Free coins available!";

    public static void Schedule(DateTime dateTime) {
        if (!IsRegistered()) {
            Debug.Log("SCHEDULING retunring false: not isRegistered");
            return;
        }

        // Truncated to whole seconds: a date 90.7 s ahead gives 90. A date already past gives 0 or
        // less, so the earlier notification is cancelled and none replaces it.
        int secondsUntil = (int)(dateTime - DateTime.Now).TotalSeconds;
        Debug.Log("SCHEDULING secondsUntil: " + secondsUntil);

        if (PlayerPrefs.HasKey("android_notification_id")) {
            int prevAndroidNotificationId = PlayerPrefs.GetInt("android_notification_id");
            EtceteraAndroid.cancelNotification(prevAndroidNotificationId);
        }

        if (secondsUntil > 0) {
            Debug.Log("SCHEDULING LOCAL NOTIF, seconds until: " + secondsUntil + ", message: " + message);
            int newAndroidNotificationId = EtceteraAndroid.scheduleNotification(secondsUntil, androidTitle, message, callToAction, null, "notification_icon", null, -1);
            PlayerPrefs.SetInt("android_notification_id", newAndroidNotificationId);
            ScheduleAndroidBadge();
        }
    }

    public const string androidTitle = "Mountain Goat Mountain";
    public const string androidSubtitle = "Free coins available!";

    public static void ClearBadge() {
       
    }

    public static void ScheduleAndroidBadge() {
       
    }
}
