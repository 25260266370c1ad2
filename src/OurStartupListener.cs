/*
 * Receives Economy startup results through the StartupListener interface and only logs either the
 * success or the error code and message.
 */
using UnityEngine;

public class OurStartupListener : UnityEngine.Object, Economy.StartupListener {
  public OurStartupListener() { }

  public void OnSuccess() {
    Debug.Log("OurStartupListener: onSuccess called");
  }
  public void OnError(Economy.EconomyErrorCode errorCode, string errorMessage) {
    Debug.Log("OurStartupListener: OnError code: " + errorCode + " message: " + errorMessage);
  }
}
