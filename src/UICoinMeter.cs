/*
 * Holds a Text label and a HudCoins reference, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinMeter : MonoBehaviour {
	public Text label;
	public HudCoins hudCoins;
}
