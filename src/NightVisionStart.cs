/*
 * Two seconds after Start, turns on the chromatic and noise effects and plays this object's audio.
 */
#pragma warning disable 0168

using UnityEngine;

public class NightVisionStart : MonoBehaviour {
    public ChromaticaStudio chromaticaInstance;
    public NoiseEffect noiseInstance;

    // Use this for initialization
    void Start () {
        Invoke("TurnOnChromatica", 2);
    }

    void TurnOnChromatica(){
        this.chromaticaInstance.enabled = true;
        this.noiseInstance.enabled = true;
        this.audio.Play();
    }

}
