/*
 * Tracks which AmbientSettings applies to this object: at Awake it takes the one found in its
 * children, and when a sibling ViewReplacement swaps views it switches to the settings on the new
 * view.
 */
using UnityEngine;

public class AmbientSettingsLogical : MonoBehaviour {
    private AmbientSettings _settings;

    private ViewReplacement viewReplacement;

    public AmbientSettings settings { get { return _settings; } }

    private void HandleOnViewChanged(GameObject prevView, GameObject newView) {
        _settings = newView.GetComponent<AmbientSettings>();
    }

    void Awake() {
        _settings = GetComponentInChildren<AmbientSettings>();

        viewReplacement = GetComponent<ViewReplacement>();
        if(viewReplacement != null) {
            viewReplacement.OnViewChanged += HandleOnViewChanged;
        }
    }

    void OnDestroy() {
        _settings = null;
        if(viewReplacement != null) {
            viewReplacement.OnViewChanged -= HandleOnViewChanged;
        }
    }
}
