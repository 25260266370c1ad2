using UnityEngine;

public class HudFps : MonoBehaviour {
	public float updateInterval = 0.5f;

	float accum = 0.0f;
	int frames = 0;
	float timeLeft;
	string fpsString = "----";
	float fps = 0;

	void Start()
	{
		timeLeft = updateInterval;
	}

	void Update()
	{
		timeLeft -= Time.deltaTime;
		// Averages per-frame rates, not frames over elapsed time; a paused frame (deltaTime 0)
		// counts as zero.
		accum += Time.deltaTime > 0f ? Time.timeScale / Time.deltaTime : 0f;
		++frames;

		if (timeLeft <= 0.0)
		{
			fps = accum / frames;
			fpsString = System.String.Format("{0:F2} FPS", fps);
			timeLeft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}

	void OnGUI()
	{
		// Red or yellow for the label alone; the colour is put back after it.
		Color color = GUI.color;
		if (fps < 20)
			GUI.color = Color.red;
		else if (fps < 30)
			GUI.color = Color.yellow;
		// 80x30 box anchored 40 px above the bottom-right corner.
		GUILayout.BeginArea(new Rect(Screen.width - 80, Screen.height - 40, 80, 30));
		GUILayout.Label(fpsString);
		GUILayout.EndArea();
		GUI.color = color;
	}
}
