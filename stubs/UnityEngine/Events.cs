// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    /// <summary>Keeps its listeners as delegates, so that Instantiate can point those on objects of the cloned hierarchy at the clones.</summary>
    [Serializable]
    public abstract class UnityEventBase {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        internal UnityEventBase Clone(Dictionary<Object, Object> map) {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in listeners) {
                Object clone;
                if (d.Target is Object && map.TryGetValue((Object)d.Target, out clone)) {
                    copy.listeners.Add(Delegate.CreateDelegate(d.GetType(), clone, d.Method));
                } else {
                    copy.listeners.Add(d);
                }
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke() {
            foreach (Delegate d in listeners.ToArray()) { ((UnityAction)d)(); }
        }
    }
}
