// Stand-in for Unity's coroutine types (not Unity's code): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation; and the scheduler that
// resumes coroutines and runs Invokes during EngineHost.Step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Scheduler.WaitKind wait;
        internal int yieldFrame;
        internal Func<bool> ready;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Unity's WaitForSecondsRealtime derives from CustomYieldInstruction, with keepWaiting and a
    /// settable waitTime. In this stub it is a plain YieldInstruction, and Advance recognises it by
    /// its type.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // A scene load in progress (SceneManager.LoadSceneAsync): progress reaches 0.9 and stays there until
    // allowSceneActivation; the scene is then switched on a later frame and isDone becomes true.
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has a completed event and a priority property. Neither
        /// exists in this stub.
        /// </summary>
        internal int sceneBuildIndex;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation()
        {
        }
    }

    internal static class Scheduler
    {
        internal enum WaitKind { Frame, FixedUpdate, EndOfFrame }

        private sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double time;
            internal float repeat;
            internal bool cancelled;
        }

        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            c.stack.Push(routine);
            Running.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine until its next yield, then records what it waits for.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.yieldFrame = Time.frameCount;
                c.ready = null;
                c.wait = WaitKind.Frame;
                if (y is WaitForSeconds ws)
                {
                    double until = Time.timeAsDouble + ws.seconds;
                    c.ready = () => Time.timeAsDouble + 1e-7 >= until;
                }
                else if (y is WaitForSecondsRealtime wr)
                {
                    double until = Time.unscaledTimeAsDouble + wr.seconds;
                    c.ready = () => Time.unscaledTimeAsDouble + 1e-7 >= until;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.wait = WaitKind.EndOfFrame;
                }
                else if (y is WaitForFixedUpdate)
                {
                    c.wait = WaitKind.FixedUpdate;
                }
                else if (y is Coroutine other)
                {
                    c.ready = () => other.done;
                }
                else if (y is AsyncOperation op)
                {
                    c.ready = () => op.isDone;
                }
                return;
            }
        }

        internal static void RunCoroutines(WaitKind kind)
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.done || c.wait != kind)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (kind == WaitKind.Frame && Time.frameCount <= c.yieldFrame)
                {
                    continue;
                }
                if (c.ready != null && !c.ready())
                {
                    continue;
                }
                Advance(c);
            }
            Running.RemoveAll(c => c.done);
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null)
            {
                c.done = true;
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Running)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.timeAsDouble + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in Invokes)
            {
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in Invokes.ToArray())
            {
                int fired = 0;
                while (!e.cancelled && !e.owner.destroyed && e.time <= Time.timeAsDouble + 1e-7 && fired < 100)
                {
                    fired++;
                    if (e.repeat > 0f)
                    {
                        e.time += e.repeat;
                    }
                    else
                    {
                        e.cancelled = true;
                    }
                    if (Messages.Find(e.owner.GetType(), e.method, 0) == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                        e.cancelled = true;
                        break;
                    }
                    Messages.Call(e.owner, e.method);
                }
            }
            Invokes.RemoveAll(e => e.cancelled || e.owner.destroyed);
        }

        internal static void Clear()
        {
            foreach (Coroutine c in Running)
            {
                c.done = true;
            }
            Running.Clear();
            Invokes.Clear();
        }
    }
}
