// Stand-in for the Unity engine (UnityEngine): GameObject, a named, activatable holder of components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Created outside a Resources builder it is live at once (lifecycle calls, found by
    /// FindObjectsOfType); created while a builder runs it is a prefab asset and never live.
    /// </summary>
    public sealed class GameObject : Object {
        /// <summary>Every live GameObject, active or not, in creation order.</summary>
        internal static readonly List<GameObject> live = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset = Resources.building > 0;
        internal bool activeSelfField = true;
        Transform _transform;

        public GameObject(string name) : this(name, typeof(Transform), true) { }

        /// <summary>A Transform type among components (RectTransform) replaces the plain Transform.</summary>
        public GameObject(string name, params Type[] components)
            : this(name, components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), true) {
            foreach (Type t in components) {
                if (!typeof(Transform).IsAssignableFrom(t)) { AddComponent(t); }
            }
        }

        internal GameObject(string name, Type transformType, bool register) {
            this.name = name;
            _transform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(_transform);
            if (register && !isAsset) { live.Add(this); }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy {
            get { return activeSelfField && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            if (activeSelfField == value) { return; }
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) { Refresh(this); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the [RequireComponent] types first when missing; on an active live object the component gets Awake and OnEnable at once.</summary>
        public Component AddComponent(Type componentType) {
            if (typeof(Transform).IsAssignableFrom(componentType)) { return ReplaceTransform(componentType); }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(r.m_Type0) == null) { AddComponent(r.m_Type0); }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour) { ((MonoBehaviour)c).Sync(); }
            return c;
        }

        internal void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
        }

        Transform ReplaceTransform(Type type) {
            if (type.IsInstanceOfType(_transform)) { return _transform; }
            Transform old = _transform;
            _transform = (Transform)Activator.CreateInstance(type, true);
            _transform.gameObject = this;
            components[components.IndexOf(old)] = _transform;
            _transform.TakeOver(old);
            old.destroyed = true;
            return _transform;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T) { return (T)(object)c; }
            }
            return default(T);
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        /// <summary>Depth first, this object first; inactive objects only when includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) {
            return Hierarchy(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return Hierarchy(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        /// <summary>This object and its descendants, depth first.</summary>
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive) {
            if (!includeInactive && !activeInHierarchy) { yield break; }
            yield return this;
            foreach (Transform child in _transform.children.ToArray()) {
                foreach (GameObject g in child.gameObject.Hierarchy(includeInactive)) { yield return g; }
            }
        }

        /// <summary>Brings every MonoBehaviour under go in line with its active and enabled state (Awake, OnEnable, OnDisable).</summary>
        internal static void Refresh(GameObject go) {
            if (go.isAsset || go.destroyed) { return; }
            foreach (Component c in go.components.ToArray()) {
                if (c is MonoBehaviour) { ((MonoBehaviour)c).Sync(); }
            }
            foreach (Transform child in go._transform.children.ToArray()) { Refresh(child.gameObject); }
        }
    }
}
