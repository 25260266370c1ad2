// Stand-in for the camera image effects (ChromaticaStudio chromatic aberration, NoiseEffect film noise): plain behaviours switched by enabled.
using UnityEngine;

public class ChromaticaStudio : MonoBehaviour {
}

public class NoiseEffect : MonoBehaviour {
}
