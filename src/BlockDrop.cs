/*
 * Moves a block up and down along its local Y axis in fixed steps, pausing between moves. OnEnable
 * puts it at height 5 heading down. It falls at speed units per second to minHeight, waits
 * waitTime, rises at half speed to maxHeight, waits again, and repeats. On arrival the position is
 * clamped, and previousState tells the Wait phase which direction to take next.
 */
using UnityEngine;

public class BlockDrop : MonoBehaviour {
	
	public enum DropBlockState { Down, Up, Wait };

	public float speed = 1.0f;
	public float maxHeight = 5.0f;
	public float minHeight = 1.0f;
	
	public float waitTime = 0.5f;
	private float waitTimeElapsed = 0.0f;

	public DropBlockState thisState;
	DropBlockState previousState;
	
	Vector3 myPos = new Vector3();

	public bool IsWaiting() {
		return this.thisState == DropBlockState.Wait;
	}

	void OnEnable(){
		this.transform.localPosition = new Vector3(0, 5, 0);
		thisState = DropBlockState.Down;
		this.waitTimeElapsed = 0;
	}
	
	void FixedUpdate () {

		Vector3 delta = Vector3.zero;

		switch(this.thisState){
		case DropBlockState.Down:

			// Backwards (Down)
			delta = new Vector3(0, speed * Time.fixedDeltaTime, 0);
			this.transform.localPosition -= delta;
			
			// Is Completed? Is overshoot?
			if(this.transform.localPosition.y <= minHeight){
				// Snapping also zeroes x and z, so the block stays on its parent's vertical axis.
				this.transform.localPosition = new Vector3(0, minHeight, 0);
				previousState = thisState;
				thisState = DropBlockState.Wait;
			}
			break;
		case DropBlockState.Up:

			// Forwards (Up)
			delta = new Vector3(0, ( speed * 0.5f) * Time.fixedDeltaTime, 0);
			this.transform.localPosition += delta;
			
			// Is Completed? Is overshoot?
			if(this.transform.localPosition.y >= maxHeight){
				this.transform.localPosition = new Vector3(0, maxHeight, 0);
				previousState = thisState;
				thisState = DropBlockState.Wait;
			}
			break;
		case DropBlockState.Wait:
			
			// Wait
			this.waitTimeElapsed += Time.fixedDeltaTime;
			
			if(this.waitTimeElapsed >= this.waitTime){
				
				// After a drop previousState is Down, so the else branch sends the block up; after
				// a rise, this branch sends it down.
				if(this.previousState == BlockDrop.DropBlockState.Up){
					this.thisState = BlockDrop.DropBlockState.Down;
					this.previousState = BlockDrop.DropBlockState.Wait;
				}else{
					this.thisState = BlockDrop.DropBlockState.Up;
					this.previousState = BlockDrop.DropBlockState.Wait;
				}
				
				this.waitTimeElapsed = 0;
			}
			
			break;
		default:
			break;
		}
		
	}
	
}
