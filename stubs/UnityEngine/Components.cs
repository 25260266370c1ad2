// Stand-in for the Unity engine (UnityEngine): renderers, materials, animation, audio, light, camera and physics components; they hold their values and nothing is drawn or simulated.
// Values a prefab sets live in [SerializeField] fields so that Instantiate copies them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Shader : Object {
        public static Shader Find(string name) {
            return new Shader { name = name };
        }
    }

    public class Material : Object {
        private Dictionary<string, Vector2> _textureOffsets = new Dictionary<string, Vector2>();

        /// <summary>The renderer that made this material as its own instance (Renderer.material).</summary>
        internal Renderer instanceOwner;

        public Material(Shader shader) {
            this.shader = shader;
        }

        public Material(Material source) {
            name = source.name;
            shader = source.shader;
            _textureOffsets = new Dictionary<string, Vector2>(source._textureOffsets);
        }

        public Shader shader { get; set; }

        public void SetTextureOffset(string propertyName, Vector2 offset) {
            _textureOffsets[propertyName] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName) {
            Vector2 offset;
            return _textureOffsets.TryGetValue(propertyName, out offset) ? offset : new Vector2(0f, 0f);
        }
    }

    /// <summary>
    /// As in Unity, reading material or materials replaces each shared material with an instance
    /// copy of it ("name (Instance)") the first time; the shared getters return the assets as they are.
    /// </summary>
    public class Renderer : Component {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _sharedMaterials = new Material[0];

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Material sharedMaterial {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { SetFirst(value); }
        }

        /// <summary>A copy of the array; assign it back to change the renderer.</summary>
        public Material[] sharedMaterials {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = (Material[])value.Clone(); }
        }

        public Material material {
            get { return _sharedMaterials.Length > 0 ? Instance(0) : null; }
            set { SetFirst(value); }
        }

        public Material[] materials {
            get {
                Material[] result = new Material[_sharedMaterials.Length];
                for (int i = 0; i < result.Length; i++) { result[i] = Instance(i); }
                return result;
            }
            set { _sharedMaterials = (Material[])value.Clone(); }
        }

        Material Instance(int index) {
            Material shared = _sharedMaterials[index];
            if (shared != null && shared.instanceOwner != this) {
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                copy.instanceOwner = this;
                _sharedMaterials[index] = copy;
            }
            return _sharedMaterials[index];
        }

        void SetFirst(Material value) {
            if (_sharedMaterials.Length == 0) { _sharedMaterials = new Material[1]; }
            _sharedMaterials[0] = value;
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class LineRenderer : Renderer {
        [SerializeField] private Vector3[] _positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

        public void SetPosition(int index, Vector3 position) {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index) {
            return _positions[index];
        }
    }

    public class TextMesh : Component {
        [SerializeField] private string _text;

        public string text { get { return _text; } set { _text = value; } }
    }

    /// <summary>Records the state it was last told to play or cross-fade to, and its parameters.</summary>
    public class Animator : Behaviour {
        [SerializeField] private float _speed = 1f;
        private Dictionary<string, int> _integers = new Dictionary<string, int>();

        public float speed { get { return _speed; } set { _speed = value; } }
        public string lastPlayedState { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
            lastPlayedState = stateName;
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) {
            lastPlayedState = stateName;
        }

        public void SetInteger(string name, int value) {
            _integers[name] = value;
        }

        public int GetInteger(string name) {
            int value;
            return _integers.TryGetValue(name, out value) ? value : 0;
        }
    }

    /// <summary>The legacy animation component; it holds no clips, so it enumerates no states.</summary>
    public class Animation : Behaviour, IEnumerable {
        public IEnumerator GetEnumerator() {
            return new AnimationState[0].GetEnumerator();
        }
    }

    public class AnimationState {
        public float time { get; set; }
        public float length { get; internal set; }
    }

    public class AudioClip : Object {
    }

    /// <summary>
    /// Records whether it is playing or paused (isPaused: stand-in API); a clip never ends by itself.
    /// Play and PlayClipAtPoint add the clip's name to Host.soundsPlayed.
    /// </summary>
    public class AudioSource : Behaviour {
        [SerializeField] private AudioClip _clip;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play() { isPlaying = true; isPaused = false; Host.soundsPlayed.Add(_clip != null ? _clip.name : ""); }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { isPaused = isPlaying || isPaused; isPlaying = false; }
        public void UnPause() { isPlaying = true; isPaused = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Host.soundsPlayed.Add(clip != null ? clip.name : ""); }
    }

    public class AudioListener : Behaviour {
    }

    public enum LightShadows { None, Hard }

    public class Light : Behaviour {
        [SerializeField] private LightShadows _shadows;

        public LightShadows shadows { get { return _shadows; } set { _shadows = value; } }
    }

    public class Camera : Behaviour {
        [SerializeField] private Color _backgroundColor;

        public Color backgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }

        /// <summary>The first enabled camera tagged "MainCamera"; null when there is none, as in Unity.</summary>
        public static Camera main {
            get {
                foreach (Camera camera in FindObjectsOfType<Camera>()) {
                    if (camera.isActiveAndEnabled && camera.gameObject.tag == "MainCamera") { return camera; }
                }
                return null;
            }
        }
    }

    /// <summary>Nothing is simulated: the body only keeps whether it is kinematic.</summary>
    public class Rigidbody : Component {
        [SerializeField] private bool _isKinematic;

        public bool isKinematic { get { return _isKinematic; } set { _isKinematic = value; } }

        public void AddTorque(Vector3 torque) {
        }
    }
}
