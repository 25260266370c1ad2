using UnityEngine;

/// <summary>
/// The camera's view; Shake offsets it randomly around its rest position by an amount that decays
/// to zero.
/// </summary>
public class GameCameraView : MonoBehaviour {
    private float _shakeIntensity = 0f;
    private float _shakeDecay = 0f;
    private Vector3 _restPosition;

    /// <summary>
    /// intensity is the largest offset on each axis; decay is taken off it per second, so 0.07 and
    /// 0.17 shake for about 0.4 s. A new shake restarts at the new intensity.
    /// </summary>
    public void Shake(float intensity, float decay) {
        if (_shakeIntensity <= 0f) {
            _restPosition = transform.localPosition;
        }
        _shakeIntensity = intensity;
        _shakeDecay = decay;
    }

    void LateUpdate() {
        if (_shakeIntensity > 0f) {
            _shakeIntensity -= _shakeDecay * Time.deltaTime;
            if (_shakeIntensity > 0f) {
                transform.localPosition = _restPosition + new Vector3(
                    Random.Range(-_shakeIntensity, _shakeIntensity),
                    Random.Range(-_shakeIntensity, _shakeIntensity),
                    Random.Range(-_shakeIntensity, _shakeIntensity));
            } else {
                _shakeIntensity = 0f;
                transform.localPosition = _restPosition;
            }
        }
    }
}
