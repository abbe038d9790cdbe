// Stand-in for the Unity engine: MonoBehaviour, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    /// <summary>
    /// In this stub, isDone turns true one frame after the operation is created, whatever the work,
    /// and there is no progress value or completed event. Unity's AsyncOperation has both, and it
    /// stays undone until the work finishes.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private readonly int readyFrame = Time.frame + 1;

        public bool isDone => Time.frame >= readyFrame;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Engine.Wait wait;
        internal object waitOn;
        internal PropertyInfo isDone;
        internal float resumeAt;
        internal int yieldFrame;
        internal int yieldTick;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = null;
            for (Type t = GetType(); t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.StopRoutines(this, c => c.root == routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopRoutines(this, c => c == routine);

        public void StopCoroutine(string methodName) => Engine.StopRoutines(this, c => c.method == methodName);

        public void StopAllCoroutines() => Engine.StopRoutines(this, c => true);
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Routine, Poll }

        private static readonly List<Coroutine> Routines = new List<Coroutine>();
        private static int tick;

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null.");
                return null;
            }
            if (owner.destroyed || owner.owner.isAsset || !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, method = method };
            co.stack.Push(routine);
            Routines.Add(co);
            Run(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in Routines.ToArray())
            {
                if (co.owner == (object)owner && !co.done && match(co))
                {
                    Finish(co);
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            Routines.Remove(co);
            foreach (Coroutine w in co.waiters.ToArray())
            {
                if (!w.done && w.waitOn == co)
                {
                    Run(w);
                }
            }
            co.waiters.Clear();
        }

        // Advances the routine until it yields something to wait for, or ends.
        private static void Run(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                if (Classify(co, top.Current))
                {
                    return;
                }
            }
        }

        // Sets what the routine waits for; false when it may continue at once.
        private static bool Classify(Coroutine co, object y)
        {
            co.yieldFrame = Time.frame;
            co.yieldTick = tick;
            co.waitOn = y;
            switch (y)
            {
                case null:
                    co.wait = Wait.Frame;
                    return true;
                case WaitForSeconds w:
                    co.wait = Wait.Seconds;
                    co.resumeAt = Time.scaled + w.seconds;
                    return true;
                case WaitForEndOfFrame _:
                    co.wait = Wait.EndOfFrame;
                    return true;
                case WaitForFixedUpdate _:
                    co.wait = Wait.FixedUpdate;
                    return true;
                case Coroutine other:
                    if (other.done)
                    {
                        return false;
                    }
                    co.wait = Wait.Routine;
                    other.waiters.Add(co);
                    return true;
                case CustomYieldInstruction custom:
                    if (!custom.keepWaiting)
                    {
                        return false;
                    }
                    co.wait = Wait.Poll;
                    return true;
                case IEnumerator nested:
                    co.stack.Push(nested);
                    return false;
                default:
                    // Any other object with a public bool isDone is polled each frame until that
                    // property is true. Unity treats a yielded object it doesn't recognise as a
                    // wait of one frame.
                    co.isDone = IsDoneProperty(y);
                    co.wait = co.isDone != null ? Wait.Poll : Wait.Frame;
                    return true;
            }
        }

        private static PropertyInfo IsDoneProperty(object y)
        {
            PropertyInfo p = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            return p != null && p.PropertyType == typeof(bool) ? p : null;
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case Wait.Frame:
                    return co.yieldFrame < Time.frame;
                case Wait.Seconds:
                    return co.yieldFrame < Time.frame && Time.scaled >= co.resumeAt - 1e-6f;
                case Wait.Poll:
                    if (co.yieldFrame >= Time.frame)
                    {
                        return false;
                    }
                    if (co.waitOn is CustomYieldInstruction custom)
                    {
                        return !custom.keepWaiting;
                    }
                    return (bool)co.isDone.GetValue(co.waitOn);
                default:
                    return true;
            }
        }

        internal static void ResumeCoroutines(Wait phase)
        {
            tick++;
            foreach (Coroutine co in Routines.ToArray())
            {
                if (co.done || co.yieldTick >= tick)
                {
                    continue;
                }
                if (co.owner.destroyed)
                {
                    Finish(co);
                    continue;
                }
                bool due = phase == Wait.Frame
                    ? co.wait == Wait.Frame || co.wait == Wait.Seconds || co.wait == Wait.Poll
                    : co.wait == phase;
                bool ready;
                try
                {
                    ready = due && Ready(co);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    continue;
                }
                if (ready)
                {
                    Run(co);
                }
            }
        }
    }
}
