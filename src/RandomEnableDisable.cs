using UnityEngine;

/// <summary>
/// Each frame, with probability probabilityToFlipPerFrame, toggles targetGameObject's active state,
/// starting from its state at Awake.
/// </summary>
public class RandomEnableDisable : MonoBehaviour {
    public GameObject targetGameObject;
    public float probabilityToFlipPerFrame = .5f;

    private bool state;

    void Update() {

        // At the default 0.5 the object flips on about half of all frames.
        if(targetGameObject != null && Random.Range(0f, 1f) <= probabilityToFlipPerFrame) {
            // flip state; this will run frequently
            state = !state;
            targetGameObject.SetActive(state);
        }
    }

    void Awake() {
        if(targetGameObject != null) {
            this.state = targetGameObject.activeSelf;
        }
    }

}
