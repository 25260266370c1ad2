/*
 * Keeps listeners of type T for a provider component and visits them through callbacks. Listeners
 * come from two sources: those registered with AddListener, and every MonoBehaviour in this
 * object's hierarchy, inactive ones included, that is also a T. ForEachListener visits the
 * registered list first and then the hierarchy, so a listener that is both registered and in the
 * hierarchy is visited twice.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class AProvider<T> : MonoBehaviour where T : class{
    private List<T> _listeners;

    public List<T> listeners { get { return _listeners; } }

    public void ForEachListenerAdded(Action<T> closure) {
        if(_listeners != null) {
            for(var n = 0; n < _listeners.Count; n++) {
                closure(_listeners[n]);
            }
        }
    }

    void ForEachListenerInHiearchy(Action<T> closure) {
        MonoBehaviour[] children = GetComponentsInChildren<MonoBehaviour>(true);
        for(var n = 0; n < children.Length; n++) {
            T child = children[n] as T;
            if(child != null) {
                closure(child);
            }
        }
    }

    public void ForEachListener(Action<T> closure) {
        ForEachListenerAdded(closure);
        ForEachListenerInHiearchy(closure);
    }

    public void AddListener(T listener) {
        if(_listeners == null) {
            // The list is created on first add with capacity one, so a provider with no registered
            // listeners holds no list, and every reader checks for null.
            _listeners = new List<T>(1);
        }
        _listeners.Add(listener);
    }

    public void RemoveListener(T listener) {
        if(_listeners != null) {
            _listeners.Remove(listener);
        }
    }

    public bool HasListener(T listener) {
        return _listeners != null && _listeners.Contains(listener);
    }

    public void ClearListeners() {
        if(_listeners != null) {
            _listeners.Clear();
        }
    }
    
}
