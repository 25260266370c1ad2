/*
 * Starts the windy grass animation at a point set by the grandparent's local z within its chunk,
 * so grass at different depths begins at different points of the loop. It runs once per reuse:
 * OnReuse re-enables the component, and the next Update disables it again and applies the time
 * through either an Animator or a legacy Animation.
 */
using UnityEngine;

public class GrassPickupView : PickupView 
{
    public Animator animator;
    public Animation legacyAnimation;

    public float period = 1.0f;
    bool needsRestart = false;

    public override void OnReuse()
    {
        base.OnReuse();
        enabled = true;
    }

	void Update() 
	{
		enabled = false; //Allow a new frame should us rebind the parent 
		SetStartTime();
	}

	private void SetStartTime()
	{
		Transform myTransform = this.transform;
		if (myTransform.parent != null && myTransform.parent.parent != null) 
		{

            // The time is a fraction of period; for example, with period 1 and a grandparent at
            // half of Chunk.sizeLeft, time is 0.5.
            float time = period * (base.transform.parent.parent.localPosition.z / Chunk.sizeLeft);

            if(animator != null)
            {
                animator.CrossFade("Windy", 0.1f, 0, time);
            }
            else if(legacyAnimation != null)
            {
                foreach(AnimationState anim in legacyAnimation)
                {
                    // Legacy clips take seconds, so the fraction is scaled by each clip's length.
                    anim.time = time * anim.length;
                }
            }
        }
        else
		{
			Debug.LogWarning("Grass animation was not set correctly because the expected transform parenting hierarchy was not found.");
		}

	}
}
