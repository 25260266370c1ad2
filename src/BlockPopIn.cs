/*
 * Grows the object from zero to unit scale each time it is enabled, at scaleSpeed units of scale
 * per second.
 */
using UnityEngine;

public class BlockPopIn : MonoBehaviour 
{
	public float scaleSpeed = 10.0f;
	public float startScale = 0.03f;
	float scale = 0f;

	void OnEnable()
	{
		transform.localScale = Vector3.zero;
		scale = startScale;
	}
	

	void Update ()
	{
		if (scale < 1f) 
		{
			scale += scaleSpeed * Time.deltaTime;
			// An overshoot is clamped, so the final scale is exactly one.
			if (scale > 1f) 
			{
				scale = 1f;
				transform.localScale = Vector3.one;
			} 
			else 
			{
				transform.localScale = Vector3.one * scale;
			}
		}
	}
}
