/*
 * Base class for collectable items sitting on a tile. It tracks whether the item has been
 * collected and forwards collection to its current view. A ViewReplacement supplies the view, and
 * its OnViewChanged event keeps pickupView pointing at the newest one until OnDestroy
 * unsubscribes. DoReuse clears the collected flag so pooled instances can be collected again.
 */
using UnityEngine;

[RequireComponent(typeof(ViewReplacement))]
public class Pickup : MonoBehaviour 
{
	private PickupView _pickupView;
	public PickupView pickupView { get { return _pickupView; } }

	private GameObject _tile;
	public GameObject tile 
	{ 
		get 
		{ 
			return _tile; 
		}
		set 
		{ 
			// A new tile reparents the pickup and centres it on that tile; setting null leaves the
			// parent alone, so Cleanup detaches it separately.
			if (_tile != value) 
			{
				_tile = value;

				if (_tile != null) 
				{
					myTransform.SetParent(_tile.transform);	
					myTransform.localPosition = Vector3.zero;
				}
			}
		}
	}

	public bool disappearWhenCollected = true;	
	public bool blocksTileVfx = true;
	
	private bool pickedUp = false;
	private Transform myTransform;

	private ViewReplacement viewReplacement;

	public virtual void DoReuse()
	{
		pickedUp = false;

		if (_pickupView != null) 
		{
			_pickupView.OnReuse();
		}
	}

	public virtual void Cleanup()
	{
		tile = null;
		if (myTransform != null) 
		{
			myTransform.SetParent(null);
		}
	}

	public virtual void HandlePickedUpByPlayer(Goat goat, TileLogic tile)
	{
		// Ignores repeat collections until DoReuse resets the flag.
		if (!pickedUp) 
		{
			pickedUp = true;

			if (_pickupView != null) 
			{
				_pickupView.HandlePickedUpByPlayer(goat, tile);
			}
		}
	}

	void HandleOnViewChanged(GameObject previousView, GameObject newView)
	{
		_pickupView = newView.GetComponent<PickupView>();
	}

	protected virtual void Awake()
	{
		myTransform = transform;
		viewReplacement = GetComponent<ViewReplacement> ();

		if (viewReplacement != null) 
		{
			viewReplacement.OnViewChanged += HandleOnViewChanged;
			_pickupView = viewReplacement.viewReference.GetComponent<PickupView>();
		}
	}

	protected virtual void OnDestroy()
	{
		Cleanup();

		if (viewReplacement != null) 
		{
			viewReplacement.OnViewChanged -= HandleOnViewChanged;
		}

		_pickupView = null;
	}
}
