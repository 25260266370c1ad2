/*
 * Spins the object by rotateBy degrees every frame. With randomRange set, spinning starts only
 * after a random delay in seconds drawn from rRange at Awake.
 */
using UnityEngine;
using System.Collections;

public class SimpleRotate : MonoBehaviour {

	public Vector3 rotateBy;
	public bool randomRange;
	public Vector2 rRange;
	private Transform myTransform;
	private Vector3 appliedRotation;
	private float startDelay;

	void Awake () 
	{
		myTransform = transform;
		if (randomRange) 
		{
			// rRange.x and rRange.y are the minimum and maximum delay.
			startDelay = Random.Range (rRange.x, rRange.y);
			appliedRotation = Vector3.zero;

			StartCoroutine(wait ());
		} 
		else 
		{
			appliedRotation = rotateBy;
		}
	}

	IEnumerator wait () 
	{
		yield return new WaitForSeconds(startDelay);

		appliedRotation = rotateBy;
	}

	void Update () 
	{
		myTransform.Rotate (appliedRotation);

	}
}
