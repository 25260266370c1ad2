using UnityEngine;

/**
 * A skin item that can attach itself to specified bones.
 */
public class GoatItemToBone : MonoBehaviour {
    /**
     * The bone ID as named in the parent's AttachToBones service
     */
    public string boneId;
}
