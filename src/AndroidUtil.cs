/*
 * Reports whether the Escape key, which Unity maps to Android's back button, went down this frame.
 */
using UnityEngine;

public class AndroidUtil
{
	public static bool BackPressed() {
		return Input.GetKeyDown(KeyCode.Escape);
    }
}
