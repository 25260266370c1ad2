/*
 * Each time this is enabled, it turns the listed Behaviours on at quality level minimumQuality or
 * above, and off below it.
 */
using UnityEngine;

public class DisableBehaviorLOD : MonoBehaviour {
	public Behaviour[] componentsToDisable;
    public int minimumQuality = 1;
	
	void OnEnable()
	{
		for (int i=0; i < componentsToDisable.Length; i++) {
			componentsToDisable[i].enabled = (QualitySettings.GetQualityLevel() >= minimumQuality);
		}
	}
}
