/*
 * Raises a water plane along y each physics step, stopping at maxY. It starts at the fast speed
 * and eases toward the normal speed once above fastWaterThreshold. Once the water reaches drownY,
 * it sets the goat drowning. Reset must be called to place it at initialY and set the starting
 * speed; ChangeHeight shifts it directly.
 */
using UnityEngine;

public class RisingWater : MonoBehaviour 
{
	public float initialY = -6.0f;
	public float normalRisingSpeed = 0.9f;
	public float fastRisingSpeed = 5.0f;
	public float maxY = 6.9f;
	public float minY = -6.0f;
	public float fastWaterThreshold = -5.0f;
	public float drownY = 1.5f;

	float waterSpeed;

	public void Reset()
	{
		this.transform.position = Vector3.up * initialY;
		waterSpeed = fastRisingSpeed;
	}

    public void ChangeHeight(float value)
    {
        Vector3 pos = this.transform.position;
        pos.y += value;
        pos.x = 0;
        pos.z = 0;
        this.transform.position = pos;
    }

	void FixedUpdate()
	{
		Vector3 pos = this.transform.position;

		float prevY = pos.y;

        // OUCH! That burns!
		if (prevY >= drownY)
		{
			Goat goat = GameController.singleton.goat;
			if (!goat.IsDying() && !goat.IsDead())
			{
				goat.SetGoatState(Goat.GoatState.Drowning);
			}	
		}

		if (prevY < maxY)
		{
			// Water below minY is snapped up to minY before rising.
			if (prevY < minY)
			{
				pos.y = minY;
			}
			else 
			{
				if (prevY < fastWaterThreshold)
				{
					// Lerping with factor fixedDeltaTime*6 closes part of the gap each step; for
					// example, a 0.02 s step closes 0.12 of it.
					waterSpeed = Mathf.Lerp(waterSpeed, fastRisingSpeed, Time.fixedDeltaTime * 6);
				}
				else
				{
					waterSpeed = Mathf.Lerp(waterSpeed, normalRisingSpeed, Time.fixedDeltaTime * 6);
				}
			}

			pos.y += waterSpeed * Time.fixedDeltaTime;
			
			pos.x = 0;
			pos.z = 0;
			
			this.transform.position = pos;
		}
	}
}
