using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Helpers shared by the offer and gacha tests.</summary>
static class OfferKit {
    /// <summary>Play from the post-game buttons, then die again.</summary>
    public static void PlayAndDie() {
        TestGame.Click("PlayButton");
        TestGame.RunUntil(() => TestGame.game.currentState == GameController.State.Waiting);
        TestGame.DieAndReachPostGame();
    }

    /// <summary>Waits for a run set up with the item's goat after a screen or offer switched goats.</summary>
    public static void ReachWaitingWearing(ItemData item, bool wearing = true) {
        TestGame.RunUntil(() => Wears(item) == wearing && AppStates.singleton.currentState == AppStates.State.Gameplay
            && TestGame.game.currentState == GameController.State.Waiting);
    }

    /// <summary>The game's goat wears the item's skin, or its hat when it has no skin.</summary>
    public static bool Wears(ItemData item) {
        string look = Resources.Load(string.IsNullOrEmpty(item.skinPrefab) ? item.prefab : item.skinPrefab).name;
        return TestGame.goat.GetComponentsInChildren<Transform>().Any(part => part.name.StartsWith(look));
    }

    /// <summary>The free gift opened once, the next one not due yet.</summary>
    public static void GiftNotReady() {
        FreeGiftController.ScheduleNext();
    }

    /// <summary>The next gift's date (as FreeGiftController stores it) passed a second ago.</summary>
    public static void GiftDueNow() {
        PlayerPrefs.SetString("free_gift_next_date", DateTime.UtcNow.AddSeconds(-1).Ticks.ToString());
    }
}

public class OffersTests {
    static readonly string[] Banners = { "FreeGiftBanner", "WinPrizeBanner", "FreeTrialBanner", "ProgressiveOfferBanner" };

    static CallToActionBannerController banners {
        get { return TestGame.game.hud.callToActionBanners; }
    }

    static FreeTrialItemUI trial {
        get { return banners.freeTrialItem; }
    }

    static void OpenGiftScreen() {
        TestGame.Do("click FreeGiftBannerButton");
        // The chest has dropped and waits for a tap.
        TestGame.RunUntil(() => GamePlayer.FindButton("FreeGiftChestButton") != null);
    }

