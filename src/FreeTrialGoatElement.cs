/*
 * Shows an item on a Goat model as a UI preview that spins about its vertical axis once every
 * eight seconds of real time.
 */
using UnityEngine;

[RequireComponent(typeof(Goat))]
public class FreeTrialGoatElement : MonoBehaviour 
{
	private Goat myGoat;
	public ItemData itemData
	{
		get
		{
			return _itemData;
		}
		set
		{
			_itemData = value;
			// myGoat is assigned only here, so Update depends on itemData having been set first.
			myGoat = GetComponent<Goat>();
			LoadItemIntoView();
		}
	}
	private ItemData _itemData;

	private float rotationPeriod = 8f;

	void Update()
	{
		Transform t = myGoat.transform;
		Vector3 eulerRot = t.localRotation.eulerAngles;
		// Real time ignores timeScale. At 10 s, Repeat gives 2, and 2 / 8 * 360 sets the yaw to 90
		// degrees.
		eulerRot.y = Mathf.Repeat( Time.realtimeSinceStartup , rotationPeriod ) / rotationPeriod * 360;
		t.localRotation = Quaternion.Euler( eulerRot );
	}

	private void LoadItemIntoView()
	{	
		myGoat.ApplyItem( _itemData );
		SetLayerRecursively( myGoat.gameObject, LayerMask.NameToLayer("UI") );
		AudioListener audioListener = GetComponentInChildren<AudioListener>();
		if( audioListener != null )
		{
			audioListener.enabled = false;
		}
	}

	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively( child.gameObject , newLayer );
		}
	}
} 
