// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour with the script lifecycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>First half of a destroy (OnDisable); EndDestroy then calls OnDestroy and marks it destroyed.</summary>
        internal virtual void BeginDestroy() { }
        internal virtual void EndDestroy() { destroyed = true; }
    }

    public class Behaviour : Component {
        internal bool enabledField = true;

        /// <summary>Changing it on a MonoBehaviour of an active object calls OnEnable or OnDisable.</summary>
        public bool enabled {
            get { return enabledField; }
            set {
                if (enabledField == value) { return; }
                enabledField = value;
                if (this is MonoBehaviour) { ((MonoBehaviour)this).Sync(); }
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && gameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// Message methods (Awake, Start, Update, ...) may be private and declared in a base class;
    /// they are found by reflection, the most derived declaration first, and an exception thrown by
    /// one is logged, not passed on.
    /// </summary>
    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, isOn;

        struct Invocation { public MonoBehaviour target; public string method; public double due; }
        static readonly List<Invocation> _invocations = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy || gameObject.isAsset) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopAllCoroutines() { Coroutine.StopAll(this); }

        /// <summary>Calls the method (any visibility, no parameters) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) {
            _invocations.Add(new Invocation { target = this, method = methodName, due = Time.now + time });
        }

        public void CancelInvoke() { _invocations.RemoveAll(i => ReferenceEquals(i.target, this)); }

        /// <summary>Runs the invokes that are due, in order.</summary>
        internal static void RunInvokes() {
            foreach (Invocation i in _invocations.ToArray()) {
                if (i.due > Time.now + 1e-6 || !_invocations.Remove(i)) { continue; }
                if (!i.target) { continue; }
                MethodInfo m = FindMethod(i.target.GetType(), i.method, Type.EmptyTypes);
                if (m == null) {
                    Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                } else {
                    i.target.Call(m, null);
                }
            }
        }

        internal static void ClearInvokes() { _invocations.Clear(); }

        /// <summary>Awake the first time its object is active; OnEnable / OnDisable as active and enabled change; coroutines stop when the object goes inactive.</summary>
        internal void Sync() {
            if (destroyed || gameObject.isAsset) { return; }
            if (gameObject.activeInHierarchy) {
                if (!awoken) {
                    awoken = true;
                    Send("Awake");
                }
                bool on = enabledField && gameObject.activeInHierarchy;
                if (on && !isOn) {
                    isOn = true;
                    Send("OnEnable");
                } else if (!on && isOn) {
                    isOn = false;
                    Send("OnDisable");
                }
            } else {
                if (isOn) {
                    isOn = false;
                    Send("OnDisable");
                }
                StopAllCoroutines();
            }
        }

        /// <summary>True when active and enabled; calls Start first if it has not run.</summary>
        internal bool Ready() {
            if (!isOn) { return false; }
            if (!started) {
                started = true;
                Send("Start");
            }
            return isOn;
        }

        internal override void BeginDestroy() {
            if (isOn) {
                isOn = false;
                Send("OnDisable");
            }
            StopAllCoroutines();
            CancelInvoke();
        }

        internal override void EndDestroy() {
            if (awoken) { Send("OnDestroy"); }
            destroyed = true;
        }

        internal void Send(string message) { Call(FindMethod(GetType(), message, Type.EmptyTypes), null); }

        internal void Send(string message, bool arg) { Call(FindMethod(GetType(), message, new[] { typeof(bool) }), new object[] { arg }); }

        void Call(MethodInfo method, object[] args) {
            if (method == null) { return; }
            try {
                method.Invoke(this, args);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException, this);
            }
        }

        /// <summary>The most derived instance method of that name and parameters below MonoBehaviour, cached per type.</summary>
        static MethodInfo FindMethod(Type type, string name, Type[] parameters) {
            MethodInfo m;
            if (_methods.TryGetValue((type, name), out m)) { return m; }
            for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
            }
            return _methods[(type, name)] = m;
        }
    }
}
