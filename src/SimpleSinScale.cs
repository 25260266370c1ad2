/*
 * Pulses the scale as the starting scale times sin(time*speed), swinging between that scale and
 * its negation.
 */
using UnityEngine;

public class SimpleSinScale : MonoBehaviour {

	public float speed;
	private Transform myTransform;
	private Vector3 startingScale;

	void Awake () {
		myTransform = transform;
		startingScale = myTransform.localScale;
	}

	void Update () {
		myTransform.localScale = startingScale * Mathf.Sin (Time.time * speed);
	}
}
