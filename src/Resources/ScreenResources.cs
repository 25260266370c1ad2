/*
 * Registers builders for the app-level prefabs under the resource paths other code loads them by.
 * Each builder makes a named node, adds the screen's component and wires its buttons to that
 * component's own handlers. Labels and buttons the screen changes later are kept in its fields,
 * and the rest are only created and wired. Transitions share one helper, service entries are bare
 * nodes or nodes with one or two components, and the larger screens have builders of their own.
 * Flare pairs and the notifications popup have small helpers at the end.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The app shell's prefabs: the two transitions, the AppServices objects and the screens AppStates
/// shows (item selection, settings, advanced settings, legal, gacha, free gift, requires update).
/// Every button and label has a name of its own, so the player's click finds it.
/// </summary>
public static class ScreenResources {
    public static void Register() {
        // The two transition paths differ only in node name; both build a
        // TransitionAnimatorController with its Cover animator.
        Resources.Register("UI/GameTransition_Simple", () => Transition("FadeTransition"));
        Resources.Register("UI/GameTransition", () => Transition("GameTransition"));

        // The path strings are lookup keys, so changing a path here means changing every place
        // that loads it.
        Resources.Register("AppServices/Crittercism", () => PrefabParts.Node("Crittercism", null));
        Resources.Register("AppServices/DRAVALINComponent", () => PrefabParts.Node("DRAVALINComponent", null));
        // Among the service entries, only DRAVALIN and Tracking carry a component each, and the
        // two before them are empty named nodes.
        Resources.Register("AppServices/DRAVALIN", () => PrefabParts.Node<OurMECO>("DRAVALIN", null));
        Resources.Register("AppServices/Tracking", () => PrefabParts.Node<OurTracking>("Tracking", null));
        // One node carries both components, so they are created and destroyed together.
        Resources.Register("AppServices/AdditionalServices", () => {
            GameObject go = PrefabParts.Node("AdditionalServices", null);
            go.AddComponent<OurGameCenter>();
            go.AddComponent<LocalNotificationController>();
            return go;
        });

        Resources.Register("UI/ItemSelectionScreen2", ItemSelectionScreen);
        Resources.Register("UI/SettingsScreen", SettingsScreenPrefab);
        // The small screens are built inline: a node with the screen component and one back button
        // wired to its handler.
        Resources.Register("UI/AdvancedSettingsScreen", () => {
            AdvancedSettingsScreen screen = PrefabParts.Node<AdvancedSettingsScreen>("AdvancedSettingsScreen", null);
            PrefabParts.Button("AdvancedSettingsBackButton", screen.transform, screen.HandleBackButtonPressed);
            return screen;
        });
        Resources.Register("UI/LegalScreen", () => {
            LegalScreen screen = PrefabParts.Node<LegalScreen>("LegalScreen", null);
            PrefabParts.Button("LegalBackButton", screen.transform, screen.HandleBackButtonPressed);
            return screen;
        });
        Resources.Register("UI/GachaScreen", GachaScreenPrefab);
        Resources.Register("UI/FreeGiftScreen", FreeGiftScreenPrefab);
        Resources.Register("UI/RequiresUpdateScreen", () => {
            RequiresUpdateScreen screen = PrefabParts.Node<RequiresUpdateScreen>("RequiresUpdateScreen", null);
            Transform t = screen.transform;
            screen.titleLabel = PrefabParts.Label("UpdateTitleLabel", t);
            screen.descriptionLabel = PrefabParts.Label("UpdateDescriptionLabel", t);
            Button button = PrefabParts.Button("UpdateButton", t, screen.HandleUpdateButtonPressed);
            // The label sits inside the update button, so it moves and hides with it. The button
            // itself is not stored, only wired.
            screen.upgradeButtonLabel = PrefabParts.Label("UpdateButtonLabel", button.transform);
            return screen;
        });
    }

    static TransitionAnimatorController Transition(string name) {
        TransitionAnimatorController transition = PrefabParts.Node<TransitionAnimatorController>(name, null);
        // The animator lives on a child named Cover rather than on the root, and is assigned to
        // the controller's field.
        transition.animator = PrefabParts.Animator("Cover", transition.transform);
        return transition;
    }

    static ItemSelectionScreen2 ItemSelectionScreen() {
        ItemSelectionScreen2 screen = PrefabParts.Node<ItemSelectionScreen2>("ItemSelectionScreen", null);
        Transform t = screen.transform;
        screen.itemNameLabel = PrefabParts.Label("ItemNameLabel", t);
        screen.ownedLabel = PrefabParts.Label("ItemOwnedLabel", t);
        // Only the play button is kept; the next, previous, random and back buttons exist only
        // through their listeners.
        screen.playButton = PrefabParts.Button("ItemPlayButton", t, screen.PlayPressed);
        PrefabParts.Button("ItemNextButton", t, screen.NextPressed);
        PrefabParts.Button("ItemPreviousButton", t, screen.PreviousPressed);
        PrefabParts.Button("ItemRandomButton", t, screen.RandomPressed);
        PrefabParts.Button("ItemBackButton", t, screen.BackPressed);
        return screen;
    }

    static SettingsScreen SettingsScreenPrefab() {
        SettingsScreen screen = PrefabParts.Node<SettingsScreen>("SettingsScreen", null);
        Transform t = screen.transform;
        // Each setting has paired on and off buttons wired to one shared handler, so nothing in
        // the wiring tells the handler which of the pair was pressed.
        screen.sfxOnButton = PrefabParts.Button("SettingsSfxOnButton", t, screen.SfxButtonPressed);
        screen.sfxOffButton = PrefabParts.Button("SettingsSfxOffButton", t, screen.SfxButtonPressed);
        screen.musicOnButton = PrefabParts.Button("SettingsMusicOnButton", t, screen.MusicButtonPressed);
        screen.musicOffButton = PrefabParts.Button("SettingsMusicOffButton", t, screen.MusicButtonPressed);
        Button quality = PrefabParts.Button("SettingsQualityButton", t, screen.QualityButtonPressed);
        // The label lives inside its button, and the quality button's label is stored as
        // shadowsButtonLabel.
        screen.shadowsButtonLabel = PrefabParts.Label("SettingsQualityLabel", quality.transform);
        Button frameRate = PrefabParts.Button("SettingsFrameRateButton", t, screen.FrameRateButtonPressed);
        screen.fpsLabel = PrefabParts.Label("SettingsFrameRateLabel", frameRate.transform);
        Button controls = PrefabParts.Button("SettingsControlsButton", t, screen.ControlsButtonPressed);
        screen.controlSchemeLabel = PrefabParts.Label("SettingsControlsLabel", controls.transform);
        screen.versionLabel = PrefabParts.Label("SettingsVersionLabel", t);
        screen.restorePurchasesButton = PrefabParts.Button("SettingsRestorePurchasesButton", t, screen.RestorePurchasesButtonPressed);
        PrefabParts.Button("SettingsLegalButton", t, screen.HandleLegalButtonPressed);
        PrefabParts.Button("SettingsBackButton", t, screen.HandleBackButtonPressed);
        return screen;
    }

    static GachaScreen GachaScreenPrefab() {
        GachaScreen screen = PrefabParts.Node<GachaScreen>("GachaScreen", null);
        Transform t = screen.transform;
        // The foreground root is a Canvas on a child node, separate from the screen root.
        screen.foregroundUIRoot = PrefabParts.UINode("GachaForeground", t).AddComponent<Canvas>();
        screen.coinMeterPrefab = PrefabParts.CoinMeter("GachaCoinMeter", "GachaCoinsLabel");
        screen.crateOpenSfx = PrefabParts.Clip("CrateOpen");

        // Two group nodes split the screen. The pay button and first cost label go under the
        // waiting group, and play, share and roll-again go under the presenting group.
        screen.waitingForTapGroup = PrefabParts.UINode("GachaWaitingGroup", t);
        screen.payCoinsButton = PrefabParts.Button("GachaPayButton", screen.waitingForTapGroup.transform, screen.HandlePayCoinsButtonPressed);
        screen.costLabel1 = PrefabParts.Label("GachaCostLabel1", screen.payCoinsButton.transform);

        screen.presentingItemGroup = PrefabParts.UINode("GachaPresentingGroup", t);
        Transform presenting = screen.presentingItemGroup.transform;
        PrefabParts.Button("GachaPlayButton", presenting, screen.HandlePlayButtonPressed);
        screen.shareButton = PrefabParts.Button("GachaShareButton", presenting, screen.HandleSocialShareButtonPressed);
        Button rollAgain = PrefabParts.Button("GachaRollAgainButton", presenting, screen.HandleRollAgainButtonPressed);
        // Each group has its own cost label inside its own button, so the screen holds two:
        // costLabel1 and costLabel2.
        screen.costLabel2 = PrefabParts.Label("GachaCostLabel2", rollAgain.transform);

        PrefabParts.Button("GachaBackButton", t, screen.HandleBackButtonPressed);
        // Back, the crate button and the text labels hang directly under the screen root, outside
        // both groups, so deactivating either group leaves them showing.
        screen.crateCentralButton = PrefabParts.Button("GachaCrateButton", t, screen.HandleCratePressed);
        screen.itemNameLabel = PrefabParts.Label("GachaItemNameLabel", t);
        screen.newLabel = PrefabParts.Label("GachaNewLabel", t, "NEW");
        screen.openLabel = PrefabParts.Label("GachaOpenLabel", t, "Tap the crate to open it!");
        screen.tryAgainLabel = PrefabParts.Label("GachaTryAgainLabel", t, "Already owned. Try again!");
        screen.flareGroup = Flares("GachaFlares", t);

        // The crate animator and the goat are children of one GachaCrateAndGoatUI node, which is
        // handed to the screen as crateAndGoatGroup.
        GachaCrateAndGoatUI crateAndGoat = PrefabParts.Node<GachaCrateAndGoatUI>("GachaCrateAndGoat", t);
        crateAndGoat.crateAnimator = PrefabParts.Animator("GachaCrate", crateAndGoat.transform);
        // GachaGoatElement holds a full goat from WorldResources.BuildGoat as its child.
        crateAndGoat.goat = PrefabParts.Node<GachaGoatElement>("GachaGoat", crateAndGoat.transform);
        // Only a look to dress with the item: the goat's own logic stays off.
        crateAndGoat.goat.goat = WorldResources.BuildGoat("GachaGoatModel", crateAndGoat.goat.transform);
        crateAndGoat.goat.goat.enabled = false;
        screen.crateAndGoatGroup = crateAndGoat;
        return screen;
    }

    static FreeGiftScreen FreeGiftScreenPrefab() {
        FreeGiftScreen screen = PrefabParts.Node<FreeGiftScreen>("FreeGiftScreen", null);
        Transform t = screen.transform;
        // This follows the same foreground Canvas and coin meter pattern as the gacha screen, with
        // names of its own.
        screen.foregroundUIRoot = PrefabParts.UINode("FreeGiftForeground", t).AddComponent<Canvas>();
        screen.coinMeterPrefab = PrefabParts.CoinMeter("FreeGiftCoinMeter", "FreeGiftCoinsLabel");
        // The notifications popup is built unparented, as a prefab the free gift screen keeps.
        screen.notificationsPopupPrefab = NotificationsPopupPrefab();
        screen.chestDropSfx = PrefabParts.Clip("ChestDrop");
        screen.chestOpenSfx = PrefabParts.Clip("ChestOpen");

        // The top and bottom groups are Animators on their own nodes. The play button and time
        // label sit under the bottom group, so they follow its transform.
        screen.topGroup = PrefabParts.Animator("FreeGiftTopGroup", t);
        screen.backButton = PrefabParts.Button("FreeGiftBackButton", t, screen.HandleBackPressed);
        screen.bottomGroup = PrefabParts.Animator("FreeGiftBottomGroup", t);
        screen.playButton = PrefabParts.Button("FreeGiftPlayButton", screen.bottomGroup.transform, screen.HandlePlayPressed);
        screen.freeGiftTimeLabel = PrefabParts.Label("FreeGiftTimeLabel", screen.bottomGroup.transform);
        screen.coinRewardGroup = PrefabParts.UINode("FreeGiftCoinRewardGroup", t);
        screen.coinRewardLabel = PrefabParts.Label("FreeGiftCoinRewardLabel", screen.coinRewardGroup.transform);

        // The chest is its own button: it shows when it drops and opens on a tap.
        screen.chestButton = PrefabParts.Button("FreeGiftChestButton", t, screen.HandleChestPressed);
        // FreeGiftChest goes on the button's own GameObject, so the chest and its button are one
        // node, with the chest's animator on a child model.
        screen.chest = screen.chestButton.gameObject.AddComponent<FreeGiftChest>();
        screen.chest.chestAnimator = PrefabParts.Animator("FreeGiftChestModel", screen.chest.transform);
        screen.flareGroup = Flares("FreeGiftFlares", t);
        return screen;
    }

    static NotificationsPopup NotificationsPopupPrefab() {
        NotificationsPopup popup = PrefabParts.Node<NotificationsPopup>("NotificationsPopup", null);
        Transform t = popup.transform;
        // The Animator is added on the popup node and stored in its animator field, the same shape
        // the HUD builder's private Popup helper gives.
        popup.animator = popup.gameObject.AddComponent<Animator>();
        popup.timeSpanLabel = PrefabParts.Label("NotificationsTimeSpanLabel", t);
        PrefabParts.Button("NotificationsYesButton", t, popup.HandleYesButtonPressed);
        PrefabParts.Button("NotificationsNoButton", t, popup.HandleNoButtonPressed);
        return popup;
    }

    static FlareReset Flares(string name, Transform parent) {
        FlareReset flares = PrefabParts.UINode(name, parent).AddComponent<FlareReset>();
        // There are exactly two flare images, named from the group: GachaFlares gives GachaFlares1
        // and GachaFlares2.
        flares.flares = new[] {
            PrefabParts.UINode(name + "1", flares.transform).AddComponent<Image>(),
            PrefabParts.UINode(name + "2", flares.transform).AddComponent<Image>(),
        };
        return flares;
    }
}
