using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a group of flare images in and out behind a reward; Reset hides them at once.
/// </summary>
public class FlareReset : MonoBehaviour {

    public Image[] flares;
    public float fadeDuration = 0.5f;

    private float _alpha;
    private float _targetAlpha;

    public void Reset() {
        _targetAlpha = 0f;
        SetAlpha(0f);
    }

    public void FadeIn() {
        _targetAlpha = 1f;
    }

    public void FadeOut() {
        _targetAlpha = 0f;
    }

    void Update() {
        if (_alpha != _targetAlpha) {
            SetAlpha(Mathf.MoveTowards(_alpha, _targetAlpha, Time.deltaTime / fadeDuration));
        }
    }

    void SetAlpha(float alpha) {
        _alpha = alpha;
        foreach (Image flare in flares) {
            Color color = flare.color;
            color.a = alpha;
            flare.color = color;
        }
    }
}
