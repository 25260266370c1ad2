// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction {
    }

    /// <summary>Waits on scaled game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Yielded, it keeps the coroutine waiting, checked once a frame, until keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>
    /// A running coroutine: it runs to its first yield when started, then on each frame's coroutine
    /// pass when what it yielded is over: null (the next frame), WaitForSeconds, a Coroutine (resumed as
    /// soon as it ends), or an IEnumerator (CustomYieldInstruction, WWW, a nested routine), which runs in its
    /// place until it ends. Anything else waits one frame.
    /// </summary>
    public sealed class Coroutine : YieldInstruction {
        static readonly List<Coroutine> _running = new List<Coroutine>();

        readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _waitingOn;
        double _resumeAt;
        int _lastFrame;
        internal bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine) {
            _owner = owner;
            _stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            Coroutine c = new Coroutine(owner, routine);
            _running.Add(c);
            c.Resume();
            return c;
        }

        internal static void StopAll(MonoBehaviour owner) {
            foreach (Coroutine c in _running) {
                if (ReferenceEquals(c._owner, owner)) { c.done = true; }
            }
        }

        /// <summary>The frame's coroutine pass: each coroutine at most once a frame.</summary>
        internal static void RunAll() {
            foreach (Coroutine c in _running.ToArray()) {
                if (!c.done && c._lastFrame != Time.frameCount && c.WaitIsOver()) { c.Resume(); }
            }
            _running.RemoveAll(c => c.done);
        }

        internal static void Clear() { _running.Clear(); }

        bool WaitIsOver() {
            if (_waitingOn is WaitForSeconds) { return Time.now >= _resumeAt - 1e-6; }
            if (_waitingOn is Coroutine) { return ((Coroutine)_waitingOn).done; }
            return true;
        }

        void Resume() {
            _lastFrame = Time.frameCount;
            while (_stack.Count > 0) {
                IEnumerator top = _stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (System.Exception e) {
                    Debug.LogException(e, _owner);
                    done = true;
                    return;
                }
                if (done) { return; }
                if (!more) {
                    _stack.Pop();
                    continue;
                }
                _waitingOn = top.Current;
                if (_waitingOn is IEnumerator) {
                    _stack.Push((IEnumerator)_waitingOn);
                    continue;
                }
                if (_waitingOn is WaitForSeconds) { _resumeAt = Time.now + ((WaitForSeconds)_waitingOn).seconds; }
                return;
            }
            done = true;
            foreach (Coroutine waiter in _running.ToArray()) {
                if (waiter._waitingOn == this && !waiter.done) { waiter.Resume(); }
            }
        }
    }
}
