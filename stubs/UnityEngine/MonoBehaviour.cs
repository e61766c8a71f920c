// Stand-in for UnityEngine.MonoBehaviour and coroutines; the messages (Awake, Start, Update...) are called by EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, enableSent;

        public MonoBehaviour() { }

        /// Runs the routine up to its first yield now; fails (null) on an inactive object, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy) {
                System.Console.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine) {
            foreach (Coroutine c in EngineLoop.coroutines) if (c.owner == this && c.routine == routine && routine != null) c.done = true;
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopAllCoroutines() {
            foreach (Coroutine c in EngineLoop.coroutines) if (c.owner == this) c.done = true;
        }
    }

    public class YieldInstruction { }

    /// Scaled game time.
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// Unscaled time.
    public class WaitForSecondsRealtime : YieldInstruction {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    /// A running routine; a nested IEnumerator runs inside it, on a stack.
    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitFor;
        private double until;
        internal bool done;
        internal int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Ready() {
            switch (waitFor) {
                case WaitForSeconds _: return Time.timeDouble >= until;
                case WaitForSecondsRealtime _: return Time.unscaledTimeDouble >= until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value, null included, resumes on the next Step. In Unity, a
                // CustomYieldInstruction such as WaitForSecondsRealtime waits while its
                // keepWaiting is true, which this stub's Ready never checks.
                default: return true;
            }
        }

        /// Resumes the routine until its next yield or its end; an exception ends it and is printed.
        internal void Advance() {
            lastFrame = Time.frameCount;
            while (!done) {
                IEnumerator top = stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (System.Exception e) {
                    EngineLoop.LogException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!moved) {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                waitFor = top.Current;
                if (waitFor is IEnumerator nested) {
                    stack.Push(nested);
                    continue;
                }
                if (waitFor is WaitForSeconds w) until = Time.timeDouble + w.seconds;
                if (waitFor is WaitForSecondsRealtime r) until = Time.unscaledTimeDouble + r.seconds;
                return;
            }
        }
    }
}
