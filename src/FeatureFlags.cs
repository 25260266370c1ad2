/// <summary>
/// Build-wide switches read by the game code.
/// </summary>
public static class FeatureFlags {
    public const int DEFAULT_QUALITY = 1;
    public const int DEFAULT_FRAMERATE = 30;

    /// <summary>
    /// Tile Hell mode: the goat moves in world space and the level follows it.
    /// </summary>
    public const bool GAMEPLAY_GLOBAL_SPACE = true;

    public const bool SHOW_EXIT_APP_DIALOG = true;
    public const bool SHADOWS_ENABLED = true;
    public const bool LEADERBOARDS_ENABLED = true;
    public const bool SHOW_GOOGLE_PLAY_BUTTONS = true;
    public const bool SWAP_ITEM_AND_LEADERBOARD_BUTTONS = false;

    /// <summary>
    /// Off: owning a goat goes through the purchase checks.
    /// </summary>
    public const bool UNLOCK_ALL_GOATS = false;

    public const bool SOCIAL_SHARE_ENABLED = true;
    public const bool MIXPANEL_ENABLED = true;
    public const bool FREE_TRIAL_ENABLED = true;
    public const bool RESTORE_PURCHASES_ENABLED = true;
}
