using System;
using UnityEngine;

/// <summary>
/// Free gift timing and rewards, kept in PlayerPrefs. The first gift is ready at once; each opened
/// gift schedules the next one further away (1, 3, then every 6 hours).
/// </summary>
public static class FreeGiftController {

    private const string GIFT_COUNT_KEY = "free_gift_count";
    private const string NEXT_DATE_KEY = "free_gift_next_date";
    private const string LAST_INTERVAL_KEY = "free_gift_last_interval";

    // The first gift pays for one crate (GachaScreen.coinCostPerGacha); later gifts are smaller.
    private const int FIRST_REWARD = 100;
    private const int REWARD = 50;

    // Wait after the first, second and every later gift.
    private static readonly int[] intervalHours = { 1, 3, 6 };

    public static int GetReward() {
        return GetGiftCount() == 0 ? FIRST_REWARD : REWARD;
    }

    /// <summary>
    /// Counts the gift just opened and sets the date of the next one; the date is stored in UTC
    /// ticks so a time zone change doesn't move it.
    /// </summary>
    public static void ScheduleNext() {
        int count = GetGiftCount();
        int hours = intervalHours[Mathf.Min(count, intervalHours.Length - 1)];

        PlayerPrefs.SetInt(GIFT_COUNT_KEY, count + 1);
        PlayerPrefs.SetInt(LAST_INTERVAL_KEY, hours * 3600);
        PlayerPrefs.SetString(NEXT_DATE_KEY, DateTime.UtcNow.AddHours(hours).Ticks.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Gifts opened so far.
    /// </summary>
    public static int GetGiftCount() {
        return PlayerPrefs.GetInt(GIFT_COUNT_KEY, 0);
    }

    /// <summary>
    /// The wait set by the last ScheduleNext; zero before the first gift.
    /// </summary>
    public static TimeSpan GetLastTimeSpan() {
        return TimeSpan.FromSeconds(PlayerPrefs.GetInt(LAST_INTERVAL_KEY, 0));
    }

    /// <summary>
    /// Local time, as LocalNotificationController compares it with DateTime.Now; before any gift
    /// has been scheduled it is now.
    /// </summary>
    public static DateTime GetNextScheduledDate() {
        if (!PlayerPrefs.HasKey(NEXT_DATE_KEY)) {
            return DateTime.Now;
        }
        return new DateTime(long.Parse(PlayerPrefs.GetString(NEXT_DATE_KEY)), DateTimeKind.Utc).ToLocalTime();
    }

    public static bool IsGiftReady() {
        // The date is read first, so with none stored (now) the later clock reading is past it.
        DateTime nextScheduledDate = GetNextScheduledDate();
        return DateTime.Now >= nextScheduledDate;
    }

    /// <summary>
    /// Time left until the next gift as hours:minutes:seconds, e.g. "2:59:59".
    /// </summary>
    public static string GetRemainingTimeString() {
        TimeSpan remaining = GetNextScheduledDate() - DateTime.Now;
        return string.Format("{0}:{1:00}:{2:00}", (int)remaining.TotalHours, remaining.Minutes, remaining.Seconds);
    }
}
