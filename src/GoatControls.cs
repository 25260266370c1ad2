using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns touches into four one-frame diagonal commands: short touches become taps by screen area,
/// long drags become swipes by direction.
/// </summary>
public class GoatControls : AGoatControls
{
	// The input commands, so that multiple things can poll for the same input state
	bool touchCommandUpLeft;
	bool touchCommandUpRight;
	bool touchCommandDownLeft;
	bool touchCommandDownRight;
	
	public float minDragToSwipeScreenPercent = 0.1f;
	public float maxTimeForcedTap = 0.02f;
	public float maxTapSqrRadiusScreenPercent = 0.03f;

	List<Touch> workTouchList = new List<Touch>();
	List<Touch> lastFrameTouches = new List<Touch>();

	Dictionary<int, List<Touch>> touchHistory = new Dictionary<int, List<Touch>>();
	Dictionary<int, float> touchElapsedTime = new Dictionary<int, float>();

	public override void Reset()
	{
		touchCommandUpLeft = false;
		touchCommandUpRight = false;
		touchCommandDownLeft = false;
		touchCommandDownRight = false;

		workTouchList.Clear();
		lastFrameTouches.Clear();
		touchHistory.Clear();
		touchElapsedTime.Clear();
	}

	public override void UpdateControls()
	{
		// Input commands reset every frame
		touchCommandUpLeft = false;
		touchCommandUpRight = false;
		touchCommandDownLeft = false;
		touchCommandDownRight = false;


		// gather the input commands from the current accumulated touches
		for(int i=0; i<Input.touches.Length; i++)
		{
			Touch t = Input.touches[i];
			if(ValidateTouch(t))
			{
				workTouchList.Add(t);
			}
		}

		// some new touches this frame, or we never cleared the histories for some reason
		for(int i=0; i<workTouchList.Count; i++)
		{
			Touch t = workTouchList[i];

			// If it's one we haven't seen, start a new history
			if(touchHistory.ContainsKey(t.fingerId))
			{
				// if there was a track existing of this touch already.. continue it
				UpdateTouch(t);
			}
			else
			{
				StartTouch(t);
			}

			// Remove array here - what is left at the end, are the touches we didn't get updates on,
			// and should be processed as completed/ended.
			// This should also happen the same exact frame in between updates, when an active touch is added.
			lastFrameTouches.RemoveAll(last => last.fingerId == t.fingerId);
		}

		// all the previous frame's touches that weren't updated this frame are all ended
		for(int i=0; i<lastFrameTouches.Count; i++)
		{
			EndTouch(lastFrameTouches[i]);
		}
		lastFrameTouches.Clear();

		for(int i=0; i<workTouchList.Count; i++)
		{
			Touch t = workTouchList[i];
			lastFrameTouches.Add(t);
		}
		workTouchList.Clear();
	}

	public override bool InputCommandUpLeft() { return touchCommandUpLeft; }
	public override bool InputCommandUpRight() { return touchCommandUpRight; }
	public override bool InputCommandDownLeft() { return touchCommandDownLeft; }
	public override bool InputCommandDownRight() { return touchCommandDownRight; }
	public override Character.Direction InputCommandCrouch() { return Character.Direction.None; }

	bool KeyCombination(KeyCode code1, KeyCode code2)
	{
		return Input.GetKey(code1) && Input.GetKeyDown(code2) ||
				Input.GetKeyDown(code1) && Input.GetKey(code2);
	}

	bool ValidateTouch(Touch t)
	{
		// If the finger was released validate it anyway
		if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) return true;

		// Make sure the touch is within the valid control area
		if(t.position.y > Screen.height - (Screen.height >> 5)) return false;
		if(t.position.x > Screen.width - (Screen.width >> 5)) return false;
		if(t.position.x < (Screen.width >> 5)) return false;

