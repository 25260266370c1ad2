/*
 * Sets the goat's material for burnt and super-goat looks. EnableSuperGoatWithDuration applies the
 * super material and starts a countdown in Update. During the last superGoatEndDuration seconds
 * the material flips between super and default, and at zero the default returns. The default is
 * the renderer's shared material read in Awake.
 */
using UnityEngine;

public class GoatView : CharacterView {

	public Animator animator;
	public Renderer targetRenderer;
	public Material burntMat;
	public Material superGoatMat;
	Material defaultMat;

	float superGoatTimeRemaining = 0f;
	public float superGoatEndDuration = 1.5f;
	public float superGoatEndCyclePeriod = 0.15f;
	float superGoatEndCycleElapsed = 0f;
	bool superGoatMode = false;

	public void Reset()
	{
		targetRenderer.material = defaultMat;
		superGoatTimeRemaining = 0f;
		superGoatEndCycleElapsed = 0f;
		superGoatMode = false;
	}

	void Update()
	{
		if(superGoatTimeRemaining > 0f)
		{
			superGoatTimeRemaining -= Time.deltaTime;
			if(superGoatTimeRemaining <= 0f)
			{
				targetRenderer.material = defaultMat;
			}
			else if(superGoatTimeRemaining < superGoatEndDuration)
			{
				// With 1.5 s and 0.15 s, the end phase flips about ten times.
				superGoatEndCycleElapsed += Time.deltaTime;
				if(superGoatEndCycleElapsed >= superGoatEndCyclePeriod)
				{
					superGoatEndCycleElapsed = 0f;
					superGoatMode = !superGoatMode;
					if(superGoatMode)
					{
						targetRenderer.material = superGoatMat;
					}
					else
					{
						targetRenderer.material = defaultMat;
					}
				}
			}
		}
	}

	public void Burn()
	{
		targetRenderer.material = burntMat;
	}

	public void EndSuperGoat()
	{
		targetRenderer.material = defaultMat;
		superGoatTimeRemaining = 0f;
	}
	public void EnableSuperGoatWithDuration(float duration)
	{
		targetRenderer.material = superGoatMat;

		// Choose the longer of the existing time remaining or the newly issued duration
		superGoatTimeRemaining = Mathf.Max(superGoatTimeRemaining, duration);

		// Starting the cycle timer full makes the first flip, to the default material, happen on
		// the first frame of the end phase.
		superGoatEndCycleElapsed = superGoatEndCyclePeriod;
		superGoatMode = true;
	}

	void Awake()
	{
		defaultMat = targetRenderer.sharedMaterial;
	}
}
