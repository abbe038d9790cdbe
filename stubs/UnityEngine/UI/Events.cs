// Stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener stored with the event's serialized data: a method name on a target object.</summary>
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        // The value a call to a method taking one int is made with (Unity's int argument mode).
        public int intArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count;
        }

        // As Unity's event system does with a handler that throws: the exception is logged, the event's
        // remaining listeners are skipped and the program goes on.
        private protected static void Logged(Exception e)
        {
            Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
        }

        private protected void InvokePersistent(params object[] args)
        {
            if (m_PersistentCalls == null)
            {
                return;
            }
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName))
                {
                    continue;
                }
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                MethodInfo method = null;
                foreach (MethodInfo m in call.target.GetType().GetMethods(flags))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    bool intCall = args.Length == 0 && ps.Length == 1 && ps[0].ParameterType == typeof(int);
                    if (m.Name == call.methodName && (ps.Length == args.Length || intCall || (ps.Length == 0 && method == null)))
                    {
                        method = m;
                    }
                }
                if (method != null)
                {
                    int count = method.GetParameters().Length;
                    // The method is picked by name and parameter count alone, and the stored int
                    // is passed only when the event has no argument of its own, unlike Unity,
                    // whose persistent calls follow their saved argument mode and call state.
                    method.Invoke(call.target, count == 0 ? null : count > args.Length ? new object[] { call.intArgument } : args);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.RemoveAll(l => l == call);
        }

        public void Invoke()
        {
            try
            {
                InvokePersistent();
                foreach (UnityAction listener in listeners.ToArray())
                {
                    listener();
                }
            }
            catch (Exception e)
            {
                Logged(e);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.RemoveAll(l => l == call);
        }

        public void Invoke(T0 arg0)
        {
            try
            {
                InvokePersistent(arg0);
                foreach (UnityAction<T0> listener in listeners.ToArray())
                {
                    listener(arg0);
                }
            }
            catch (Exception e)
            {
                Logged(e);
            }
        }
    }
}
