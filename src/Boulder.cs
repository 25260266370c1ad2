/*
 * Spins a boulder's model as it rolls and kills its character logic when it gets stuck. Each frame
 * with a direction set, the spin axis comes from the current direction and the spin speed gets a
 * new random multiplier whenever the direction changes. The logic transform's local position is
 * compared with the last frame's to count frames without movement.
 */
using UnityEngine;

public class Boulder : CharacterView
{
	public float rotationSpeed = 50.0f;
	public float rotationPercentage = 1.0f;
	
	private Transform myTransform;
	
	private int notMovedCount = 0;
	private Vector3 lastPos;
	private Character.Direction lastDirection;
	
	private void Update ()
	{
		if(characterLogic != null && characterLogic.currentDirection != Character.Direction.None)
		{
			if(lastDirection != characterLogic.currentDirection)
			{
				lastDirection = characterLogic.currentDirection;
				// Gives each new direction a spin speed between 0.75 and 2.5 times rotationSpeed.
				rotationPercentage = Random.Range(0.75f, 2.5f);
			}
		
			Vector3 dir = Vector3.right;
			// Any direction other than the three checked below spins around Vector3.right.
			if(characterLogic.currentDirection == Character.Direction.UpRight)
				dir = Vector3.back;
			else if(characterLogic.currentDirection == Character.Direction.DownLeft)
				dir = Vector3.forward;
			else if(characterLogic.currentDirection == Character.Direction.DownRight)
				dir = Vector3.left;
		
			myTransform.RotateAround(myTransform.position, dir, rotationSpeed * rotationPercentage * Time.deltaTime);

			
			Vector3 pos = characterLogic.transform.localPosition;
			
			// Frames with timeScale below 0.99 (paused or slowed) neither count nor reset the
			// counter.
			if(lastPos == pos && Time.timeScale >= 0.99f)
			{
				// Post-increment compares the old value, so the state becomes Dead on the sixth
				// frame in a row with an unchanged position.
				if(notMovedCount++ > 4)
				{	
					characterLogic.SetState(Character.State.Dead);
				}
			}
			else
			{
				lastPos = pos;
				notMovedCount = 0;
			}
		}
	}
	
	void Awake()
	{
		myTransform = transform;
	}
}
