/*
 * Base view tied to a character's logic, with virtual hooks that the logic's events can call. Only
 * the state change hook does anything here, passing it on to vfxSpawner. The other hooks are
 * empty, so subclasses override them as needed.
 */
using UnityEngine;


public class CharacterView : MonoBehaviour
{
	public CharacterVfxSpawner vfxSpawner;
	
	#region Properties
	private Character _characterLogic;
	public Character characterLogic
	{
		get { return _characterLogic;}
		set { _characterLogic = value;}
	}
	#endregion
	
	#region Virutals
	/// <summary>
	/// Empty by default; subclasses add their own work for a reused view.
	/// </summary>
	public virtual void OnReuse()
	{
	}
	
	public virtual void HandleCharacterChangedState(Character character, Character.State newState, Character.State prevState)
	{
		// Needs vfxSpawner to be assigned, since this call goes to it directly.
		vfxSpawner.HandleCharacterChangedState(character, newState, prevState);
	}
	
	public virtual void HandleCharacterChangedDirection(Character character, Character.Direction newDirection, Character.Direction oldDirection)
	{
	}
	
	public virtual void HandleCharacterWillEnterTile(Character character, TileLogic tile)
	{
	}
	
	public virtual void HandleCharacterEnteredTile(Character character, TileLogic tile)
	{
	}
	
	public virtual void HandleCharacterExitedTile(Character character, TileLogic tile)
	{
	}
	#endregion
}
