/*
 * Parents characters under one container transform and moves them together. When the container
 * passes a chunk bound on an axis, it is shifted back by that bound and every character is shifted
 * forward by the same amount. This keeps the container's offset inside the bounds while the
 * characters' offset from its parent stays the same. Awake must run before other members are used,
 * because it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterManager : MonoBehaviour
{
	private List<Character> _characters;
	public List<Character> characters
	{
		get { return _characters;}
	}
	
	private Transform myTransform;
	
	public void Reset()
	{
		myTransform.localPosition = Vector3.zero;
	}
	
	public void MoveAll(Vector3 mov)
	{
		Vector3 newPos = myTransform.localPosition;
		
		// Apply movement
		newPos += mov;
	
		// Check bounds		
		Vector3 overFlow = Vector3.zero;
		// For example, if Chunk.sizeRight were 10 and newPos.x 12, overFlow.x is 10, the container
		// ends at 2, and each character's local x grows by 10.
		if(newPos.x >= Chunk.sizeRight)
		{
			overFlow.x = Chunk.sizeRight;
		}
		else if(newPos.x <= -Chunk.sizeRight)
		{
			overFlow.x = -Chunk.sizeRight;
		}
		
		if(newPos.y >= Chunk.height)
		{
			overFlow.y = Chunk.height;
		}
		else if(newPos.y <= -Chunk.height)
		{
			overFlow.y = -Chunk.height;
		}
		
		if(newPos.z >= Chunk.sizeLeft)
		{
			overFlow.z = Chunk.sizeLeft;
		}
		else if(newPos.z <= -Chunk.sizeLeft)
		{
			overFlow.z = -Chunk.sizeLeft;
		}
		
		if(overFlow != Vector3.zero)
		{
			newPos -= overFlow;
		
			for(int i = 0; i < _characters.Count; ++i)
			{
				Vector3 newCharPos = _characters[i].transform.localPosition;
				newCharPos += overFlow;
				_characters[i].transform.localPosition = newCharPos;
			}
		}

		myTransform.localPosition = newPos;
	}
	
	public void AddCharacter(Character character)
	{
		if(character == null)
		{
			Debug.LogError("Cannot add null character.");
			return;
		}
		
		if(_characters.Contains(character))
		{
			Debug.LogError("Cannot add a character which is already added.", character.gameObject);
			return;
		}
		
		// Reparenting lets MoveAll move this character with the container.
		character.transform.SetParent(myTransform);
		
		_characters.Add(character);
	}
	
	public bool RemoveCharacter(Character character)
	{
		// This only drops the character from the list and does not unparent its transform.
		return _characters.Remove(character);
	}
	
	public bool ContainsCharacter(Character character)
	{
		return _characters.Contains(character);
	}
	
	public int CharacterCount()
	{
		return _characters.Count;
	}
	
	void Awake()
	{
		_characters = new List<Character>();
		myTransform = transform;
	}
}
