/*
 * Drives a booted test game through sharing a score and through pausing, resuming and quitting. It
 * checks the text handed to EtceteraAndroid.lastShare and the reminders kept in
 * EtceteraAndroid.scheduledNotifications. The setup actions passed to TestGame.Boot register for
 * local notifications and schedule the next free gift, and those two conditions decide whether
 * leaving the app books a reminder.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SharingTests {
    const string AppLink = "\nhttp://app-link.example/valralin";

    /// <summary>
    /// Counts the reminders booked right now, so tests compare before and after a step instead of
    /// assuming nothing is booked at the start.
    /// </summary>
    static int pending {
        get { return EtceteraAndroid.scheduledNotifications.Count; }
    }

    [Fact]
    public void HighScoreShareBuildsItsTextAndLeavingTheAppReplacesTheGiftReminder() {
        TestGame.Boot(null, () => {
            LocalNotificationController.Register();
            FreeGiftController.ScheduleNext();
        });
        // One hop up (1 m), then down off the mountain: a new best.
        TestGame.RunUntil(() => {
            if (TestGame.goat.currentState == Character.State.Idle) {
                // The score is 0 only before the first hop, so the first tap climbs and every
                // later tap sends the goat over the edge.
                GamePlayer.Execute(Score.singleton.score == 0 ? "tap 300 1000" : "tap 300 100");
            }
            return TestGame.game.currentState == GameController.State.DeadHighScore;
        });
        TestGame.Click("HighScoreShareButton");
        // The share text names the death cause and the height in meters and ends with the app link
        // after a newline; the hashtag is matched loosely as \w+.
        Assert.Matches("^Got a new high score in #\\w+ before I died by Precipice at 1 meters!" + Regex.Escape(AppLink) + "$", EtceteraAndroid.lastShare);

        int before = pending;
        TestGame.Do("pause");
        Assert.Equal(before + 1, pending);
        // The newest reminder has the largest id, so Max picks the one this pause just booked.
        int id = EtceteraAndroid.scheduledNotifications.Keys.Max();
        // The delay pattern accepts anything from 3500 to 3599 seconds, so a little elapsed game
        // time does not break the match.
        Assert.Matches(@"^in 35\d\d s: " + Regex.Escape(LocalNotificationController.androidTitle) + " - Free coins available!$", EtceteraAndroid.scheduledNotifications[id]);

        TestGame.Do("resume");
        // Pausing again books a fresh reminder and drops the old id, so the count stays one above
        // the start instead of growing.
        TestGame.Do("pause");
        Assert.Equal(before + 1, pending);
        Assert.False(EtceteraAndroid.scheduledNotifications.ContainsKey(id));
    }

    [Fact]
    public void AScoreBelowTheBestSharesAsAGreatScore() {
        TestGame.Boot();
        Score.singleton.highScore = 10;
        Score.singleton.score = 8;
        OurSocialSharing.singleton.HighScoreSharePressed(new DeathInfo());
        Assert.Matches("^Got a great score in #\\w+: 8 meters!" + Regex.Escape(AppLink) + "$", EtceteraAndroid.lastShare);
    }

    [Fact]
    public void TheReminderIsOnlyForRegisteredPlayersWithAGiftToComeAndQuittingSchedulesItToo() {
        TestGame.Boot(null, () => FreeGiftController.ScheduleNext());
        int before = pending;
        TestGame.Do("pause");
        // The player is not yet registered, so pausing books nothing even though a gift is
        // scheduled.
        Assert.Equal(before, pending);

        LocalNotificationController.Register();
        // Quitting books the reminder just as pausing does.
        TestGame.Do("quit");
        Assert.Equal(before + 1, pending);

        // A gift ready now: the last reminder is cancelled and none is set.
        OfferKit.GiftDueNow();
        TestGame.Do("pause");
        Assert.Equal(before, pending);
    }
}