    static void BackToPostGame() {
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.Gameplay);
        Assert.Equal(GameController.State.DeadPostGameUI, TestGame.game.currentState);
    }

    // ---- free gift ----

    [Fact]
    public void AReadyGiftOpensTheScreenWhoseChestGrantsTheRewardAndSchedulesTheNext() {
        TestGame.Boot(null, () => LocalNotificationController.Register());
        TestGame.DieAndReachPostGame();
        Assert.True(TestGame.IsActive("FreeGiftBanner"));

        OpenGiftScreen();
        TestGame.Do("click FreeGiftChestButton");
        Assert.Equal(100, Score.singleton.coins);
        Assert.Equal(1, FreeGiftController.GetGiftCount());
        Assert.False(FreeGiftController.IsGiftReady());

        TestGame.RunUntil(() => GamePlayer.FindButton("FreeGiftPlayButton") != null && TestGame.TextOf("FreeGiftCoinsLabel") == "100");
        Assert.Equal("100", TestGame.TextOf("FreeGiftCoinRewardLabel"));
        Assert.Matches(@"^0:59:\d\d$", TestGame.TextOf("FreeGiftTimeLabel"));

        // Back in the game the gift banner is gone: with 100 coins the win prize has its turn.
        TestGame.Do("click FreeGiftPlayButton");
        BackToPostGame();
        Assert.Equal(new[] { "WinPrizeBanner" }, Banners.Where(TestGame.IsActive));
    }

    [Fact]
    public void BackKeepsTheGiftAndFromTheSecondGiftAnUnregisteredPlayerIsAskedToRegister() {
        TestGame.Boot(null, () => {
            FreeGiftController.ScheduleNext();
            OfferKit.GiftDueNow();
        });
        TestGame.DieAndReachPostGame();
        OpenGiftScreen();
        TestGame.Do("click FreeGiftBackButton");
        BackToPostGame();
        Assert.True(TestGame.IsActive("FreeGiftBanner"));
        Assert.Equal(0, Score.singleton.coins);

        OpenGiftScreen();
        TestGame.Do("click FreeGiftChestButton");
        Assert.Equal(50, Score.singleton.coins);
        TestGame.Click("FreeGiftPlayButton");
        Assert.False(TestGame.IsActive("FreeGiftTimeLabel"));
        TestGame.RunUntil(() => GamePlayer.FindButton("NotificationsYesButton") != null);
        Assert.Equal("Next free gift in 3 hours", TestGame.TextOf("NotificationsTimeSpanLabel"));
        TestGame.Do("click NotificationsYesButton");
        Assert.True(LocalNotificationController.IsRegistered());
        BackToPostGame();
        TestGame.RunUntil(() => !TestGame.IsActive("NotificationsPopup(Clone)"));
    }

    [Fact]
    public void GiftScheduleCountsGiftsWidensTheIntervalAndTellsTheTimeLeft() {
        Host.Reset();
        Assert.True(FreeGiftController.IsGiftReady());
        Assert.Equal(TimeSpan.Zero, FreeGiftController.GetLastTimeSpan());
        int[] rewards = { 100, 50, 50, 50 };
        int[] hours = { 1, 3, 6, 6 };
        for (int i = 0; i < hours.Length; i++) {
            Assert.Equal(rewards[i], FreeGiftController.GetReward());
            FreeGiftController.ScheduleNext();
            Assert.Equal(i + 1, FreeGiftController.GetGiftCount());
            Assert.Equal(TimeSpan.FromHours(hours[i]), FreeGiftController.GetLastTimeSpan());
            Assert.False(FreeGiftController.IsGiftReady());
            Assert.InRange(FreeGiftController.GetNextScheduledDate() - DateTime.Now, TimeSpan.FromHours(hours[i] - 0.01), TimeSpan.FromHours(hours[i]));
            Assert.Equal((hours[i] - 1) + ":59:59", FreeGiftController.GetRemainingTimeString());
        }
        OfferKit.GiftDueNow();
        Assert.True(FreeGiftController.IsGiftReady());
    }

    // ---- Banner choice ----

    [Fact]
    public void BannerShowsAtMostOneOfferInPriorityOrderAndAPassedUpWinPrizeIsSkippedOnce() {
        TestGame.Boot();
        TestGame.DieAndReachPostGame();
        Func<string> shown = () => string.Join(",", Banners.Where(TestGame.IsActive));
        Assert.Equal("FreeGiftBanner", shown());

        // A ready gift comes before the win prize.
        Score.singleton.coins = 100;
        banners.Show();
        Assert.Equal("FreeGiftBanner", shown());

        OfferKit.GiftNotReady();
        banners.Show();
        Assert.Equal("WinPrizeBanner", shown());

        // Play over the win prize ignores it once: the first free trial has its turn, then the
        // win prize is back.
        banners.PlayPressed();
        Assert.True(CallToActionBannerController.IsWinPrizeIgnored());
        banners.Show();
        Assert.Equal("FreeTrialBanner", shown());
        Assert.False(CallToActionBannerController.IsWinPrizeIgnored());
        banners.Show();
        Assert.Equal("WinPrizeBanner", shown());

        // Without coins and with the trial shown: nothing, then the progressive offer after ten
        // deaths (the trial with too few goats left to offer).
        Score.singleton.coins = 0;
        banners.Show();
        Assert.Equal("", shown());
        Assert.False(CallToActionBanner.isShowingSomething);
        ItemCatalog.singleton.SetItemAsOwned("night_goat");
        ItemCatalog.singleton.SetItemAsOwned("party_goat");
        ItemCatalog.singleton.SetItemAsOwned("block_goat");
        for (int i = 0; i < 10; i++) {
            banners.PlayerDied();
        }
        banners.Show();
        Assert.Equal("ProgressiveOfferBanner", shown());
        Assert.True(CallToActionBanner.isShowingSomething);
    }

    [Fact]
    public void FreeTrialShowsWithThreeGoatsToOfferOnItsFirstChanceOrAfterTenDeaths() {
        TestGame.Boot();
        Assert.False(trial.CanShow());

        // The first chance: the win prize passed up, at most one goat owned, never shown before.
        banners.winPrize.Show();
        banners.PlayPressed();
        Assert.True(trial.CanShow());
        ItemCatalog.singleton.SetItemAsOwned("night_goat");
        Assert.False(trial.CanShow());
        PlayerPrefs.DeleteKey("owns_night_goat");
        Assert.True(trial.CanShow());
        trial.Show();
        trial.Hide();
        Assert.False(trial.CanShow());

        // Ten deaths since it last showed, whatever the goats owned, while three are left to offer.
        ItemCatalog.singleton.SetItemAsOwned("night_goat");
        for (int i = 0; i < 9; i++) {
            trial.PlayerDied();
        }
        Assert.False(trial.CanShow());
        trial.PlayerDied();
        Assert.True(trial.CanShow());
        ItemCatalog.singleton.SetItemAsOwned("party_goat");
        ItemCatalog.singleton.SetItemAsOwned("block_goat");
        Assert.False(trial.CanShow());
    }

    // ---- free trial ----

    /// <summary>After the tenth death the trial offers three goats; the second is tried.</summary>
    static ItemData TryTheSecondGoat() {
        TestGame.Boot(null, () => {
            OfferKit.GiftNotReady();
            PlayerPrefs.SetInt("free_trial_death_count", 9);
        });
        TestGame.DieAndReachPostGame();
        Assert.True(TestGame.IsActive("FreeTrialOffer"));
        ItemData[] offered = { trial.offerGoat1.itemData, trial.offerGoat2.itemData, trial.offerGoat3.itemData };
        Assert.Equal(3, offered.Distinct().Count());
        Assert.All(offered, item => Assert.False(ItemCatalog.singleton.DoesPlayerOwnItem(item.id)));

        TestGame.Do("click FreeTrialGoat2Button");
        OfferKit.ReachWaitingWearing(offered[1]);
        return offered[1];
    }

    [Fact]
    public void FreeTrialPlaysAnOfferedGoatThenOffersItWhereTheStoreAnswersUnpaid() {
        ItemData item = TryTheSecondGoat();

        TestGame.DieAndReachPostGame();
        Assert.True(TestGame.IsActive("FreeTrialBuyNow"));
        Assert.Equal("Buy now and get\n250 bonus coins", TestGame.TextOf("FreeTrialBonusCoinsLabel"));
        Assert.Equal(item.name, TestGame.TextOf("FreeTrialGoatNameLabel"));
        Assert.Equal(item.GetLocalizedPrice(), TestGame.TextOf("FreeTrialPriceLabel"));

        OfferKit.PlayAndDie();
        Assert.Equal(FreeTrialItemUI.State.LastChance, trial.currentState);
        Assert.Equal("Last chance to get\n250 bonus coins", TestGame.TextOf("FreeTrialBonusCoinsLabel"));

        int coins = Score.singleton.coins;
        EtceteraAndroid.lastAlert = null;
        TestGame.Do("click FreeTrialBuyButton");
        TestGame.RunUntil(() => EtceteraAndroid.lastAlert != null);
        Assert.StartsWith("Unable to Purchase: ", EtceteraAndroid.lastAlert);
        TestGame.RunUntil(() => GamePlayer.FindButton("PlayButton") != null);
        Assert.Equal(FreeTrialItemUI.State.LastChance, trial.currentState);
        Assert.NotNull(GamePlayer.FindButton("FreeTrialBuyButton"));
        Assert.False(ItemCatalog.singleton.DoesPlayerOwnItem(item.id));
        Assert.Equal(coins, Score.singleton.coins);

        // Play after the last chance ends the trial with the selected goat.
        TestGame.Click("PlayButton");
        OfferKit.ReachWaitingWearing(item, false);
        Assert.Equal(FreeTrialItemUI.State.Done, trial.currentState);
    }

    [Fact]
    public void APaidTrialPurchaseOwnsTheGoatAndFliesTheBonusCoinsInThenPlaysItOnce() {
        ItemData item = TryTheSecondGoat();
        TestGame.DieAndReachPostGame();
        int coins = Score.singleton.coins;
        int inFlight = WatchToEarnCoinSpawner.coinsInFlight;
        int pressed = 0;
        trial.OnOfferItemPressed += pressedItem => pressed++;

        TestGame.Do("click FreeTrialBuyButton");
        Economy.EconomyManager.GetInstance().CompletePendingPurchaseForTest();
        Assert.Equal(FreeTrialItemUI.State.PurchaseSuccessful, trial.currentState);
        Assert.True(ItemCatalog.singleton.DoesPlayerOwnItem(item.id));
        Assert.Equal(item.id, ItemCatalog.singleton.GetSelectedItem().id);
        Assert.Equal(coins + 250, Score.singleton.coins);
        Assert.Equal(inFlight + 10, WatchToEarnCoinSpawner.coinsInFlight);

        // The coins land on the HUD meter, then the trial hands its goat on once.
        HudCoins meter = TestGame.game.hud.coinMeter.hudCoins;
        TestGame.RunUntil(() => WatchToEarnCoinSpawner.coinsInFlight == inFlight);
        Assert.Equal(coins + 250, meter.coinCount);
        Assert.Equal(0, pressed);
        OfferKit.ReachWaitingWearing(item);
        TestGame.Frames(300);
        Assert.Equal(1, pressed);
    }

    // ---- progressive offer ----

    /// <summary>
    /// Boots where the next death brings the progressive offer (its tenth), with coins saved from
    /// earlier runs (too few for the win prize).
    /// </summary>
    static void BootForProgressiveOffer() {
        TestGame.Boot(null, () => {
            OfferKit.GiftNotReady();
            PlayerPrefs.SetInt("coin_count", 40);
            PlayerPrefs.SetInt("progressive_offer_death_count", 9);
        });
    }

    /// <summary>Play, or the back button on the post-game screen, ends the offer.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ProgressiveOfferRunsABonusLevelWithItsGoatThenDebriefsAndRestoresTheGoat(bool back) {
        BootForProgressiveOffer();
        ItemData flo = ProgressiveOfferUI.GetFloGoat();
        TestGame.DieAndReachPostGame();
        Assert.Equal("Play a bonus level\nwith Flo", TestGame.TextOf("ProgressiveOfferLabel"));

        TestGame.Do("click ProgressiveOfferButton");
        OfferKit.ReachWaitingWearing(flo);
        Assert.True(ProgressiveOfferUI.IsBonusLevel());
        // Coins picked up on the bonus run.
        Score.singleton.AddCoins(12);

        TestGame.DieAndReachPostGame();
        Assert.False(ProgressiveOfferUI.IsBonusLevel());
        Assert.Equal("Bonus level complete!\n12 coins earned", TestGame.TextOf("ProgressiveBonusCoinsLabel"));
        Assert.Equal(12, Mixpanel.sentEvents.Last(e => e.Key == "progressive_completed").Value["bonus_coins"]);

        TestGame.RunUntil(() => GamePlayer.FindButton("PlayButton") != null);
        TestGame.Do(back ? "key Escape" : "click PlayButton");
        OfferKit.ReachWaitingWearing(flo, false);
        Assert.Equal(ProgressiveOfferUI.State.Done, banners.progressiveOffer.currentState);
    }

    [Fact]
    public void OnABonusLevelGroundGivesLessGrassAsCoinsAreEarned() {
        BootForProgressiveOffer();
        TestGame.DieAndReachPostGame();
        List<GroundTileLogic> tiles = UnityEngine.Object.FindObjectsOfType<GroundTileLogic>()
            .Where(tile => tile.scoreCollected == 0 && tile.GetPickup() == null).ToList();
        GrassMeter.singleton.AddGrass(-50);
        Func<float> landingGain = () => {
            float before = GrassMeter.singleton.amount;
            tiles[0].FireOnPlayerEntered(TestGame.goat);
            tiles.RemoveAt(0);
            return GrassMeter.singleton.amount - before;
        };
        Assert.Equal(5f, landingGain(), 3);

        TestGame.Do("click ProgressiveOfferButton");
        Assert.True(ProgressiveOfferUI.IsBonusLevel());
        // Coins earned on the bonus run so far, and the grass a first landing then gives.
        int[] earned = { 0, 9, 10, 29, 30, 100 };
        float[] gains = { 7f, 7f, 4.5f, 4.5f, 2f, 2f };
        for (int i = 0; i < earned.Length; i++) {
            Score.singleton.AddCoins(earned[i] - ProgressiveOfferUI.CoinsEarned());
            Assert.Equal(gains[i], landingGain(), 3);
        }
    }
}
