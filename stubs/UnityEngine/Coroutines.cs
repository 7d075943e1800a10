// Stand-in for UnityEngine's coroutine types: YieldInstruction, WaitForSeconds, Coroutine and their scheduler (engine replacement; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        float resumeAt = float.MinValue;
        Coroutine waitFor;
        int lastFrame;
        internal bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            c.Step();
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running) if (c.owner == (object)owner) c.done = true;
        }

        internal static void RunAll()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.lastFrame == Time.frame) continue;
                if (!c.owner) { c.done = true; continue; }
                if (c.waitFor != null && !c.waitFor.done) continue;
                if (Time.time < c.resumeAt) continue;
                c.Step();
            }
            running.RemoveAll(c => c.done);
        }

        void Step()
        {
            lastFrame = Time.frame;
            waitFor = null;
            resumeAt = float.MinValue;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                else if (y is Coroutine other) waitFor = other;
                // Any other yielded value, null included, resumes on a later frame's RunAll, so
                // Unity instructions with their own timing, such as WaitForEndOfFrame or WWW, get
                // no special handling here.
                return;
            }
            done = true;
        }
    }
}
