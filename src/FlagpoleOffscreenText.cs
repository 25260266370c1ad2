/*
 * Writes the goat's altitude, rounded to the nearest ten, to a text mesh. It refreshes only when
 * the altitude changes during gameplay while the goat is alive and not falling.
 */
using UnityEngine;

public class FlagpoleOffscreenText : MonoBehaviour 
{
	public TextMesh textMesh;
	int lastAltitude = -1;

	void Update()
	{
		if (AppStates.singleton != null && AppStates.singleton.currentState == AppStates.State.Gameplay && lastAltitude != GameController.singleton.goat.worldY && GameController.singleton.goat.currentState != Character.State.Falling && GameController.singleton.goat.IsAlive())
		{
			lastAltitude = GameController.singleton.goat.worldY;
			int roundedAlt = Mathf.RoundToInt(lastAltitude / 10.0f) * 10;
			// Altitudes 65 to 85 all display 75; for example, 68 would otherwise round to 70.
			if (lastAltitude >= 65 && lastAltitude <= 85)
			{
				roundedAlt = 75;
			}

			textMesh.text = roundedAlt.ToString();
		}
	}
}
