/*
 * Runs a settings screen where each button press toggles or cycles one setting and stores it in
 * PlayerPrefs, QualitySettings, AppStates.singleton or AGoatControls. After each change it
 * refreshes the matching label or on/off button pair. OnEnable refreshes every display and
 * OnDisable saves PlayerPrefs. Update handles the back key, a five-finger touch shortcut to
 * AdvancedSettings, and whether the restore button can be pressed. SfxEnabled is a static copy of
 * the "sfx" preference, loaded by InitSoundEffectSettings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SettingsScreen : MonoBehaviour {
/// <summary>
/// Static, so it keeps its value with no screen instance; it stays false until
/// InitSoundEffectSettings or SfxButtonPressed sets it.
/// </summary>
public static bool SfxEnabled;

public Button sfxOnButton;
public Button sfxOffButton;
public Button musicOnButton;
public Button musicOffButton;
public Text controlSchemeLabel;
public Text shadowsButtonLabel;
public Text fpsLabel;
public Text versionLabel;
public Button restorePurchasesButton;

public event Action<SettingsScreen> OnBack;

	/// <summary>
	/// Indexed by AGoatControls.controlScheme cast to int, so the order of these strings must
	/// follow that value.
	/// </summary>
	string[] controlSchemeStrings = new string[]{
		"Left/right tap + swipe",
		"4-way tap + swipe",
		"4-way tap only",
		"Swipe only",
		"Tap forward + swipe",
	};
	
	void OnEnable() {
		UpdateFrameRateButton();
		UpdateSfxButton();
		UpdateMusicButton();
		UpdateQualityButton();
		UpdateControlSchemeLabel();
		UpdateVersionLabel();

		restorePurchasesButton.gameObject.SetActive(FeatureFlags.RESTORE_PURCHASES_ENABLED);
		// Re-enabled each time the screen opens, but Update overwrites it every frame from
		// OurMECO.allowPurchaseRestoration.
		restorePurchasesButton.interactable = true;
	}

	void OnDisable() {
		PlayerPrefs.Save();
	}

    void UpdateVersionLabel() {
		versionLabel.text = "v. " + OurVersionChecker.singleton.Version;
	}
	
	void UpdateControlSchemeLabel() {
		controlSchemeLabel.text = controlSchemeStrings[(int)AGoatControls.controlScheme];
	}
	
	void UpdateFrameRateButton() {
		string s = "Frame Rate: " + AppStates.singleton.frameRate;
		fpsLabel.text = s;
	}
	
	public void FrameRateButtonPressed () {
		int frameRate = AppStates.singleton.frameRate;
		// Cycles 30, then 60, then 20, then back to 30; any other value, e.g. 45, resets to 30.
		if (frameRate == 30) {
			frameRate = 60;
		} else if (frameRate == 60) {
			frameRate = 20;
		} else {
			frameRate = 30;
		}
		AppStates.singleton.frameRate = frameRate;
		UpdateFrameRateButton();
	}

	public void RestorePurchasesButtonPressed () {
		Debug.Log("RestorePurchasesButtonPressed");
		
		// A restore is requested only when OurMECO.isSynchronized is true. The permission flag is
		// cleared first, so Update keeps the button disabled afterwards.
		if(OurMECO.isSynchronized) {
            OurMECO.allowPurchaseRestoration = false;
            restorePurchasesButton.interactable = false;
			
			OurTracking.SendEvent("restore_purchases");
		
			Debug.Log("Calling RestoreNonConsumablePurchases");
			Economy.EconomyManager.GetInstance().RestoreNonConsumablePurchases();
		} else {
			string theTitle = "Error Restoring Purchases";
			string theMessage = "Sorry, we are unable to restore previous purchases at this time.  Please try again later.";
			string buttonText = "Close";
			EtceteraAndroid.showAlert(theTitle,theMessage,buttonText);
		}
	}
	
	void UpdateMusicButton ()
	{
		// Music counts as on when the "music" key is unset, since the default is 1.
		bool on = PlayerPrefs.GetInt("music", 1) == 1;
		musicOnButton.gameObject.SetActive(on);
		musicOffButton.gameObject.SetActive(!on);
	}
	
	public void MusicButtonPressed ()
	{
		if (PlayerPrefs.GetInt("music", 1) == 1) {
			PlayerPrefs.SetInt("music", 0);
		} else {
			PlayerPrefs.SetInt("music", 1);
		}
		UpdateMusicButton();
		AppStates.singleton.music.UpdateMusicState();
	}
	
	void UpdateSfxButton() {
		sfxOnButton.gameObject.SetActive(SfxEnabled);
		sfxOffButton.gameObject.SetActive(!SfxEnabled);
	}
	
	public void SfxButtonPressed ()
	{
		if (SfxEnabled) {
			PlayerPrefs.SetInt("sfx", 0);
			SfxEnabled = false;
		} else {
			PlayerPrefs.SetInt("sfx", 1);
			SfxEnabled = true;
		}
		UpdateSfxButton();
	}
	
	void UpdateQualityButton() {
		// level == 0 = Fastest, 1 == Normal, 2 == Fantastic
		if (QualitySettings.GetQualityLevel() < 3) {
			shadowsButtonLabel.text = "Quality: " + QualitySettings.names[QualitySettings.GetQualityLevel()];
		}
	}

	public void QualityButtonPressed()
	{
		// Cycles the quality level 0, 2, 1, back to 0, and sets the frame rate with it: 60 at
		// levels 2 and 1, 30 at level 0.
		switch (QualitySettings.GetQualityLevel()) {
			case 0:
				Debug.Log("Currently Fastest, set to Fantastic");
				//fastest->fantastic
				QualitySettings.SetQualityLevel(2);
				AppStates.singleton.frameRate = 60;
				break;
			case 1:
				Debug.Log("Currently Normal, set to Fastest");
				//normal->fastest
				QualitySettings.SetQualityLevel(0);
				AppStates.singleton.frameRate = 30;
				break;
			case 2:
				Debug.Log("Currently Fantastic, set to Normal");
				//fantastic->normal
				QualitySettings.SetQualityLevel(1);
				AppStates.singleton.frameRate = 60;
				break;
			default:
				Debug.LogError("ERROR: How did we get a quality setting of " + QualitySettings.GetQualityLevel().ToString() + "???");
				break;
		}
		
		UpdateQualityButton();
		UpdateFrameRateButton();
	}

	public void ControlsButtonPressed() {
		AGoatControls.NextControlScheme();
		UpdateControlSchemeLabel();
	}

	public void HandleBackButtonPressed() {
		if (OnBack != null) {
			OnBack(this);
		}
	}

	public void HandleLegalButtonPressed() {
		AppStates.singleton.SetState(AppStates.State.Legal);
	}

	void Update() {
		// Checked every frame, so holding five touches calls SetState again on each frame the
		// touches last.
		if (Input.touchCount >= 5) {
			AppStates.singleton.SetState(AppStates.State.AdvancedSettings);
		}

		if (AndroidUtil.BackPressed()) {
			HandleBackButtonPressed();
		}

		restorePurchasesButton.interactable = OurMECO.allowPurchaseRestoration;
    }

	public static void InitSoundEffectSettings() {
		 // Sound effects count as on when "sfx" is unset.
		 SfxEnabled = (PlayerPrefs.GetInt("sfx", 1) == 1);
	}
}
