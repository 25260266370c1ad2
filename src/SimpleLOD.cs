/*
 * Deactivates its GameObject when enabled at any quality level other than 2.
 */
using UnityEngine;

public class SimpleLOD : MonoBehaviour {
	
	void OnEnable()
	{
		if (QualitySettings.GetQualityLevel() != 2) {
			gameObject.SetActive(false);
		}
	}
}
