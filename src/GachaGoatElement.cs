/*
 * Applies an item to a Goat model and, on reveal, plays "excited" if the player did not own the
 * item when it was assigned, otherwise "idle".
 */
using UnityEngine;

public class GachaGoatElement : MonoBehaviour {

	public Goat goat;
	public ItemData itemData{
		get{
			return _itemData;
		}
		set
		{
			_itemData = value;
			LoadItemIntoView();
		
			// Ownership is checked at assignment time, so a later grant of the item does not
			// change the animation.
			newItem = !ItemCatalog.singleton.DoesPlayerOwnItem( _itemData.id );
		}
	}
	private ItemData _itemData;

	// Most god-awful name EVER
	private bool newItem; 
	
	public void PlayGoatAnimation(){
		Animator animator = goat.GetComponentInChildren<Animator>();
		if( animator != null ){
			if( newItem ){
				animator.Play("excited");
			}
			else{
				animator.Play("idle");
			}
		}
	}
		
	
	private void LoadItemIntoView(){
		if( goat != null ){	goat.ApplyItem( _itemData ); }
	}

}
