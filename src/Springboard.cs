/*
 * Launches the goat when collected. The springboard's y rotation picks one of four diagonal
 * directions, and the goat jumps to the next valid tile that way. The grass meter is locked
 * briefly, and the movement queue is cleared after a delay scaled by the tiles travelled.
 */
using UnityEngine;

public class Springboard : Pickup 
{
	public float lockGrassMeterTime = 0.5f;
	float clearMovementQueueInTime = 0.0f;
	
	public override void HandlePickedUpByPlayer(Goat goat, TileLogic tile)
	{
		base.HandlePickedUpByPlayer(goat, tile);
		// Resetting the collected flag at once lets the springboard fire again.
		base.DoReuse();

		Vector3 angles = this.transform.localRotation.eulerAngles;
		// For example, 90° gives UpRight, 180° DownRight and 270° DownLeft, while 315° to 45°
		// keeps UpLeft.
		angles.y = Mathf.Repeat(angles.y + 360.0f, 360.0f);

		Character.Direction jumpDir = Character.Direction.UpLeft;

		if (angles.y >= 45.0f && angles.y < 135.0f)
		{
			jumpDir = Character.Direction.UpRight;
		}
		else if (angles.y >= 135.0f && angles.y < 225.0f)
		{
			jumpDir = Character.Direction.DownRight;
		}
		else if (angles.y >= 225.0f && angles.y < 315.0f)
		{
			jumpDir = Character.Direction.DownLeft;
		}

        JumpDistance sd = GameController.singleton.goat.JumpToNextValidTileInDirection(jumpDir);

        OurGameCenter.SpringboardJump(sd);

        int tileCount = sd.total;

		// Five tiles give 0.25 s before FixedUpdate clears the queue.
		clearMovementQueueInTime = tileCount * 0.05f;

		GrassMeter.singleton.LockMeterForSeconds(lockGrassMeterTime);
	}

	void FixedUpdate()
	{
		if (clearMovementQueueInTime > 0)
		{
			clearMovementQueueInTime -= Time.fixedDeltaTime;

			if (clearMovementQueueInTime <= 0)
			{
				GameController.singleton.ClearMovementQueue();
			}
		}
	}
}