		return true;
	}

	void StartTouch(Touch t)
	{
		int fingerId = t.fingerId;

		if(touchHistory.ContainsKey(fingerId))
		{
			touchHistory[fingerId].Clear();
			touchElapsedTime[fingerId] = 0f;
		}
		else
		{
			touchHistory.Add(fingerId, new List<Touch>());
			touchElapsedTime.Add(fingerId, 0f);
		}

		touchHistory[fingerId].Add(t);
	}

	void UpdateTouch(Touch t)
	{
		int fingerId = t.fingerId;

		// make sure that we have a start touch etc
		if(touchHistory.ContainsKey(fingerId) && touchHistory[fingerId].Count > 0)
		{
			// if the touch ended - stop!!
			if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
			{
				EndTouch(t);
			}
			else
			{
				touchHistory[fingerId].Add(t);
				touchElapsedTime[fingerId] += t.deltaTime;

				Vector2 p0 = touchHistory[fingerId][0].position;
				Vector2 pN = touchHistory[fingerId][touchHistory[fingerId].Count-1].position;

				// even if we're in "release to jump" mode, we need to let go things like crouch the moment a swipe threshold is met
				int shortDimension = Mathf.Min(Screen.width, Screen.height);
				// A drag of 10% of the short side swipes, e.g. 108 pixels on a 1080 wide screen.
				float minDrag = shortDimension*minDragToSwipeScreenPercent;
				if(Vector2.SqrMagnitude(p0-pN) >= (minDrag*minDrag))
				{
					SwipeCommandVector(p0, pN);
					// History is cleared so one drag yields one swipe; the finger's later moves
					// start a new gesture.
					touchHistory[fingerId].Clear();
					touchElapsedTime[fingerId] = 0f;
				}
			}
		}
		else if(t.phase != TouchPhase.Canceled && t.phase != TouchPhase.Ended)
		{
			Debug.LogWarning("Hmn.. got an UpdateTouch before a StartTouch for fingerId "+fingerId);
			StartTouch(t);
		}
	}

	void EndTouch(Touch t)
	{
		int fingerId = t.fingerId;

		// make sure that we have a start touch etc
		if(touchHistory.ContainsKey(fingerId) && touchHistory[fingerId].Count > 0)
		{
			touchElapsedTime[fingerId] += t.deltaTime;

			Vector2 p0 = touchHistory[fingerId][0].position;

			// Two or fewer samples, or too short a hold, always count as a tap at the start point.
			if(touchHistory[fingerId].Count > 2 && touchElapsedTime[fingerId] > maxTimeForcedTap)
			{
				Vector2 pN = touchHistory[fingerId][touchHistory[fingerId].Count-1].position;

				int shortDimension = Mathf.Min(Screen.width, Screen.height);
				// Squared distance against 1080 * 0.03 = 32.4, so about 5.7 pixels of movement
				// still counts as a tap.
				if(Vector3.SqrMagnitude(p0-pN) <= (shortDimension*maxTapSqrRadiusScreenPercent))
				{
					TapCommandAt(p0);
				}
				else
				{
					SwipeCommandVector(p0, pN);
				}
			}
			else
			{
				TapCommandAt(p0);
			}

			touchHistory[fingerId].Clear();
			touchElapsedTime[fingerId] = 0f;
		}
		else
		{
			Debug.LogWarning("Hmn.. got an EndTouch before a StartTouch for fingerId "+fingerId);
		}
	}

	void TapCommandAt(Vector2 pos)
	{
		bool isLeft = pos.x < (Screen.width >> 1);
		// Only the lowest quarter of the screen means down; the rest means up.
		bool isDown = pos.y < (Screen.height >> 2);

		CombineCoordinateCommand(isLeft, isDown);
	}

	void SwipeCommandVector(Vector2 p0, Vector2 pN)
	{
		bool isLeft = pN.x < p0.x;
		bool isDown = pN.y < p0.y;

		CombineCoordinateCommand(isLeft, isDown);
	}

	void CombineCoordinateCommand(bool left, bool down)
	{
		if(left)
		{
			if(down) touchCommandDownLeft = true;
			else touchCommandUpLeft = true;
		}
		else
		{
			if(down) touchCommandDownRight = true;
			else touchCommandUpRight = true;
		}
	}
}
