/*
 * Builds the gameplay object and its whole HUD in code, from empty named nodes and components, and
 * registers the builder under the resource path "Gameplay". BuildGameplay puts the game's
 * components on one root and hands them their prefabs: the controls, the HUD from BuildHud, and
 * the chunks, difficulty data and enemy ids from WorldResources. BuildHud wires every button
 * straight to a handler on the HUD, a banner or a popup. The meters, popups, overlay and pause
 * screen are built with no parent and kept only as references in HUD fields.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "Gameplay" prefab: GameController, Level, EnemySpawner and CharacterManager on one root,
/// with the controls and the HUD (its bars, labels, banners and popups) as prefabs of their own.
/// </summary>
public static class GameplayResources {
    /// <summary>
    /// Passes BuildGameplay as a delegate rather than calling it. Whenever that delegate runs,
    /// WorldResources.Register must already have registered the chunk paths, because the builder
    /// loads chunks by those paths.
    /// </summary>
    public static void Register() {
        Resources.Register("Gameplay", BuildGameplay);
    }

    static GameObject BuildGameplay() {
        GameObject root = PrefabParts.Node("Gameplay", null);
        // All four components share the root GameObject, so each can reach the others with
        // GetComponent. The CharacterManager is also stored directly on the controller.
        GameController game = root.AddComponent<GameController>();
        Level level = root.AddComponent<Level>();
        EnemySpawner spawner = root.AddComponent<EnemySpawner>();
        game.characterManager = root.AddComponent<CharacterManager>();

        // The field defaults stand: two queued moves, a 0.5 s post-death delay, a 3 x 3 chunk
        // grid, and after play begins an enemy every 180 to 359 ticks beside the goat.
        game.grassChangePerJump = -1f;
        // Controls is a bare node carrying LegacyControls, built with no parent and kept as a
        // prefab reference rather than placed under the root.
        game.controlsPrefab = PrefabParts.Node<LegacyControls>("Controls", null);
        // The HUD has no resource path of its own, so this field is its only link and every HUD
        // change goes through BuildHud.
        game.hudPrefab = BuildHud();

        // Both calls go through Resources.Load on paths that WorldResources registers, so chunk
        // order here follows its _chunks table, with Start first.
        level.chunkPrefabs = WorldResources.ChunkPrefabs();
        level.chunkDifficultyDataPrefab = WorldResources.ChunkDifficulty();
        // Assigns the shared static array itself, not a copy, so a change to its elements also
        // shows in WorldResources.EnemyIds.
        spawner.enemyIds = WorldResources.EnemyIds;
        return root;
    }

    // ---- HUD ----

    static HUD BuildHud() {
        // The casts to RectTransform below only succeed if UINode gives its nodes a RectTransform.
        // Every HUD child hangs under t.
        HUD hud = PrefabParts.UINode("HUD", null).AddComponent<HUD>();
        Transform t = hud.transform;
        hud.scoreLabel = PrefabParts.Label("ScoreLabel", t);
        hud.highScoreLabel = PrefabParts.Label("HighScoreLabel", t);

        // The waiting bar's play button is destroyed by the HUD unless the bars are swapped.
        hud.playButtons = Bar("PlayButtons", t);
        // The play button is both playButton1 and the first entry of the bar's buttons array, and
        // both refer to the same Button.
        hud.playButton1 = PrefabParts.Button("PlayButton", hud.playButtons.transform, hud.HandlePlayButtonPressed);
        hud.playButtons.buttons = new[] {
            hud.playButton1,
            PrefabParts.Button("ItemsButton", hud.playButtons.transform, hud.HandleOnItemsButtonPressed),
            PrefabParts.Button("SettingsButton", hud.playButtons.transform, hud.HandleSettingsButtonPressed),
        };

        // The post-game bar also holds the sign-in dependent buttons, each under its own root.
        hud.deadButtons = Bar("DeadButtons", t);
        Transform dead = hud.deadButtons.transform;
        // Both bars get a button named PlayButton. They differ only by parent, and both call
        // HandlePlayButtonPressed.
        hud.playButton2 = PrefabParts.Button("PlayButton", dead, hud.HandlePlayButtonPressed);
        // Each sign-in dependent button sits under its own root node, so deactivating a root hides
        // its button without touching the button itself.
        hud.genericLeaderboardButtonRoot = PrefabParts.UINode("LeaderboardButtonRoot", dead);
        hud.androidLeaderboardButtonRoot = PrefabParts.UINode("AndroidLeaderboardButtonRoot", dead);
        hud.androidAchievementsButtonRoot = PrefabParts.UINode("AndroidAchievementsButtonRoot", dead);
        hud.androidGooglePlayButtonRoot = PrefabParts.UINode("AndroidGooglePlayButtonRoot", dead);
        // Only the Google Play button is kept in a field as well as in the array. It is placed
        // under its root before the array is built.
        hud.androidGooglePlayButton = PrefabParts.Button("GooglePlayButton", hud.androidGooglePlayButtonRoot.transform, hud.HandleGooglePlayButtonPressed);
        // The array order is the bar's button order: play first, then the shared Items and
        // Settings buttons, then the buttons whose parents are the roots above.
        hud.deadButtons.buttons = new[] {
            hud.playButton2,
            PrefabParts.Button("ItemsButton", dead, hud.HandleOnItemsButtonPressed),
            PrefabParts.Button("SettingsButton", dead, hud.HandleSettingsButtonPressed),
            PrefabParts.Button("LeaderboardButton", hud.genericLeaderboardButtonRoot.transform, hud.HandleLeaderboardsButtonPressed),
            PrefabParts.Button("AndroidLeaderboardButton", hud.androidLeaderboardButtonRoot.transform, hud.HandleLeaderboardsButtonPressed),
            PrefabParts.Button("AchievementsButton", hud.androidAchievementsButtonRoot.transform, hud.HandleAndroidAchievementsButtonPressed),
            hud.androidGooglePlayButton,
        };

        hud.grassMeterAnchor = (RectTransform)PrefabParts.UINode("GrassMeterAnchor", t).transform;
        // The anchor sits 160 units below its anchor point and is 400 by 100 in size, while the
        // grass meter prefab itself is built separately at 200 by 50.
        hud.grassMeterAnchor.anchoredPosition = new Vector2(0f, -160f);
        hud.grassMeterAnchor.sizeDelta = new Vector2(400f, 100f);
        // Pause is wired to the HUD itself, while the pause screen's resume button is wired to
        // PauseScreen.Unpause, so pausing and resuming go through different objects.
        hud.pauseButton = PrefabParts.Button("PauseButton", t, hud.Pause);
        hud.itemsNotification = PrefabParts.Label("ItemsNotification", t, "NEW").gameObject;
        hud.callToActionBanners = BuildBanners(t);

        // From here on, each part is a separate root with no parent, held by the HUD as a prefab
        // reference rather than as a child of its node.
        hud.coinMeterPrefab = PrefabParts.CoinMeter("CoinMeter", "CoinsLabel");
        hud.grassMeterPrefab = BuildGrassMeter();
        hud.highScorePopupPrefab = BuildHighScorePopup();
        hud.achievementPopupPrefab = BuildAchievementPopup();
        hud.exitAppPopupPrefab = BuildExitAppPopup();
        hud.ftueOverlayPrefab = BuildFtueOverlay();
        hud.legalBannerPrefab = BuildLegalBanner();
        hud.pauseScreenPrefab = BuildPauseScreen();
        return hud;
    }

    /// <summary>A bottom bar: its Animator plays "in" and "out".</summary>
    static HUDBottomButtons Bar(string name, Transform parent) {
        HUDBottomButtons bar = PrefabParts.UINode(name, parent).AddComponent<HUDBottomButtons>();
        // The Animator is added bare, with no controller assigned in this builder.
        bar.gameObject.AddComponent<Animator>();
        return bar;
    }

    /// <summary>The post-game offers, all hidden until the controller shows one.</summary>
    static CallToActionBannerController BuildBanners(Transform parent) {
        CallToActionBannerController banners = PrefabParts.UINode("CallToActionBanners", parent).AddComponent<CallToActionBannerController>();
        Transform t = banners.transform;

        // The two simple offers share Banner: a label with the given text and one button wired to
        // that banner's own ButtonPressed.
        banners.freeGift = Banner("FreeGiftBanner", t, "FreeGiftBannerButton", "Your free gift is ready!");
        banners.winPrize = Banner("WinPrizeBanner", t, "GachaBannerButton", "Win a prize goat for 100 coins!");
        banners.freeTrialItem = BuildFreeTrial(t);
        banners.progressiveOffer = BuildProgressiveOffer(t);

        // The flying coin is its own unparented node with only an Image, kept as coinPrefab
        // outside the banner tree.
        banners.coinSpawner = PrefabParts.UINode("CoinSpawner", t).AddComponent<WatchToEarnCoinSpawner>();
        banners.coinSpawner.coinPrefab = PrefabParts.UINode("FlyingCoin", null);
        banners.coinSpawner.coinPrefab.AddComponent<Image>();
        return banners;
    }

    static CallToActionBanner Banner(string name, Transform parent, string buttonName, string text) {
        CallToActionBanner banner = PrefabParts.UINode(name, parent).AddComponent<CallToActionBanner>();
        // Label names derive from the banner name (FreeGiftBanner gives FreeGiftBannerLabel),
        // which keeps them distinct.
        PrefabParts.Label(name + "Label", banner.transform, text);
        PrefabParts.Button(buttonName, banner.transform, banner.ButtonPressed);
        // The banner is deactivated only after its children are added. The children keep their own
        // active flags, so the banner shows complete once it is turned back on.
        banner.gameObject.SetActive(false);
        return banner;
    }

    static FreeTrialItemUI BuildFreeTrial(Transform parent) {
        FreeTrialItemUI trial = PrefabParts.UINode("FreeTrialBanner", parent).AddComponent<FreeTrialItemUI>();
        // Two roots split the banner: offerRoot holds the three-goat choice, and buyNowRoot holds
        // the purchase view.
        trial.offerRoot = PrefabParts.UINode("FreeTrialOffer", trial.transform);
        Transform offer = trial.offerRoot.transform;
        PrefabParts.Label("FreeTrialOfferLabel", offer, "Try a goat for free!");
        trial.offerGoat1 = TrialGoat("FreeTrialGoat1", offer);
        trial.offerGoat2 = TrialGoat("FreeTrialGoat2", offer);
        trial.offerGoat3 = TrialGoat("FreeTrialGoat3", offer);
        // Buttons map by number: FreeTrialGoat1Button calls OfferButton1Pressed, and so on up to
        // goat 3.
        PrefabParts.Button("FreeTrialGoat1Button", offer, trial.OfferButton1Pressed);
        PrefabParts.Button("FreeTrialGoat2Button", offer, trial.OfferButton2Pressed);
        PrefabParts.Button("FreeTrialGoat3Button", offer, trial.OfferButton3Pressed);

        // Buy now and last chance share this root and its buy button.
        trial.buyNowRoot = PrefabParts.UINode("FreeTrialBuyNow", trial.transform);
        Transform buyNow = trial.buyNowRoot.transform;
        // Goats come from WorldResources.BuildGoat, so each is a full Goat with sounds and a
        // default look plus a FreeTrialGoatElement. Unlike the gacha goat, its Goat component is
        // not disabled.
        trial.buyNowGoat = TrialGoat("FreeTrialBuyNowGoat", buyNow);
        trial.goatName = PrefabParts.Label("FreeTrialGoatNameLabel", buyNow);
        trial.priceLabel = PrefabParts.Label("FreeTrialPriceLabel", buyNow);
        trial.bonusCoinsLabel = PrefabParts.Label("FreeTrialBonusCoinsLabel", buyNow);
        trial.buyButton = PrefabParts.Button("FreeTrialBuyButton", buyNow, trial.BuyItemPressed);
        trial.gameObject.SetActive(false);
        return trial;
    }

    static FreeTrialGoatElement TrialGoat(string name, Transform parent) {
        // The element is added to the goat's own GameObject, so the returned component and the
        // Goat share one node.
        return WorldResources.BuildGoat(name, parent).gameObject.AddComponent<FreeTrialGoatElement>();
    }

    static ProgressiveOfferUI BuildProgressiveOffer(Transform parent) {
        ProgressiveOfferUI offer = PrefabParts.UINode("ProgressiveOfferBanner", parent).AddComponent<ProgressiveOfferUI>();
        // As with the free trial, there are two roots: offerRoot with the label and button, and
        // debriefingRoot with the bonus coins label.
        offer.offerRoot = PrefabParts.UINode("ProgressiveOffer", offer.transform);
        offer.offerLabel = PrefabParts.Label("ProgressiveOfferLabel", offer.offerRoot.transform);
        PrefabParts.Button("ProgressiveOfferButton", offer.offerRoot.transform, offer.OfferButtonPressed);
        offer.debriefingRoot = PrefabParts.UINode("ProgressiveDebriefing", offer.transform);
        offer.bonusCoinsLabel = PrefabParts.Label("ProgressiveBonusCoinsLabel", offer.debriefingRoot.transform);
        offer.gameObject.SetActive(false);
        return offer;
    }

    // ---- The HUD's own prefabs ----

    /// <summary>The HUD moves the label (which counts the coins up) under itself.</summary>
    static GrassMeter BuildGrassMeter() {
        GrassMeter meter = PrefabParts.UINode("GrassMeter", null).AddComponent<GrassMeter>();
        // The root, the fill mask and the highlight mask all take this same 200 by 50 size, so the
        // masks cover exactly the meter's area.
        Vector2 size = new Vector2(200f, 50f);
        ((RectTransform)meter.transform).sizeDelta = size;
        // Everything visible hangs under viewRoot instead of the meter's root, so moving or
        // scaling viewRoot carries the whole view with it.
        meter.viewRoot = (RectTransform)PrefabParts.UINode("GrassMeterView", meter.transform).transform;
        Transform view = meter.viewRoot;
        meter.frameImage = PrefabParts.UINode("GrassMeterFrame", view).AddComponent<Image>();
        meter.fillMask = PrefabParts.UINode("GrassMeterFillMask", view).AddComponent<Mask>();
        ((RectTransform)meter.fillMask.transform).sizeDelta = size;
        // The fill sits inside its mask and the highlight inside another. Both masks come after
        // the frame, so in UI sibling order they draw above it.
        meter.fillImage = PrefabParts.UINode("GrassMeterFill", meter.fillMask.transform).AddComponent<Image>();
        meter.highlightMask = PrefabParts.UINode("GrassMeterHighlightMask", view).AddComponent<Mask>();
        ((RectTransform)meter.highlightMask.transform).sizeDelta = size;
        meter.highlight = PrefabParts.UINode("GrassMeterHighlight", meter.highlightMask.transform).AddComponent<Image>();
        meter.hungryLabel = PrefabParts.Label("HungryLabel", view, "Hungry! Eat grass");
        return meter;
    }

    /// <summary>A popup of the given type with the Animator it plays "in" and "out" on.</summary>
    static T Popup<T>(string name) where T : APopup {
        // The constraint lets one helper build any APopup subtype, set the inherited animator
        // field, and return the popup with its own type.
        T popup = PrefabParts.UINode(name, null).AddComponent<T>();
        popup.animator = popup.gameObject.AddComponent<Animator>();
        return popup;
    }

    static HighScorePopup BuildHighScorePopup() {
        HighScorePopup popup = Popup<HighScorePopup>("HighScorePopup");
        Transform t = popup.transform;
        popup.scoreMessageLabel = PrefabParts.Label("HighScoreMessageLabel", t);
        popup.scoreLabel = PrefabParts.Label("HighScoreScoreLabel", t);
        popup.deathMessageLabel = PrefabParts.Label("DeathMessageLabel", t);
        // Share and close go to the popup's own methods, and only the share button is kept in a
        // field.
        popup.shareButton = PrefabParts.Button("HighScoreShareButton", t, popup.Share);
        PrefabParts.Button("HighScoreCloseButton", t, popup.Close);
        return popup;
    }

    static UIAchievementPopup BuildAchievementPopup() {
        UIAchievementPopup popup = Popup<UIAchievementPopup>("AchievementPopup");
        Transform t = popup.transform;
        popup.nameLabel = PrefabParts.Label("AchievementNameLabel", t);
        popup.descriptionLabel = PrefabParts.Label("AchievementDescriptionLabel", t);
        popup.shareButton = PrefabParts.Button("AchievementShareButton", t, popup.Share);
        PrefabParts.Button("AchievementCloseButton", t, popup.Close);
        return popup;
    }

    static YesNoPopup BuildExitAppPopup() {
        YesNoPopup popup = Popup<YesNoPopup>("ExitAppPopup");
        // Yes and no call the generic YesNoPopup handlers, and only the label's text makes this
        // the exit prompt.
        PrefabParts.Label("ExitAppLabel", popup.transform, "Exit the game?");
        PrefabParts.Button("ExitYesButton", popup.transform, popup.HandleYesButtonPressed);
        PrefabParts.Button("ExitNoButton", popup.transform, popup.HandleNoButtonPressed);
        return popup;
    }

    static LegalBanner BuildLegalBanner() {
        LegalBanner banner = Popup<LegalBanner>("LegalBanner");
        PrefabParts.Label("LegalBannerLabel", banner.transform, "By playing you agree to the Terms of Service and Privacy Policy");
        PrefabParts.Button("LegalBannerCloseButton", banner.transform, banner.Close);
        return banner;
    }

    /// <summary>First-play hints; each hint image carries its caption.</summary>
    static FtueOverlay BuildFtueOverlay() {
        // The overlay is built on a plain UINode rather than through Popup<T>, so it gets no
        // Animator.
        FtueOverlay overlay = PrefabParts.UINode("FtueOverlay", null).AddComponent<FtueOverlay>();
        Transform t = overlay.transform;
        overlay.separator = PrefabParts.UINode("FtueSeparator", t).AddComponent<Image>();
        // The hints come in the order left, right, swipe, with the left and right arrows as
        // separate Images. The swipe hint goes into the field named rightSwipe.
        overlay.leftTap = Hint("FtueLeftTap", t, "Tap left to jump left");
        overlay.leftArrow = PrefabParts.UINode("FtueLeftArrow", t).AddComponent<Image>();
        overlay.rightTap = Hint("FtueRightTap", t, "Tap right to jump right");
        overlay.rightArrow = PrefabParts.UINode("FtueRightArrow", t).AddComponent<Image>();
        overlay.rightSwipe = Hint("FtueSwipe", t, "Swipe down to jump back");
        return overlay;
    }

    static Image Hint(string name, Transform parent, string text) {
        Image image = PrefabParts.UINode(name, parent).AddComponent<Image>();
        // The caption is named after the hint, so FtueLeftTap gives FtueLeftTapLabel.
        PrefabParts.Label(name + "Label", image.transform, text);
        return image;
    }

    static PauseScreen BuildPauseScreen() {
        PauseScreen pause = PrefabParts.UINode("PauseScreen", null).AddComponent<PauseScreen>();
        Transform t = pause.transform;
        pause.background = PrefabParts.UINode("PauseBackground", t).AddComponent<Image>();
        // Black at half alpha dims whatever is behind the pause screen without hiding it.
        pause.background.color = new Color(0f, 0f, 0f, 0.5f);
        pause.pauseSymbol = PrefabParts.UINode("PauseSymbol", t);
        pause.pauseSymbol.AddComponent<Image>();
        // Each countdown digit is a separate label with fixed text, not one label whose text
        // changes.
        pause.number3Label = PrefabParts.Label("Countdown3Label", t, "3");
        pause.number2Label = PrefabParts.Label("Countdown2Label", t, "2");
        pause.number1Label = PrefabParts.Label("Countdown1Label", t, "1");
        // The button is stored as fullScreenButton and wired to this PauseScreen's Unpause, not to
        // the HUD.
        pause.fullScreenButton = PrefabParts.Button("ResumeButton", t, pause.Unpause);
        return pause;
    }
}
