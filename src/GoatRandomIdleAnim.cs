/*
 * Writes a new random integer into the named animator parameter on every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class GoatRandomIdleAnim : MonoBehaviour
{
	public string varName = "RandInt";
	public int minRange;
	public int maxRange = 100;

	private Animator myAnimator;

	void Update()
	{
		// Random.Range with ints excludes the maximum, so the defaults give 0 to 99.
		myAnimator.SetInteger(varName, Random.Range(minRange, maxRange));
	}

	void Awake()
	{
		myAnimator = GetComponent<Animator>();
	}
}
