/*
 * Times labelled laps from construction and logs them with the total only if the total exceeds a
 * threshold; as a struct, calling Mark on a copy leaves the original unchanged.
 */
using UnityEngine;

public struct DebugPerf
{
	string _prefix;
	float timestamp0;
	float timestamp;
	string outputStr;
	int count;
	
	public DebugPerf(string prefix) {
		_prefix = prefix;
		timestamp0 = Time.realtimeSinceStartup;
		timestamp = timestamp0;
		outputStr = "";
		count = 0;
	}
	
	public void Mark(string id=null) {
		if(id == null) {
			// Unnamed marks use the running count as their label, e.g. 0, then 1.
			id = count.ToString();
		}
		
		count ++;
		outputStr += ", (" + id + "): " + (Time.realtimeSinceStartup - timestamp);
		timestamp = Time.realtimeSinceStartup;
	}
	
	public void EndAndPrint(float ifSecondsOver=0.0f) {
		float t = Time.realtimeSinceStartup - timestamp0;
		if(t > ifSecondsOver) {
			// Adds a closing lap from the last mark before logging.
			this.Mark();
			Debug.Log(_prefix + " total = " + t + outputStr);
		}
	}
}
