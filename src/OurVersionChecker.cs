using UnityEngine;
using System.Collections;
using SimpleJSON;

/// <summary>
/// Also runs in the editor, so Awake sets the singleton without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class OurVersionChecker : MonoBehaviour {

  const float SECONDS_TO_WAIT = 2.0f;

  static OurVersionChecker _singleton;

  WWW ourwww;
  JSONNode result;
  float startTime;

  public string version = "0.2.21";
  public string url = "https://versions.example/mountain-goat-mountain/version.json";

  // **********************************************************************************
  // STANDARD METHODS
  // **********************************************************************************
  void Awake() {
    _singleton = this;
  }

  public static OurVersionChecker singleton {
    get {
      return _singleton;
    }
  }

  // **********************************************************************************
  // CUSTOM METHODS
  // **********************************************************************************
  // Note: this will only detect the need for an update for the signed version of the app on the network.  So a 
  // debug app will think it needs an update if the VersionChecker version string is different than what is 
  // in the JSON.
  public void CheckVersionAgainstNetwork() {
    Debug.Log("OurVersionChecker.CheckVersionAgainstNetwork called, url: " + url);

    // Start the web request
    ourwww = new WWW(url);
    // Start of the timeout window the coroutine measures against.
    startTime = Time.realtimeSinceStartup;

    // Start the coroutine that waits until the timeout for the web request is reached
    StartCoroutine(WaitForWebResponse());
  }

  IEnumerator WaitForWebResponse() {

    // Delay one update so that WWW has a chance to do anything before we start waiting.
    yield return null;

    // Gives up after two seconds of real time and reports no update needed, so startup never
    // blocks on a slow network.
    while(!ourwww.isDone) {

      float nowish = Time.realtimeSinceStartup;

      // The timeWasted is how many seconds we have been waitig, by comparing nowish against
      // whenever the coroutine began waiting.
      if (nowish - startTime > SECONDS_TO_WAIT){
        Debug.Log("BREAKING OUT OF WAITFORWEBRESPONSE AFTER: " + SECONDS_TO_WAIT + " start: " + startTime + " now: " + nowish);
        ourwww.Dispose();
        AppStates.singleton.VersionCheckComplete(false);
        yield break;
      }

      Debug.Log("Waiting: nowish: " + nowish);

      // Wait for the next frame (this will also resume if the www web request has finished)
      yield return null;
    }

    if (ourwww.isDone != true || !string.IsNullOrEmpty(ourwww.error)) {
      Debug.Log("OurVersionCheck.CheckVersionAgainstNetwork got bad result from WWW isDone: " + ourwww.isDone + " error: " + ourwww.error);
      AppStates.singleton.VersionCheckComplete(false);
      yield break;
    }else{
      Debug.Log("OurVersionCheck.CheckVersionAgainstNetwork: Got result text from WWW: " + ourwww.text);

      try {

        result = SimpleJSON.JSON.Parse(ourwww.text);
        if (result != null){
          // Without a minimum_version object no comparison runs and the check reports no update
          // needed.
          if (result["minimum_version"] != null) {

            // The time has come: diff new and old version.
            // NOTE: the version strings must follow the format <major>.<minor>.sub>
            //       otherwise this will not work.
            string newVersion = NewVersion;
            Debug.Log("*** COMPARING VERSION: " + version + " TO: " + newVersion);
            char[] delim = { '.' };
            // Parts are compared left to right; the first smaller server part stops the check. For
            // 0.3.0 against 0.2.21 the minor 3 beats 2, so an update is needed.
            string[] newv = newVersion.Split(delim);
            string[] curv = version.Split(delim);
            bool needsUpdate = false;
            bool shortCircuit = false;

            // Note: as soon as we set shortCircuit to true, we should stop checking.  Also, we should
            //       stop if needsUpdate is already true.

            // Split the versions apart
            if (newv.Length > 0 && curv.Length > 0){
              // A part that is not a whole number makes int.Parse throw; the catch below turns
              // that into no update needed.
              if (int.Parse(newv[0]) > int.Parse(curv[0])){
                needsUpdate = true;
              }else if (int.Parse(newv[0]) < int.Parse(curv[0])){
                shortCircuit = true;
              }
            }
            if (!shortCircuit && newv.Length > 1 && curv.Length > 1){
              if (int.Parse(newv[1]) > int.Parse(curv[1])){
                needsUpdate = true;
              }else if (int.Parse(newv[1]) < int.Parse(curv[1])){
                shortCircuit = true;
              }
            }
            // The third part only counts when both earlier parts were equal or greater; a missing
            // part in either string is skipped.
            if (!shortCircuit && newv.Length > 2 && curv.Length > 2){
              if (int.Parse(newv[2]) > int.Parse(curv[2])){
                needsUpdate = true;
              }
            }

            if (needsUpdate){
              AppStates.singleton.VersionCheckComplete(true);
              yield break;
            }
          }
        }else{
          Debug.Log("OurVersionCheck.CheckVersionAgainstNetwork: Error parsing JSON.");
        }

      } catch (System.Exception e){
        Debug.LogError("Version Check failed: " + e.ToString());
      }
      Debug.LogWarning("FALL-THROUGH TO Setting state to LoadingTileset");
    }
    // Every path that does not ask for an update ends here with false, including parse errors and
    // exceptions.
    AppStates.singleton.VersionCheckComplete(false);
  }

  public string Version {
    get { return version; }
  }

  public JSONNode Result() {
    return result;
  }

  public string NewVersion {
    get {
      // All these getters return an empty string until a result with minimum_version has been
      // parsed.
      if (result != null && result["minimum_version"] != null) {
        return result["minimum_version"]["version"];
      }
      return string.Empty;
    }
  }

  public string Title {
    get {
      if (result != null && result["minimum_version"] != null) {
        return result["minimum_version"]["title"];
      }
      return string.Empty;
    }
  }

  public string Description {
    get {
      if (result != null && result["minimum_version"] != null) {
        return result["minimum_version"]["description"];
      }
      return string.Empty;
    }
  }

  public string ButtonText {
    get {
      if (result != null && result["minimum_version"] != null) {
        return result["minimum_version"]["buttontext"];
      }
      return string.Empty;
    }
  }

  public string NewURL {
    get {
      // Only the android_url entry is read, and only when a url object exists.
      if (result != null && result["minimum_version"] != null && result["minimum_version"]["url"] != null) {
        return result["minimum_version"]["url"]["android_url"];
      }
      return string.Empty;
    }
  }
}
