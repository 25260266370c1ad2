// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe, evaluated as Unity does (cubic Hermite).
using System;

namespace UnityEngine {
    public struct Keyframe {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent) {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve {
        [SerializeField]
        private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys) {
            this.keys = keys;
        }

        /// <summary>A copy of the keys, in time order.</summary>
        public Keyframe[] keys {
            get { return (Keyframe[])_keys.Clone(); }
            set {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        /// <summary>
        /// Cubic Hermite between the two keys around time, using the first key's outTangent and the
        /// second's inTangent; before the first key and after the last the value is held.
        /// </summary>
        public float Evaluate(float time) {
            int n = _keys.Length;
            if (n == 0) { return 0f; }
            if (time <= _keys[0].time) { return _keys[0].value; }
            if (time >= _keys[n - 1].time) { return _keys[n - 1].value; }
            int i = 1;
            while (_keys[i].time < time) { i++; }
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float dt = k1.time - k0.time;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }
}
