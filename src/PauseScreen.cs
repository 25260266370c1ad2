/*
 * Drives a pause overlay through a fixed sequence. Show fades the background in behind a pause
 * symbol, and it stays there until Unpause starts a 3-2-1 countdown in which each number shows for
 * one real-time second. Then the background fades out, OnUnpaused fires, and the object
 * deactivates. Every change goes through SetState, which sets the visuals, resets both timers and
 * raises the event. Update fades the alpha and moves the timed states forward in enum order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(GraphicRaycaster))]
public class PauseScreen : MonoBehaviour {
	public Image background;
	public GameObject pauseSymbol;
	public Text number3Label;
	public Text number2Label;
	public Text number1Label;
	public Button fullScreenButton;

	public event Action OnUnpaused;
	
	enum State {
		Paused,
		Three,
		Two,
		One,
		Fadeout,
		Done
	}
	private State currentState = State.Done;
	
	private float stateElapsedTime;
	private float stateBeginTimestamp;
	private float bgInitialAlpha;

	public void Show() {
		SetState(State.Paused);
	}

	public void Hide() {
		SetState(State.Done);
	}

	public bool IsPaused() {
		// Fadeout already counts as unpaused, because OnUnpaused fires as soon as it begins.
		return currentState != State.Done && currentState != State.Fadeout;
	}

	public void Unpause() {
		if (currentState == State.Paused) {
			SetState(State.Three);
		}
	}

	void Awake() {
		gameObject.SetActive(false);
		// Kept as the target of both fades and as the backdrop alpha during the countdown.
		bgInitialAlpha = background.color.a;
	}
	
	void SetState(State newState) {
		if (newState == State.Paused) {
			gameObject.SetActive(true);
			SetBGAlpha(0);
			pauseSymbol.SetActive(true);
			number3Label.color = Color.clear;
			number2Label.color = Color.clear;
			number1Label.color = Color.clear;
			fullScreenButton.interactable = true;
			GetComponent<GraphicRaycaster>().enabled = true;
		} else if (newState == State.Three) {
			SetBGAlpha(bgInitialAlpha);
			pauseSymbol.SetActive(false);
			number3Label.color = Color.white;
			fullScreenButton.interactable = false;
		} else if (newState == State.Two) {
			number3Label.color = Color.clear;
			number2Label.color = Color.white;
		} else if (newState == State.One) {
			number2Label.color = Color.clear;
			number1Label.color = Color.white;
		} else if (newState == State.Fadeout) {
			number1Label.color = Color.clear;
			GetComponent<GraphicRaycaster>().enabled = false;
		} else if (newState == State.Done) {
			gameObject.SetActive(false);
		}
		
		currentState = newState;
		stateElapsedTime = 0;
		stateBeginTimestamp = Time.realtimeSinceStartup;

		// Raised after currentState is set, so handlers that call IsPaused see false.
		if (currentState == State.Fadeout) {
			if (OnUnpaused != null) {
				OnUnpaused();
			}
		}
	}
	
	void Update() {
		// The fade clock adds a fixed 1/30 on each Update call, so the fade's pace follows the
		// call count, while the state steps below use real time.
		stateElapsedTime += 1/30.0f;
		
		if (currentState == State.Paused) {
			// Example: with bgInitialAlpha 0.6, the alpha reaches 0.6 after 9 calls (9/30 × 2 =
			// 0.6).
			SetBGAlpha(Mathf.Clamp(stateElapsedTime * 2, 0, bgInitialAlpha));
		} else if (currentState == State.Fadeout) {
			SetBGAlpha(Mathf.Clamp(bgInitialAlpha - (stateElapsedTime * 2), 0, bgInitialAlpha));
		}
		
		if (Time.realtimeSinceStartup - stateBeginTimestamp >= 1) {
			if (currentState == State.Three || currentState == State.Two || currentState == State.One || currentState == State.Fadeout) {
				// Relies on the enum order Three, Two, One, Fadeout, Done, taking one step per
				// real second, while Paused and Done wait here.
				SetState((State)((int)currentState + 1));
			}
		}
	}
	
	void SetBGAlpha(float value) {
		Color c = background.color;
		c.a = value;
		background.color = c;
	}
}
