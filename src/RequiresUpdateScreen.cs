/*
 * Fills an update prompt's title, description and button text from OurVersionChecker.singleton
 * when it starts. When the update button is pressed, it opens that checker's NewURL.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequiresUpdateScreen : MonoBehaviour {
	public Text titleLabel;
	public Text descriptionLabel;
	public Text upgradeButtonLabel;

	// Use this for initialization
	void Start () {
		Debug.Log("RequiresUpdateScreen start called");
		string title = OurVersionChecker.singleton.Title;
		string description = OurVersionChecker.singleton.Description;
		string buttonText = OurVersionChecker.singleton.ButtonText;
		string newUrl = OurVersionChecker.singleton.NewURL;
		string newVersion = OurVersionChecker.singleton.NewVersion;
		Debug.Log("RequiresUpdateScreen.start version: " + newVersion + " title: " + title + " buttontext: " + buttonText + " newurl: " + newUrl);

		titleLabel.text = title;
		descriptionLabel.text = description;
		upgradeButtonLabel.text = buttonText;
	}

	public void HandleUpdateButtonPressed() {
		Debug.Log("RequiresUpdateScreen.HandleUpdateButtonPressed");
		// NewURL is read again when the button is pressed, so it can differ from the value logged
		// in Start.
		Application.OpenURL(OurVersionChecker.singleton.NewURL);
	}

	public void foo() {
	}
}
