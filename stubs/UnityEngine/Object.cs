// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with Destroy, Instantiate and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine {
    /// <summary>
    /// A destroyed Object compares equal to null (==, != and the bool conversion), as in Unity.
    /// Destroy takes effect at the end of the frame.
    /// </summary>
    public class Object {
        static int _nextId;
        readonly int _id = ++_nextId;
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// Compares references only, so a destroyed object is not Equals(null) here. Unity's Equals
        /// uses the same destroyed-aware check as ==, so there it would be.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return _id; }

        public static bool operator ==(Object a, Object b) {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

        // ---- Destroy ----

        internal struct PendingDestroy { public Object target; public double due; }
        internal static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();

        /// <summary>Destroys a GameObject (with its children), a single component or another object at the end of the frame, or t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0f) {
            if (!obj) { return; }
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (obj is Transform || (go != null && go.isAsset)) {
                Debug.LogError("Destroying a Transform or an asset is not permitted: " + obj);
                return;
            }
            pendingDestroys.Add(new PendingDestroy { target = obj, due = Time.now + t });
        }

        /// <summary>Runs the destroys that are due: OnDisable, then OnDestroy, then the objects read as null.</summary>
        internal static void ProcessDestroys() {
            while (true) {
                int i = pendingDestroys.FindIndex(p => p.due <= Time.now + 1e-6);
                if (i < 0) { break; }
                Object target = pendingDestroys[i].target;
                pendingDestroys.RemoveAt(i);
                if (!target) { continue; }
                GameObject go = target as GameObject;
                if (go != null) {
                    List<GameObject> all = go.Hierarchy(true).ToList();
                    foreach (GameObject g in all) { foreach (Component c in g.components.ToArray()) { c.BeginDestroy(); } }
                    foreach (GameObject g in all) { foreach (Component c in g.components.ToArray()) { c.EndDestroy(); } g.destroyed = true; }
                    go.transform.Attach(null);
                } else if (target is Component) {
                    Component c = (Component)target;
                    c.BeginDestroy();
                    c.EndDestroy();
                    c.gameObject.components.Remove(c);
                } else {
                    target.destroyed = true;
                }
            }
            GameObject.live.RemoveAll(g => g.destroyed);
        }

        // ---- Find ----

        /// <summary>Live objects (and their components) that are active in the hierarchy; assets are left out.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.live) {
                if (go.destroyed || !go.activeInHierarchy) { continue; }
                if (go is T) { found.Add(go as T); }
                foreach (Component c in go.components) { if (c is T) { found.Add(c as T); } }
            }
            return found.ToArray();
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Clone(original, position, rotation);
        }

        public static Object Instantiate(Object original) { return Clone(original); }

        static Object Clone(Object original, Vector3 position, Quaternion rotation) {
            return Clone(original, root => { root.transform.position = position; root.transform.rotation = rotation; });
        }

        /// <summary>
        /// Clones the whole hierarchy under the original's GameObject: new component instances, their
        /// serialized fields copied, references into the hierarchy pointed at the clones; then, when
        /// live, Awake and OnEnable in hierarchy order. Returns the clone of original.
        /// </summary>
        static Object Clone(Object original, Action<GameObject> place = null) {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity can also instantiate objects that are neither GameObjects nor components, such
            // as ScriptableObjects. This stub throws for them.
            if (source == null) { throw new ArgumentException("The Object to instantiate is null or not a GameObject or Component."); }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component) { CopyFields(pair.Key, pair.Value, map); }
                if (pair.Key is Behaviour) { ((Behaviour)pair.Value).enabledField = ((Behaviour)pair.Key).enabledField; }
            }
            if (place != null) { place(root); }
            if (!root.isAsset) {
                foreach (GameObject g in root.Hierarchy(true)) { GameObject.live.Add(g); }
                GameObject.Refresh(root);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(source.name, source.transform.GetType(), false);
            go.activeSelfField = source.activeSelfField;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            Transform from = source.transform, to = go.transform;
            map[from] = to;
            to.SetLocal(from.localPosition, from.localRotation, from.localScale);
            if (parent != null) { to.Attach(parent); }
            foreach (Component c in source.components) {
                if (c is Transform) { continue; }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.children) { CloneTree(child.gameObject, to, map); }
            return go;
        }

        static readonly Type[] _engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
        static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The fields Unity serializes: public or [SerializeField], not static, const, readonly or
        /// [NonSerialized], of a serializable type; base classes included.
        /// </summary>
        static FieldInfo[] SerializedFields(Type type) {
            FieldInfo[] fields;
            if (_fieldCache.TryGetValue(type, out fields)) { return fields; }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !_engineBases.Contains(t); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType)) {
                        list.Add(f);
                    }
                }
            }
            return _fieldCache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract) { return false; }
            if (typeof(UnityEventBase).IsAssignableFrom(t)) { return true; }
            // An array of arrays passes here, and a list of lists passes below. Unity's serializer
            // skips such nested collections, so Unity would not copy those fields on Instantiate.
            if (t.IsArray) { return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()); }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { return IsSerializable(t.GetGenericArguments()[0]); }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) { return true; }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.FullName.StartsWith("System");
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            foreach (FieldInfo f in SerializedFields(from.GetType())) { f.SetValue(to, CopyValue(f.GetValue(from), map)); }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map) {
            // A null field stays null in the clone. Unity's serializer keeps no null for a
            // serializable plain-class, array, list or string field and gives the clone an empty
            // value instead.
            if (value == null) { return null; }
            Type t = value.GetType();
            if (value is Object) {
                Object clone;
                return map.TryGetValue((Object)value, out clone) ? clone : value;
            }
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) { return value; }
            if (value is UnityEventBase) { return ((UnityEventBase)value).Clone(map); }
            if (value is Array) {
                Array from = (Array)value, to = Array.CreateInstance(t.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++) { to.SetValue(CopyValue(from.GetValue(i), map), i); }
                return to;
            }
            if (value is IList) {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) { list.Add(CopyValue(item, map)); }
                return list;
            }
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
