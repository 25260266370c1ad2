// Stand-in for the Unity engine (UnityEngine): Transform, a parent/child tree with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>Holds the local pose; the world pose is composed through the parents. Enumerates its children.</summary>
    public class Transform : Component, IEnumerable {
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Vector3 position {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        /// <summary>The world scale, ignoring the skew a rotated parent with non-uniform scale gives (as in Unity).</summary>
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>Moves under parent (null: the root), last among its children; worldPositionStays keeps the world pose, else the local one. Activation changes call OnEnable / OnDisable.</summary>
        public void SetParent(Transform parent, bool worldPositionStays) {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(parent);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                _localScale = _parent == null ? scale : Divide(scale, _parent.lossyScale);
            }
            if (wasActive != gameObject.activeInHierarchy) { GameObject.Refresh(gameObject); }
        }

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 local = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(_localRotation) * (inParent - _localPosition), _localScale);
        }

        /// <summary>Turns by euler angles (degrees) about its own axes.</summary>
        public void Rotate(Vector3 eulerAngles) { _localRotation = _localRotation * Quaternion.Euler(eulerAngles); }

        /// <summary>Turns around a world point and axis by angle degrees, moving and rotating.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }

        internal void SetLocal(Vector3 position, Quaternion rotation, Vector3 scale) {
            _localPosition = position;
            _localRotation = rotation;
            _localScale = scale;
        }

        /// <summary>Relinks the tree only; no pose change and no lifecycle calls.</summary>
        internal void Attach(Transform parent) {
            if (_parent != null) { _parent.children.Remove(this); }
            _parent = parent;
            if (parent != null) { parent.children.Add(this); }
        }

        /// <summary>Takes the place of old in the tree, with its local pose (AddComponent of a RectTransform).</summary>
        internal void TakeOver(Transform old) {
            SetLocal(old._localPosition, old._localRotation, old._localScale);
            _parent = old._parent;
            if (_parent != null) { _parent.children[_parent.children.IndexOf(old)] = this; }
            children.AddRange(old.children);
            foreach (Transform child in children) { child._parent = this; }
        }
    }
}
