using UnityEngine;
using System;

/**
 * Replaces the current view with another game object. The replacement is
 * re-parented to the current view's parent and given the same local transform,
 * then the previous view is either destroyed or deactivated.
 * 
 * Listeners are told about the change through OnViewChanged.
 */
public class ViewReplacement : MonoBehaviour {
    public GameObject viewReference;
    public event Action<GameObject, GameObject> OnViewChanged;

    public void ReplaceWith(GameObject replacement, bool destroyPreviousView = true) {
        // Replacing a view with itself does nothing and fires no event.
        if(viewReference == replacement) {
            return;
        }

        Transform previousTransform = viewReference.transform;
        Transform replacementTransform = replacement.transform;

        // The local transform is copied while the old view is still parented, so the replacement
        // takes its exact spot.
        replacementTransform.parent = previousTransform.parent;
        replacementTransform.localPosition = previousTransform.localPosition;
        replacementTransform.localRotation = previousTransform.localRotation;
        replacementTransform.localScale = previousTransform.localScale;

        // Listeners run before the old view is detached and removed, so they can still read it.
        if(OnViewChanged != null) {
            OnViewChanged(viewReference, replacement);
        }

        // Detaching first keeps the old view out of the parent's hierarchy for the rest of the
        // frame, before the deferred Destroy runs.
        previousTransform.parent = null;
        if(destroyPreviousView) {
            Destroy(viewReference);
        } else {
            viewReference.SetActive(false);
        }

        viewReference = replacement;
        // The replacement is activated last, after listeners have run.
        if(!replacement.activeSelf) {
            replacement.SetActive(true);
        }

    }
}
