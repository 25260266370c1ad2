/*
 * Each time this is enabled, it shows the listed Renderers only at quality level minimumQuality or
 * above.
 */
using UnityEngine;

public class DisableRendererLOD : MonoBehaviour {
	public Renderer[] renderersToDisable;
	public int minimumQuality = 1;
	
	void OnEnable()
	{
		for (int i=0; i < renderersToDisable.Length; i++) {
			renderersToDisable[i].enabled = (QualitySettings.GetQualityLevel() >= minimumQuality);
		}
	}
}
