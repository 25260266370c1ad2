/*
 * Collects game analytics through static calls made from across the game. A component instance's
 * Awake sets the Mixpanel token, and its Start initializes Wellezo tracking; once per process,
 * Start also restores the saved player alias, registers device super properties and sends
 * app_started. Helpers such as PlayerDied and LoadingFinished build property dictionaries and pass
 * them to the two SendEvent overloads. These fan out to Mixpanel and, for recognised names, to
 * Wellezo count, install, visit and economy logs. Static fields carry timestamps and once-only
 * flags across scenes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static front for analytics: every event goes to Mixpanel when the flag allows and to Wellezo
/// tracking as a count.
/// </summary>
public class OurTracking : MonoBehaviour {

  // Time.time is a float, so seconds can be clocked for at most 16777216, at which point I think this
  // will cease to be useful.
  public static double startTime = 0;
  /// <summary>
  /// Stays 0 until SetLoadingDoneTimeToNow runs, and LoadingFinished subtracts startTime from it.
  /// </summary>
  public static double loadingDoneTime;
  public static bool didStart;    // Has OurTracking started and is now ready to send events
  public static bool sentLoadingFinished; // Have we sent the LOADING_FINISHED event

  void Awake() {
    if (FeatureFlags.MIXPANEL_ENABLED){
      Mixpanel.Token = "YOUR_MIXPANEL_TOKEN";
     }
  }

  void Start() {
    // Runs on every Start, including a repeated one, so WellezoTrack.Singleton is ready before any
    // event below reaches it.
    Wellezo.Dravalin.WellezoTrack.Initialize(Wellezo.Dravalin.DapiClientV2.Singleton);

    // didStart is static, so it survives this component being recreated, and a later instance's
    // Start skips the launch work and app_started.
    if (didStart){
      Debug.Log("OurTracking.Start called again, not re-sending app_started.");

    }else{
      didStart = true;

      // Restores the alias that SetUser saved on an earlier run.
      if (PlayerPrefs.HasKey("GameCenterAlias")){
        string username = PlayerPrefs.GetString("GameCenterAlias");
        Critter.SetUsername(username);
      }

      if (FeatureFlags.MIXPANEL_ENABLED){
        // Mixpanel attaches super properties to events sent after this point, so they are set
        // before app_started goes out.
        Mixpanel.SuperProperties.Add("platform", Application.platform.ToString());
        Mixpanel.SuperProperties.Add("resolution", Screen.width + "x" + Screen.height);
        Mixpanel.SuperProperties.Add("version", OurVersionChecker.singleton.Version);
        Mixpanel.SuperProperties.Add("osversion", SystemInfo.operatingSystem);
        Mixpanel.SuperProperties.Add("devicemodel", SystemInfo.deviceModel);
      }

      Debug.Log("OurTracking.Start sending event app_started: " + Mixpanel.DistinctID);
  
      Dictionary<string, object> properties = new Dictionary<string, object>();
      // The key is written once and never removed, so first_time is true only on the first launch
      // where this code runs, and SendEvent uses that value to decide whether to log an install.
      properties["first_time"] = false;
      if (!PlayerPrefs.HasKey("app_started_first_time")){
        PlayerPrefs.SetInt("app_started_first_time", 1);
        properties["first_time"] = true;
      }
      SendEvent("app_started", properties);
    }
  }

  public static void SetUser(string username) {
    Debug.Log("OurTracking.SetUser username: " + username);
    if (FeatureFlags.MIXPANEL_ENABLED){
      Mixpanel.DistinctID = username;
    }

    // Persisted so that the next Start can restore the alias before app_started is sent.
    PlayerPrefs.SetString("GameCenterAlias", username);
    PlayerPrefs.Save();
  }

  public static void SendEvent(string eventname) {
    Debug.Log("OurTracking.SendEvent: " + eventname);
    if (FeatureFlags.MIXPANEL_ENABLED){
      Mixpanel.SendEvent(eventname);
    }

    // Every event without properties still reaches Wellezo as a plain game_actions count.
    ZTrackLogCount(eventname);
  }

  /// <summary>
  /// Events with properties only reach Wellezo for the names handled below; any other name goes to
  /// Mixpanel alone.
  /// </summary>
  public static void SendEvent(string eventname, Dictionary<string, object> dictionary) {
    // Reading Count means a null dictionary throws here, before anything is sent.
    Debug.LogWarning("OurTracking.SendEvent2: " + eventname + " dictionary: " + dictionary.Count);
    if (FeatureFlags.MIXPANEL_ENABLED){
      Mixpanel.SendEvent(eventname, dictionary);
    }

    // Z-track events
    if (eventname == "app_started"){
      // The cast needs a boxed bool under first_time; Start always supplies one, but another
      // caller that omits it gets a KeyNotFoundException.
      if ((bool)dictionary["first_time"]){
        Debug.LogWarning("OurTracking app_started calling LogInstall.");
        Wellezo.Dravalin.WellezoTrack.Singleton.LogInstall(string.Empty, null);
      }
      Debug.LogWarning("OurTracking app_started calling LogVisit.");
      Wellezo.Dravalin.WellezoTrack.Singleton.LogVisit(null);

      Debug.LogWarning("OurTracking app_started calling LogCount for device information.");
      // Device details fill the generic kingdom-to-genus slots of a single count logged under sku.
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", OurVersionChecker.singleton.Version },
        { "phylum", SystemInfo.operatingSystem },
        { "class", SystemInfo.deviceModel },
        { "family", Application.platform.ToString() },
        { "genus", Screen.width + "x" + Screen.height }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("sku", logCountDict);

    }else if (eventname == "death"){

      // Every key read here must be present or the indexer throws; PlayerDied supplies all of
      // them, while its framerate, music, shadows and lastchunkname entries reach Mixpanel only.
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", "death" },
        { "phylum", dictionary["altitude"] },
        { "class", dictionary["tileset"] },
        { "family", dictionary["deathtype"] },
        { "genus", dictionary["lastchunkdifficulty"] },
        { "milestone", dictionary["controls"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

      logCountDict = new Dictionary<string, object>(){
        { "currency_flow", "free_credit" },
        { "kingdom", "death" }
      };
      // Unboxing requires coins to be stored as an int, and any other numeric type throws
      // InvalidCastException; the amount is logged as free credit flowing in at death.
      Wellezo.Dravalin.WellezoTrack.Singleton.LogEconomy((int)dictionary["coins"], "coins", logCountDict);
 
    }else if (eventname == "freegift_opened"){
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", "freegift_opened" },
        { "phylum", dictionary["coinReward"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

    }else if (eventname == "freetrial_offer"){
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", "freetrial_offer" },
        { "phylum", dictionary["goat1"] },
        { "class", dictionary["goat2"] },
        { "family", dictionary["goat3"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

    }else if (eventname == "freetrial_selected"){
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", "freetrial_selected" },
        { "phylum", dictionary["sku"] },
        { "class", dictionary["button_position"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

    }else if (eventname == "freetrial_buynow" || eventname == "freetrial_lastchance" || eventname == "freetrial_purchase"){
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", eventname },
        { "phylum", dictionary["sku"] },
        { "class", dictionary["bonus_coins"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

    }else if (eventname == "gamecenter_achievement"){
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", eventname },
        { "phylum", dictionary["identifier"] },
        { "class", dictionary["percent"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

    }else if (eventname == "mysterybox_purchased"){
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", eventname },
        { "phylum", dictionary["sku"] },
        { "class", dictionary["cost"] },
        { "family", dictionary["already_owned"] },
        { "genus", dictionary["itemid"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

    }else if (eventname == "progressive_completed"){
      Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
        { "value", 1 },
        { "kingdom", eventname },
        { "phylum", dictionary["bonus_coins"] }
      };
      Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);

    }

  }

  /// <summary>
  /// Minimal Wellezo count with the event name as kingdom and a value of 1.
  /// </summary>
  public static void ZTrackLogCount(string eventname) {
    Debug.Log("OurTracking.ZTrackLogCount: " + eventname);
    Dictionary<string, object> logCountDict = new Dictionary<string, object>(){
      { "value", 1 },
      { "kingdom", eventname }
    };
    // Called by the one-argument SendEvent, so plain events land in game_actions with only kingdom
    // set.
    Wellezo.Dravalin.WellezoTrack.Singleton.LogCount("game_actions", logCountDict);
  }

  public static void PlayerDied(DeathInfo deathInfo) {
    Dictionary<string, object> dict = new Dictionary<string, object>(){
        { "tileset", TilesetCatalog.singleton.activeTilesetId },
        { "deathtype", deathInfo.deathBy.ToString() },
        { "altitude", Score.singleton.score },
        { "coins", OurGameCenter.CoinsEarned() },
        { "controls", AGoatControls.controlScheme },
        { "framerate", AppStates.singleton.frameRate },
        { "music", PlayerPrefs.GetInt("music", 1) },
        { "shadows", PlayerPrefs.GetInt("shadows", 1) },
        { "lastchunkname", deathInfo.lastChunkName },
        { "lastchunkdifficulty", deathInfo.lastChunkDifficulty }
    };
    // death is one of the names SendEvent forwards to Wellezo, as a count plus an economy entry.
    SendEvent("death", dict);
  }

  public static void LoadingFinished() {
    // The static flag makes this report at most once per process, however often it is called.
    if (!sentLoadingFinished){
      sentLoadingFinished = true;
      Debug.Log("LOADINGFINISHED: loadingDone: " + loadingDoneTime + " startTime: " + startTime);
      Dictionary<string, object> dict = new Dictionary<string, object>(){
          { "realTimeSinceStartup", Time.realtimeSinceStartup },
          { "elapsedTime", loadingDoneTime - startTime },
      };
      // loading_time has no branch in SendEvent, so it reaches Mixpanel alone.
      SendEvent("loading_time", dict);
    }
  }

  public static void SetStartTimeToNow() {
    // When Time.time is still 0, startTime becomes 0; otherwise it takes the real time since
    // startup, which keeps running while Time.time is scaled or paused.
    if (Time.time == 0){
      startTime = Time.time;
    }else{
      startTime = Time.realtimeSinceStartup;
    }
  }

  public static void SetLoadingDoneTimeToNow() {
    // Uses real time like the else branch of SetStartTimeToNow, so LoadingFinished subtracts two
    // readings of the same clock.
    loadingDoneTime = Time.realtimeSinceStartup;
  }
}
