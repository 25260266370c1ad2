/*
 * Moves this object to trail the goat in each LateUpdate, easing toward a target point, and passes
 * shake requests to the GameCameraView it finds through ViewReplacement. Awake caches the
 * transform and view and subscribes to view changes so that the view stays current, and OnDestroy
 * unsubscribes. While the goat sinks, the target is the tile under it; while it falls, dies or is
 * dead, the camera stays where it is.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

	private Transform myTransform;

	private GameCameraView _view;

	private ViewReplacement viewReplacement;

	public float lerpSpeed = 6;

	public float shakeIntensity = 0.07f;

	public float shakeDecay = 0.17f;

	public GameCameraView view { get { return _view; } }
		
	//----------------------------------------

	public void Reset() {
		myTransform.position = Vector3.zero;
	}
	
	public void JumpToPosition() {
		Goat goat = GameController.singleton.goat;
		TileLogic tile = GameController.singleton.level.GetTileAt( goat.worldX, goat.worldZ );
		if( tile != null ) {
			myTransform.position = tile.transform.position;
		}
	}

	public void Shake() {
		if( _view != null ) {
			_view.Shake( shakeIntensity, shakeDecay );
		}
	}
	//----------------------------------------

	void LateUpdate() {
		Goat goat = GameController.singleton.goat;
		if(goat.currentState == Goat.State.Sinking) {	
			TileLogic tile = GameController.singleton.level.GetTileAt( goat.worldX, goat.worldZ );
			if( tile != null ) {
				Vector3 tilepos = tile.transform.position;
				// Lerp with t = deltaTime × lerpSpeed eases toward the target instead of snapping
				// to it: at 60 fps and a speed of 6, t is 0.1, so each frame closes a tenth of the
				// gap.
				myTransform.position = Vector3.Lerp( myTransform.position, tilepos, Time.deltaTime * lerpSpeed); 
			}
		}
		//Don't follow the goat 
		else if(goat.currentState != Goat.State.Falling &&
				goat.currentState != Goat.State.Dying &&
				goat.currentState != Goat.State.Dead) {
			Vector3 goatpos = goat.transform.position;
			goatpos.y -= goat.jumpOffsetY;

			if( goat.previousState == Goat.State.JumpWithoutTarget && goat.targetTile != null ) {
				float start = goatpos.y;
				float end = goat.targetTile.transform.position.y;
				// Rescales frame progress so that the height runs from the current y to the target
				// tile's y over the second half of the jump: with JumpFrameCount 20, frame 10
				// gives mapped 0 (start) and frame 15 gives mapped 0.5 (halfway).
				float progress = ((float)goat.elapsedStateFixedUpdates / goat.JumpFrameCount) - 0.5f;
				float mapped = progress * 2.0f;
				goatpos.y = start * ( 1.0f - mapped ) + end * mapped;
			}
			myTransform.position = Vector3.Lerp( myTransform.position, goatpos, Time.deltaTime * lerpSpeed); 
		}
	}

	//------------------------------------------

	void HandleOnViewChanged(GameObject previousView, GameObject newView) {
		_view = newView.GetComponent<GameCameraView>();
	}

	//-------------------------------------------

	void Awake() {
		myTransform = transform;

		viewReplacement = GetComponent<ViewReplacement>();
		if( viewReplacement != null ) {
			viewReplacement.OnViewChanged += HandleOnViewChanged;
			_view = viewReplacement.viewReference.GetComponent<GameCameraView>();
		}
	}

	void OnDestroy() {
		_view = null;
		
		if( viewReplacement != null ) {
			viewReplacement.OnViewChanged -= HandleOnViewChanged;
		}
	}
}
