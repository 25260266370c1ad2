using System;
using UnityEngine;

/// <summary>
/// Spawns the effect set for a state where the character is when it enters that state.
/// </summary>
public class CharacterVfxSpawner : MonoBehaviour {

    [Serializable]
    public class StateVfx {
        public Character.State state;
        public GameObject vfxPrefab;
    }

    public StateVfx[] stateVfx = new StateVfx[0];

    public void HandleCharacterChangedState(Character character, Character.State newState, Character.State prevState) {
        for (int i = 0; i < stateVfx.Length; i++) {
            StateVfx entry = stateVfx[i];
            if (entry.state == newState && entry.vfxPrefab != null) {
                // Not parented, so the effect stays where it happened.
                Instantiate(entry.vfxPrefab, character.transform.position, Quaternion.identity);
            }
        }
    }
}
