/*
 * Declares the input checks every goat controller must answer and keeps one control scheme shared
 * by all of them. Each instance reloads that scheme from player preferences in Awake.
 */
using UnityEngine;

public abstract class AGoatControls : MonoBehaviour
{
	public enum ControlSchemes { LeftRightTap_plus_Swipe, FourWayTap_plus_Swipe, FourWayTap_only, Swipe_only, TapForward_plus_Swipe, Count }
	public static ControlSchemes controlScheme;

	public abstract void Reset();
	
	public abstract void UpdateControls();

	public abstract bool InputCommandUpLeft();
	public abstract bool InputCommandUpRight();
	public abstract bool InputCommandDownLeft();
	public abstract bool InputCommandDownRight();
	public abstract Character.Direction InputCommandCrouch();

	void Awake()
	{
		LoadControlScheme();
	}

	static public void LoadControlScheme()
	{
		// A missing key reads as 0, which selects LeftRightTap_plus_Swipe.
		controlScheme = (ControlSchemes) PlayerPrefs.GetInt("settings_control_scheme");
	}

	static public void SaveControlScheme()
	{
		PlayerPrefs.SetInt("settings_control_scheme", (int)controlScheme);
		PlayerPrefs.Save();
	}

	static public void NextControlScheme()
	{
		int scheme = (int)controlScheme;
		// Count is 5, so from TapForward_plus_Swipe (4) the next scheme is (4+1)%5 = 0. Count
		// itself is never stored.
		scheme = (scheme + 1) % ((int)ControlSchemes.Count);
		controlScheme = (ControlSchemes)scheme;
		SaveControlScheme();
	}
}
