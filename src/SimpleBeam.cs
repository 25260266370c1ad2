using UnityEngine;

/// <summary>
/// Keeps a two-point line stretched between two transforms.
/// </summary>
public class SimpleBeam : MonoBehaviour
{
	public LineRenderer	myLine;
	public Transform	myStart;
	public Transform	myEnd;

	// Use this for initialization
	void Start() {	
	}
	
	// Update is called once per frame
	void Update () {
		// Set every frame so the beam follows moving endpoints; myLine needs at least two
		// positions.
		myLine.SetPosition(0, myStart.position);
		myLine.SetPosition(1, myEnd.position);
	}
}
