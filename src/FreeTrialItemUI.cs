/*
 * Drives the free-trial offer. Show picks Offer when nothing is being tried, so three random
 * unowned goats are offered and a tap records the chosen item; later calls to Show advance one
 * step, to BuyNow and then LastChance, each offering the purchase with bonus coins. BuyItemPressed
 * enters WaitingForPurchase and sends the request, whose callbacks either grant coins and mark the
 * item owned and selected, or go through the error or warning state back to the earlier offer
 * state. CanShow decides whether to show at all, using a death count kept in PlayerPrefs and the
 * static readyToShow set by PlayerDied.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FreeTrialItemUI : MonoBehaviour {

	/// <summary>
	/// Order matters: Show advances by adding one to the current value and Hide compares against
	/// LastChance, so moving members changes both.
	/// </summary>
	public enum State{
		Offer,
		BuyNow,
		LastChance,
		WaitingForPurchase,
		PurchaseError,
		PurchaseWarning,
		PurchaseSuccessful,
		Done
	}

	public State currentState{
		get{ return _currentState; } 
	}
	private State _currentState;
	private float _stateElapsedTime;
	/// <summary>
	/// This is the offer state to return to after a failed or warned purchase, saved on entering
	/// WaitingForPurchase.
	/// </summary>
	private State _prevOfferState;

	public GameObject offerRoot;
	public GameObject buyNowRoot;
	public Button buyButton;

	public FreeTrialGoatElement offerGoat1;
	public FreeTrialGoatElement offerGoat2;
	public FreeTrialGoatElement offerGoat3;
	public FreeTrialGoatElement buyNowGoat;
	public Text goatName;
	public Text priceLabel;
	public Text bonusCoinsLabel;
	public System.Action<ItemData> OnOfferItemPressed;

	private ItemData tryingItem;
	private int bonusCoinsAmount = 250;

	private static bool readyToShow;      // using a static so we can display the offer as a delayed pot-death-like event

	public void SetState( State newState ){
		
		// show the root object if we're in an active state
		offerRoot.SetActive( (newState == State.Offer) );
		buyNowRoot.SetActive( !(newState == State.Offer) );
		
		if( newState == State.Offer)
		{
			// ReservoirSample reads the first three entries unconditionally, so this needs at
			// least three unowned items; CanShow returns false below three.
			List<ItemData> unowned = ItemCatalog.singleton.GetItemsNotOwned();
			ItemData[] randomItems = ReservoirSample( unowned , 3 ).ToArray();
			
			// Goats
			offerGoat1.itemData = randomItems[0];
			offerGoat2.itemData = randomItems[1];
			offerGoat3.itemData = randomItems[2];
			
			// Metrics
			Dictionary<string, object> parameters = new Dictionary<string, object> { 
				{ "goat1" , offerGoat1.itemData.sku },
				{ "goat2" , offerGoat2.itemData.sku },
				{ "goat3" , offerGoat3.itemData.sku }
			};
			OurTracking.SendEvent("freetrial_offer", parameters);

			// Reset
			tryingItem = null;
		}
		else if( newState == State.BuyNow )
		{
			// Interactable
			buyButton.interactable = true;
			
			// TryItem must already have set tryingItem; Show reaches BuyNow only when it is
			// non-null.
			buyNowGoat.itemData = tryingItem;
			
			bonusCoinsLabel.text = string.Format("Buy now and get\n{0} bonus coins" , GetBonusCoinCount() );
			
			// Metrics
			Dictionary<string, object> parameters = new Dictionary<string, object> { 
				{ "sku" , tryingItem.sku },
				{ "bonus_coins" , GetBonusCoinCount() }
			};
			OurTracking.SendEvent("freetrial_buynow", parameters);
		}
		else if( newState == State.LastChance )
		{
			// Interactable
			buyButton.interactable = true;
			
			bonusCoinsLabel.text = string.Format("Last chance to get\n{0} bonus coins" , GetBonusCoinCount() );
			
			// Metrics
			Dictionary<string, object> parameters = new Dictionary<string, object> { 
				{ "sku" , tryingItem.sku },
				{ "bonus_coins" , GetBonusCoinCount() }
			};
			OurTracking.SendEvent("freetrial_lastchance", parameters);
		}
		else if( newState == State.WaitingForPurchase ){
			buyButton.interactable = false;
			GameController.singleton.hud.HideDeadButtons();
			// This saves the state being left, BuyNow or LastChance, because _currentState is
			// updated only at the end of this method.
			_prevOfferState = _currentState;
			
			// Metrics
			Dictionary<string, object> parameters = new Dictionary<string, object> { 
				{ "sku" , tryingItem.sku },
				{ "bonus_coins" , GetBonusCoinCount() }
			};
			OurTracking.SendEvent("freetrial_purchase", parameters);
		}
		else if( newState == State.PurchaseError )
		{
			OurMECO.singleton.ShowUnableToPurchaseDialog();
			GameController.singleton.hud.ShowDeadButtons();
			// Error and warning are never stored as the current state. The recursive call restores
			// the saved offer state, resets the timer and re-enables buyButton, and the early
			// return skips the assignment below.
			SetState( _prevOfferState );
			return;
		}
		else if( newState == State.PurchaseWarning ){
			OurMECO.singleton.ShowPurchaseWarningDialog();
			GameController.singleton.hud.ShowDeadButtons();
			SetState( _prevOfferState );
			return;
		}

		_currentState = newState;
		_stateElapsedTime  = 0f;
	}

	void Update()
	{	
		_stateElapsedTime += Time.deltaTime;
		// After a 2 s pause the listener is told once the flying coins have landed, or at 6 s at
		// the latest; the callback fires on every frame in which these conditions hold.
		if( currentState == State.PurchaseSuccessful && _stateElapsedTime > 2.0f )
		{
			if( WatchToEarnCoinSpawner.coinsInFlight == 0 || _stateElapsedTime >= 6f )
			{
				// Let the HUD know that the FreeTrialItemUI is keen to go
				if( OnOfferItemPressed != null ) 
				{
					OnOfferItemPressed(tryingItem);
				}
			}
		}
	}

	int GetBonusCoinCount(){
		
		if( ItemCatalog.singleton.HasGoldenGoat() ){
			return bonusCoinsAmount * 2;
		}
		else{
			return bonusCoinsAmount;
		}
	}

	/// <summary>
	/// The first sampleSize items fill the sample, then item i replaces a random slot with
	/// probability sampleSize/(i+1), giving each item an equal chance. With five items and size 3,
	/// item 3 draws from 0 to 3 and replaces a slot on three draws out of four.
	/// </summary>
	private List<ItemData> ReservoirSample( List<ItemData> items , int sampleSize ){	
		List<ItemData> sample = new List<ItemData>();
		for( int i = 0 ; i<sampleSize ; i++ ){
			sample.Add(items[i]);
		}
		
		for( int i = sampleSize ; i<items.Count ; i++ ){
			// Integer Random.Range excludes the maximum, so this draws from 0 through i.
			int index = UnityEngine.Random.Range(0,i+1);
			if( index < sampleSize ){
				sample[index] = items[i];
			}
		}
		return sample;
	}

	public void OfferButton1Pressed(){
		TryItem( offerGoat1.itemData , 1 );
	}
	
	public void OfferButton2Pressed(){
		TryItem( offerGoat2.itemData , 2 );
	}

	public void OfferButton3Pressed(){
		TryItem( offerGoat3.itemData , 3 );
	}

	/// <summary>
	/// This only records the choice and notifies the listener; the state stays Offer, so the next
	/// Show moves to BuyNow.
	/// </summary>
	private void TryItem( ItemData item , int buttonPosition ){
		tryingItem = item;

		goatName.text = item.name;
		priceLabel.text = item.GetLocalizedPrice();

		// Let the HUD know that a trial item was selected
		if( OnOfferItemPressed != null ) {
			OnOfferItemPressed(item);
		}
		
		// Metrics
		Dictionary<string, object> parameters = new Dictionary<string, object> { 
			{ "button_position" , buttonPosition },
			{ "sku" , item.sku }
		};
		OurTracking.SendEvent("freetrial_selected", parameters);
	}

	public void BuyItemPressed(){		
	
		ItemData item = tryingItem;
		
		print("HandleBuyButtonPressed: " + item.id + " price: "+item.price);

		// The state changes before the request is sent, so buyButton is disabled while the request
		// is pending.
		SetState( State.WaitingForPurchase );

		OurMECO.singleton.requestItemPurchase(item, delegate(bool success, string error) {
			print("FreeTrialItemUI's requestItemPurchase completion called: " + success +" error: "+error);
			if (success) {
				// Coins are added and saved before entering PurchaseSuccessful, whose timer then
				// runs in Update.
				RewardCoins();
				SetState( State.PurchaseSuccessful );
				
				// The item is marked owned and used without saving; selecting it then saves all
				// three.
				ItemCatalog.singleton.SetItemAsOwned(item.id, savePrefs: false);
				ItemCatalog.singleton.SetHasUsedItem(item.id, savePrefs: false);
				ItemCatalog.singleton.SetSelectedItem(item, true);
				
				OurGameCenter.PurchasedHat();
			}
			else{
				print("FreeTrialItemUI's requestItemPurchase callback from HandleItemPurchaseEvent: got an error: "+ error);
				SetState(State.PurchaseError);
			}
		}, delegate(string message) {
			print("FreeTrialItemUI's requestItemPurchase onWarning called: " + message);
			SetState(State.PurchaseWarning);
		});
	}

	private void RewardCoins(){
		GameController.singleton.hud.callToActionBanners.RewardFlyingCoins( bonusCoinsAmount );
		Score.singleton.AddCoins( bonusCoinsAmount );
		Score.singleton.Save();
	}

	public void StopFreeTrial() {
		tryingItem = null;
		_currentState = State.Done;
	}

	/// <summary>
	/// Clearing tryingItem from LastChance onward makes the next Show start over at Offer; from
	/// Offer or BuyNow the trial resumes at the next step.
	/// </summary>
	public void Hide()
	{
		this.gameObject.SetActive(false);

		//the free trial item dialog should never block permanently
		if (currentState >= State.LastChance)
			tryingItem = null;
	}

	public void Show()
	{
		readyToShow = false;      // setting it back to false so that after pot-death this won't show automatically

		ResetDeathCount();

		this.gameObject.SetActive(true);

		CallToActionBanner.isShowingSomething = true;

		if (tryingItem == null)
		{
			SetState( State.Offer );
		}
		else
		{
			// Offer plus one is BuyNow, and BuyNow plus one is LastChance.
			SetState( (State)currentState+1 );
		}

		PlayerPrefs.SetInt( FREE_TRIAL_HAS_SHOWN_KEY , 1 );
	}

	private const string FREE_TRIAL_HAS_SHOWN_KEY = "free_trial_has_shown";
	private const string FREE_TRIAL_DEATH_COUNT_KEY = "free_trial_death_count";

	public static bool HasShown()
	{
		return (PlayerPrefs.GetInt(FREE_TRIAL_HAS_SHOWN_KEY) == 1);
	}

	public bool CanShow()
	{
		if (!FeatureFlags.FREE_TRIAL_ENABLED)
			return false;

		// no goats left to offer
		if (ItemCatalog.singleton.GetItemsNotOwned().Count < 3)
			return false;

		// always show if user is in the middle of trying
		if (tryingItem != null)
			return true;

		// see if we are within our first free trial chance (haven't shown ever, ignoring the first CallToAction, have at most one goat)
		if ( !HasShown() && CallToActionBannerController.IsWinPrizeIgnored() && ItemCatalog.singleton.GetItemsOwnedCount() <= 1)
			return true;

		// see if we have reached the displaying criteria
		return (readyToShow);

	}

	/// <summary>
	/// The count persists in PlayerPrefs and Show zeroes it, but readyToShow is static and unsaved,
	/// so a relaunch clears it until the next death. For example, a stored 9 becomes 10 here and
	/// sets it.
	/// </summary>
	public void PlayerDied()
	{
		int deaths = GetDeathCount() + 1;
		PlayerPrefs.SetInt( FREE_TRIAL_DEATH_COUNT_KEY , deaths );

		readyToShow = (deaths >= 10);
	}

	private int GetDeathCount()
	{
		return PlayerPrefs.GetInt( FREE_TRIAL_DEATH_COUNT_KEY , 0 );
	}

	private void ResetDeathCount()
	{
		PlayerPrefs.SetInt( FREE_TRIAL_DEATH_COUNT_KEY , 0 );
	}

	public static bool CheatFreeTrialItem()
	{
		return false;
	}

}
