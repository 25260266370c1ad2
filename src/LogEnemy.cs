/*
 * Animates a log enemy's model from its Character: it rolls the model around an axis chosen by the
 * movement direction, at a speed factor re-rolled whenever the direction changes. If the
 * character's local position stays the same for several frames at normal time scale, it sets the
 * character to Dead. When the character leaves Idle, the model's rotation is reset and given a
 * small random yaw, with an extra quarter turn for up-left and down-right.
 */
using UnityEngine;

public class LogEnemy : CharacterView
{
	Transform myTransform;
    int notMovedCount = 0;
    Vector3 lastPos;
    Character.Direction lastDirection;
    Quaternion initialRotation;

    public float rotationSpeed = 100;
    public float rotationPercentage = 1.0f;

	// Use this for initialization
	void Awake () {
		myTransform = this.transform;
        initialRotation = myTransform.localRotation;
	}
	
	// Update is called once per frame
	void Update () {
		if(characterLogic != null && characterLogic.currentDirection != Character.Direction.None)
		{
            if(lastDirection != characterLogic.currentDirection)
            {
                lastDirection = characterLogic.currentDirection;
                // The multiplier stays in [0.75, 2.5] until the direction changes again.
                rotationPercentage = Random.Range(0.75f, 2.5f);
            }

			// Up-left keeps this default axis.
			Vector3 rotAxis = Vector3.right;

			if(characterLogic.currentDirection == Character.Direction.UpRight)
			{
				rotAxis = Vector3.back;
			}
			else if(characterLogic.currentDirection == Character.Direction.DownLeft)
			{
				rotAxis = Vector3.forward;
			}
			else if(characterLogic.currentDirection == Character.Direction.DownRight)
			{
				rotAxis = Vector3.left;
			}

            // Measured in degrees per second; for example, 100 × 1.5 gives 150 degrees a second.
            myTransform.RotateAround(myTransform.position, rotAxis, rotationSpeed * rotationPercentage * Time.deltaTime);

            Vector3 currentPos = characterLogic.transform.localPosition;

            // Frames under slow motion are not counted. The post-increment means death comes on
            // the sixth unchanged frame in a row, when the count 5 is compared with 4.
            if(lastPos == currentPos && Time.timeScale >= 0.99f)
            {
                if(notMovedCount++ > 4)
                {
                    characterLogic.SetState(Character.State.Dead);
                }
            }
            else
            {
                lastPos = currentPos;
                notMovedCount = 0;
            }
		}
	}

    public override void HandleCharacterChangedState(Character character, Character.State newState, Character.State prevState)
    {
        base.HandleCharacterChangedState(character, newState, prevState);

        // When leaving Idle, rotation restarts from the original and gets a random yaw of 3 to 15
        // degrees.
        if (characterLogic != null && prevState == Character.State.Idle)
        {
            myTransform.localRotation = initialRotation;

            myTransform.RotateAround(myTransform.position, Vector3.up, Random.Range(0f, 12f) + 3f);

            if (characterLogic.currentDirection == Character.Direction.UpLeft
                || characterLogic.currentDirection == Character.Direction.DownRight)
            {
                myTransform.RotateAround(myTransform.position, Vector3.up, 90);
            }
        }
    }
}
