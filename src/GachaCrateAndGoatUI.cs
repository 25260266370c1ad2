/*
 * Plays the crate-open animation and, after delayEnableGoat seconds, reveals the goat and starts
 * its animation; Reset returns both to the closed, hidden state.
 */
using UnityEngine;

public class GachaCrateAndGoatUI : MonoBehaviour {

	public Animator crateAnimator;
	public GachaGoatElement goat;
	public float delayEnableGoat = 1.0f;
	private float goatAppearRemaining;
	
	public void Reset(){
		goat.gameObject.SetActive(false);
		crateAnimator.Play("idle", 0 , 0f);
		goatAppearRemaining = 0f;
	}
	
	public void Open(){
		crateAnimator.Play("open", 0 , 0f);
		goatAppearRemaining = delayEnableGoat;
	}

	void Update(){
		if( goatAppearRemaining > 0 ){
			goatAppearRemaining -= Time.deltaTime;
			if( goatAppearRemaining <= 0 ){
				goat.gameObject.SetActive(true);
				goat.PlayGoatAnimation();
			}
		}
	}
}
