using System;
using UnityEngine;

/// <summary>
/// A post-game banner with one button (free gift, win prize); the HUD listens to OnButtonPressed.
/// </summary>
public class CallToActionBanner : MonoBehaviour {

    /// <summary>
    /// True while any offer banner is up; set by each banner's Show, cleared by
    /// CallToActionBannerController.Hide.
    /// </summary>
    public static bool isShowingSomething;

    public event Action OnButtonPressed;

    public void Show() {
        gameObject.SetActive(true);
        isShowingSomething = true;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void ButtonPressed() {
        if (OnButtonPressed != null) {
            OnButtonPressed();
        }
    }
}
