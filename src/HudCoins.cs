/*
 * Shows a coin count that counts up toward its target and can briefly enlarge on a gain. SetCoins
 * stores the target. Update then steps the shown value toward it and eases the scale back toward
 * one.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Text))]
public class HudCoins : MonoBehaviour {

    Text _label;
    public Text label {
        get {
            return _label;
        }
    }

    bool shrinking = false;
    public float growScale = 2.0f;

    int _coinCount = 0;
    public int coinCount {
        get {
            return _coinCount;
        }
    }

    int displayValue = 0;

    /// <summary>
    /// An animated increase sets scale to growScale and leaves displayValue behind, so Update
    /// counts up. Decreases and non-animated changes jump at once. Equal values do nothing.
    /// </summary>
    public void SetCoins(int value, bool animate) {
        if (_coinCount != value) {
            if (_coinCount < value && animate) {
                transform.localScale = Vector3.one * growScale;
                shrinking = true;
            }
            else {
                displayValue = value;
            }
            _coinCount = value;
            UpdateLabel();
        }
    }

    void OnEnable() {
        // Clears any pending pop so a re-enabled label starts at normal size.
        shrinking = false;
        transform.localScale = Vector3.one;
    }

    void Update() {
        if (displayValue < _coinCount) {
            // Gaps over 10 move a fifth per frame. For example, 100 to 130 goes to 106, then 110.
            // Gaps of 10 or less move by 1.
            int step = 1;
            int diff = _coinCount - displayValue;
            if (diff > 10) {
                step = diff / 5;
            }

            displayValue = Mathf.Min(_coinCount, displayValue + step);
            UpdateLabel();
        }

        if (shrinking) {
            Vector3 shrinkingScale = transform.localScale;
            // Each frame closes 6×deltaTime of the remaining gap to scale one.
            shrinkingScale = Vector3.Lerp(shrinkingScale, Vector3.one, Time.deltaTime * 6.0f);

            if (shrinkingScale.x <= 0.01f) {
                shrinking = false;
                shrinkingScale = Vector3.zero;
            }
            
            transform.localScale = shrinkingScale;
        }
    }

    void UpdateLabel() {
        _label.text = displayValue.ToString();
    }

    void Awake() {
        _label = GetComponent<Text>();
    }
}
