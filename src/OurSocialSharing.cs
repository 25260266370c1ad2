using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sharing hub for scores and unlocked goats; every share path logs a "shared" event with its
/// source, then goes through Share so the link and icon are added in one place.
/// </summary>
public class OurSocialSharing : MonoBehaviour {

  const string APP_LINK = "http://app-link.example/valralin";

  const string HASHTAG = "#MountainGoatMountain";

  public const bool SHARE_HIGH_SCORE = true;    // Should we share player high score at death
  public const bool SHARE_ACHIEVEMENTS = false;   // Should we share newly unlocked achievements
  public const bool SHARE_GACHA = true;       // Should we share newly unlocked gacha

  static OurSocialSharing _singleton;

  public void HighScoreSharePressed(DeathInfo deathInfo) {
    Debug.Log("HSSP deathInfo: " + deathInfo.deathBy);
    string text = string.Empty;
    // The score equals the high score only on the run that set it (or tied it), so that is the
    // only case where the cause of death is quoted.
    if (Score.singleton.highScore == Score.singleton.score){
      text = "Got a new high score in #MountainGoatMountain before I died by " + deathInfo.deathBy + " at " + Score.singleton.score + " meters!";
    }else{
      text = "Got a great score in #MountainGoatMountain: " + Score.singleton.score + " meters!";
    }
    OurTracking.SendEvent("shared", new Dictionary<string, object>(){ { "source", "HighScoreSharePressed" }});

    // Share appends the app link, so the text passed here should not include it.
    Share(text);
  }

  public void AchievementSharePressed(VALRALINAchievement achievement) {
  }

  public void GachaSharePressed(ItemData itemData, bool alreadyOwned) {
    Debug.Log("GachaSharePressed: " + itemData.name + " alreadyOwned: " + alreadyOwned);
    string text = "I earned a new goat in " + HASHTAG + ", " + itemData.name + "!";
    OurTracking.SendEvent("shared", new Dictionary<string, object>(){ { "source", "GachaSharePressed" }});

    Share(text);
  }

  public void Share(string text) {

    Debug.Log("OurSocialSharing.share text: " + text);

    // The link goes on its own line after the caller's text, so every shared message ends with it.
    text += "\n" + APP_LINK;

    // NOTE: the custom path below may not be quite ideal, but it might be the only way to get an icon into the intent on Android
    string socialSharingIconPath = "jar:file://" + Application.dataPath + "!/assets/icon.png";
    Debug.Log("OurSocialSharing android path: " + socialSharingIconPath);

    // Only the Android native share intent is called here, so other platforms get no share sheet
    // from this method.
    EtceteraAndroid.shareWithNativeShareIntent(text, "Mountain Goat Mountain Love!", "Select Sharing Service:", socialSharingIconPath);
  }

  // **********************************************************************************
  // STANDARD METHODS
  // **********************************************************************************
  void Awake() {
    // The last instance to wake becomes the singleton; callers read it through singleton and get
    // null before any Awake.
    _singleton = this;
  }

  public static OurSocialSharing singleton {
    get {
      return _singleton;
    }
  }
}
