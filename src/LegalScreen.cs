using System;
using UnityEngine;

/// <summary>
/// The terms and privacy notice; back returns to the settings screen.
/// </summary>
public class LegalScreen : MonoBehaviour {

    public event Action OnBack;

    public void HandleBackButtonPressed() {
        if (OnBack != null) {
            OnBack();
        }
    }

    void Update() {
        if (AndroidUtil.BackPressed()) {
            HandleBackButtonPressed();
        }
    }
}
