/*
 * On enable, sets the main camera background and the fog color to cameraAndFogColor, then picks
 * fog density and distances for the running platform. It scans settings in order and uses the
 * first entry whose platforms list contains Application.platform. If no entry matches, it logs a
 * warning and applies the default values.
 */
using UnityEngine;

public class FogSettings : MonoBehaviour {
    
    [System.Serializable]
    public class FogForPlatforms {
        public RuntimePlatform[] platforms;
        public float fogDensity;
        public float fogStartDistance;
        public float fogEndDistance;
    }

    public FogSettings.FogForPlatforms[] settings;

    public Color cameraAndFogColor = Color.white;
    public float defaultDensity = .01f;
    public float defaultStart = 12;
    public float defaultEnd = 15;

    void OnEnable() {
        ApplySettings();
    }

    private void ApplySettings() {
        if(Camera.main != null) {
            Camera.main.backgroundColor = cameraAndFogColor;
        }

        RenderSettings.fogColor = cameraAndFogColor;

        // Order matters: a platform listed in two entries gets the earlier entry's values.
        for(var n = 0; n < settings.Length; n++) {
            for(var p = 0; p < settings[n].platforms.Length; p++) {
                if(settings[n].platforms[p] == Application.platform) {

                    float fogDensity = settings[n].fogDensity;
                    float fogStart = settings[n].fogStartDistance;
                    float fogEnd = settings[n].fogEndDistance;

                    Debug.Log("Setting fog for " + Application.platform + "with density = " + fogDensity + ", start = " + fogStart + " and end = " + fogEnd);

                    RenderSettings.fogDensity = fogDensity;
                    RenderSettings.fogStartDistance = fogStart;
                    RenderSettings.fogEndDistance = fogEnd;
                    // Returning here skips the defaults below, which apply only when no entry
                    // matched.
                    return;
                }
            }
        }

        Debug.LogWarning("Could not find fog settings for platform " + Application.platform + " in prefab " + this, gameObject);
        RenderSettings.fogDensity = defaultDensity;
        RenderSettings.fogStartDistance = defaultStart;
        RenderSettings.fogEndDistance = defaultEnd;
    }

}
