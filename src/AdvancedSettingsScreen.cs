using System;
using UnityEngine;

/// <summary>
/// Opened from the settings screen by five touches at once; back returns to it.
/// </summary>
public class AdvancedSettingsScreen : MonoBehaviour {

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
