using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Forced-update prompt whose texts and link all come from OurVersionChecker.singleton.
/// </summary>
public class RequiresUpdateScreen : MonoBehaviour {
	public Text titleLabel;
	public Text descriptionLabel;
	public Text upgradeButtonLabel;

	// Use this for initialization
	void Start () {
		Debug.Log("RequiresUpdateScreen start called");
		string title = OurVersionChecker.singleton.Title;
		string desc = OurVersionChecker.singleton.Description;
		string ubt = OurVersionChecker.singleton.ButtonText;
		string surl = OurVersionChecker.singleton.NewURL;
		string vers = OurVersionChecker.singleton.NewVersion;
		Debug.Log("RequiresUpdateScreen.start version: " + vers + " title: " + title + " buttontext: " + ubt + " newurl: " + surl);

		titleLabel.text = title;
		descriptionLabel.text = desc;
		upgradeButtonLabel.text = ubt;
	}

	public void HandleUpdateButtonPressed() {
		Debug.Log("RequiresUpdateScreen.HandleUpdateButtonPressed");
		// Reads the URL at press time, not the copy logged in Start.
		Application.OpenURL(OurVersionChecker.singleton.NewURL);
	}

	public void foo() {
	}
}
