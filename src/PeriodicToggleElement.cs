/*
 * Shows or hides one game object as a PeriodicComponent moves between phases. Init and OnReuse
 * restore initialState. Each Handle method matches a phase event's signature. When its phase
 * equals enableOn it activates the object, and when it equals disableOn it deactivates it.
 */
using UnityEngine;

/**
 * Toggles game objects during specific phases of a periodic component.
 * One element per each group of game objects.
 */
[System.Serializable]
public class PeriodicToggleElement {
    public enum Phase {
        Cast,
        Perform,
        Cooldown
    }

    public GameObject elementToToggle;

    public bool initialState;

    public Phase enableOn = Phase.Perform;
    public Phase disableOn = Phase.Cooldown;
    
    public void Init() {
        if(this.elementToToggle != null) {
            this.elementToToggle.SetActive(this.initialState);
        }
    }

    public void OnReuse() {
        this.Init();
    }

    public void HandleCast(PeriodicComponent periodic) {
        ProcessForPhase(Phase.Cast);
    }

    public void HandlePerform(PeriodicComponent periodic) {
        ProcessForPhase(Phase.Perform);
    }

    public void HandleCooldown(PeriodicComponent periodic) {
        ProcessForPhase(Phase.Cooldown);
    }

    private void ProcessForPhase(Phase phase) {
        if(this.elementToToggle != null) {
            if(this.enableOn == phase) {
                this.elementToToggle.SetActive(true);
            }
            // The disable check runs after the enable check, so if enableOn and disableOn name the
            // same phase the object ends up inactive.
            if(this.disableOn == phase) {
                this.elementToToggle.SetActive(false);
            }
        }
    }
}
