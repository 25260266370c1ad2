/*
 * Parents game objects onto named bones and remembers one attached object per bone id.
 * AddGameObjectToBone finds the bone by a linear search of the serialized bones array, destroys
 * any object already stored for that id, and stores the new one. It then snaps the object to the
 * bone with zero local offset, identity rotation and unit scale. ClearGameObjectsOnBone destroys
 * one bone's object, and ClearAll destroys each stored object whose id is listed in bones.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Controls attachment of game objects to bones.
 */
public class AttachToBones : MonoBehaviour {

    [System.Serializable]
    public class BoneKeyTransformPair {
        public string boneId;
        public Transform bone;
    }

    public BoneKeyTransformPair[] bones;

    /// <summary>
    /// Maps bone id to the object attached there; an entry can hold null after
    /// ClearGameObjectsOnBone.
    /// </summary>
    private Dictionary<string, GameObject> attachedObjects = new Dictionary<string, GameObject>();

    public void ClearAll() {
        for(var n = 0; n < bones.Length; n++) {
            var id = bones[n].boneId;
            if(attachedObjects.ContainsKey(id)) {
                Destroy(attachedObjects[id]);
            }
        }
    }

    public void AddGameObjectToBone(GameObject go, string boneId) {
        BoneKeyTransformPair pair = null;
        for(var n = 0; n < bones.Length; n++) {
            if(bones[n].boneId == boneId) {
                pair = bones[n];
                break;
            }
        }
        // An unknown id logs an error and leaves go unparented and untracked.
        if(pair == null) {
            Debug.LogError("Could not attach game object " + go + " because the bone " + boneId + " was not found.");
            return;
        }

        // destroy a game object if we've already got one in this bone id
        if(!attachedObjects.ContainsKey(boneId)) {
            attachedObjects.Add(boneId, go);
        } else {
            if(attachedObjects[boneId] != null) {
                Destroy(attachedObjects[boneId]);
            }
            attachedObjects[boneId] = go;
        }

        // Scale is reset to one locally, so the object's world size follows the bone's scale.
        Transform goTx = go.transform;
        goTx.parent = pair.bone;
        goTx.localPosition = Vector3.zero;
        goTx.localRotation = Quaternion.identity;
        goTx.localScale = Vector3.one;
    }

    public void ClearGameObjectsOnBone(string boneId) {
        Debug.Log("Clearing game objects on bone " + boneId);
        BoneKeyTransformPair pair = null;
        for(var n = 0; n < bones.Length; n++) {
            if(bones[n].boneId == boneId) {
                pair = bones[n];
                break;
            }
        }
        if(pair == null) {
            Debug.LogError("Could not clear game objects on bone " + boneId + " because it was not found.");
            return;
        }

        if(attachedObjects.ContainsKey(boneId) && attachedObjects[boneId] != null) {
            Debug.Log("Clearing game object " + attachedObjects[boneId] + " on bone ");
            Destroy(attachedObjects[boneId]);
            attachedObjects[boneId] = null;
        }
    }
}
