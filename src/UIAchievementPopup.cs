/*
 * Popup that shows an achievement's name and description, refreshing the labels each time
 * achievementData is set. Share raises OnSharePressed, although OnEnable hides the share button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIAchievementPopup : APopup {
	public Button shareButton;
	public Text nameLabel;
	public Text descriptionLabel;
	
	public event Action OnSharePressed;
	
	private VALRALINAchievement _achievementData;
	public VALRALINAchievement achievementData {
		get {
			return _achievementData;
		}
		set {
			_achievementData = value;
			// The labels update only through this setter; writing _achievementData directly would
			// leave them stale.
			UpdateContent();
		}
	}
	
	public void Share() {
		if (OnSharePressed != null) {
			OnSharePressed();
		}
	}
	
	void UpdateContent() {
		nameLabel.text = _achievementData.name;
		descriptionLabel.text = _achievementData.description;
	}
	
	void OnEnable() {
		//the share button is always hidden
        shareButton.gameObject.SetActive(false);
    }
}
