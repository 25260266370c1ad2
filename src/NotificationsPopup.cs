using System;
using UnityEngine.UI;

/// <summary>
/// Asks the player to register for the free-gift reminder, showing the wait until the next gift.
/// </summary>
public class NotificationsPopup : YesNoPopup {

    public Text timeSpanLabel;

    /// <summary>
    /// Whole hours, e.g. "Next free gift in 3 hours"; a wait under an hour is shown in minutes.
    /// </summary>
    public void SetTimeSpan(TimeSpan timeSpan) {
        int hours = (int)timeSpan.TotalHours;
        int minutes = (int)timeSpan.TotalMinutes;
        string wait;
        if (hours > 0) {
            wait = hours + (hours == 1 ? " hour" : " hours");
        }
        else {
            wait = minutes + (minutes == 1 ? " minute" : " minutes");
        }
        timeSpanLabel.text = "Next free gift in " + wait;
    }
}
