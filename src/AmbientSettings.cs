using UnityEngine;

/**
 * Ambient lighting settings - meant to be serialized as a prefab.
 * This tells the renderer how to configure ambient and directional lighting.
 * It doesn't matter where in the hierarchy this prefab is in; only the settings matter.
 */
public class AmbientSettings : MonoBehaviour {
    public Light light;
    public Color ambientLightColor;
    public bool forceNoShadows;

    /// <summary>
    /// Applied on every enable, so the most recently enabled settings decide the ambient colour.
    /// </summary>
    void OnEnable() {
        RenderSettings.ambientLight = ambientLightColor;
    }
}
