// Stand-in for the Unity engine: lifecycle messages (Awake, OnEnable, Start, updates, OnDisable, OnDestroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> Cache = new Dictionary<Type, Messages>();

        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;
        public MethodInfo Pause, Focus, Quit;

        public static Messages For(Type type)
        {
            if (!Cache.TryGetValue(type, out Messages m))
            {
                Type[] none = Type.EmptyTypes, flag = { typeof(bool) };
                m = new Messages
                {
                    Awake = Find(type, "Awake", none),
                    OnEnable = Find(type, "OnEnable", none),
                    Start = Find(type, "Start", none),
                    FixedUpdate = Find(type, "FixedUpdate", none),
                    Update = Find(type, "Update", none),
                    LateUpdate = Find(type, "LateUpdate", none),
                    OnGUI = Find(type, "OnGUI", none),
                    OnDisable = Find(type, "OnDisable", none),
                    OnDestroy = Find(type, "OnDestroy", none),
                    Pause = Find(type, "OnApplicationPause", flag),
                    Focus = Find(type, "OnApplicationFocus", flag),
                    Quit = Find(type, "OnApplicationQuit", none),
                };
                Cache[type] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type type, string name, Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }
    }

    public static partial class Engine
    {
        private enum Phase { FixedUpdate, Update, LateUpdate, OnGUI }

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Component> Live = new List<Component>();
        private static readonly Dictionary<Type, Type[]> Required = new Dictionary<Type, Type[]>();

        internal static List<GameObject> SceneObjects() => Objects;

        internal static void AddToScene(GameObject go) => Objects.Add(go);

        internal static void Register(Component c) => Live.Add(c);

        // Components of the type (or GameObjects) on active scene objects, in creation order.
        internal static List<Object> FindLive(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in Objects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        internal static Type[] RequiredComponents(Type type)
        {
            if (!Required.TryGetValue(type, out Type[] types))
            {
                var list = new List<Type>();
                for (Type t = type; t != null; t = t.BaseType)
                {
                    foreach (RequireComponent a in t.GetCustomAttributes(typeof(RequireComponent), false))
                    {
                        // Only the first type of each RequireComponent is collected, while Unity's
                        // attribute can name up to three types and requires all of them.
                        if (a.m_Type0 != null && !list.Contains(a.m_Type0))
                        {
                            list.Add(a.m_Type0);
                        }
                    }
                }
                types = list.ToArray();
                Required[type] = types;
            }
            return types;
        }

        internal static void Send(object target, MethodInfo method, object arg = null)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // including Awake, OnEnable and the update messages, while Unity runs only Start
                // this way and reports an error for those others instead of starting them.
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null,
                    arg == null ? null : new[] { arg }, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Awake (once) and OnEnable for a component on an object that is active in the hierarchy.
        internal static void Activate(Component c)
        {
            if (c.destroyed || !c.owner.activeInHierarchy)
            {
                return;
            }
            Messages m = Messages.For(c.GetType());
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, m.Awake);
            }
            if (!c.enableSent && c.MessagesEnabled && !c.destroyed && c.owner.activeInHierarchy)
            {
                c.enableSent = true;
                Send(c, m.OnEnable);
            }
        }

        private static void Deactivate(Component c)
        {
            if (c.enableSent)
            {
                c.enableSent = false;
                Send(c, Messages.For(c.GetType()).OnDisable);
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (nowActive)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                }
            }
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                if (child.owner.selfActive)
                {
                    HierarchyActiveChanged(child.owner, nowActive);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || b.owner.isAsset || !b.owner.activeInHierarchy)
            {
                return;
            }
            if (b.isEnabled)
            {
                Activate(b);
            }
            else
            {
                Deactivate(b);
            }
        }

        // A ScriptableObject gets Awake and OnEnable when it is created.
        internal static void AwakeAsset(ScriptableObject so)
        {
            Messages m = Messages.For(so.GetType());
            Send(so, m.Awake);
            Send(so, m.OnEnable);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    go.transformRef.Attach(null);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                // A component is removed here even when another component on the same object names
                // its type with RequireComponent, while Unity refuses that removal and logs an
                // error.
                case Component c:
                    Deactivate(c);
                    if (c.awoken)
                    {
                        Send(c, Messages.For(c.GetType()).OnDestroy);
                    }
                    c.destroyed = true;
                    (c as MonoBehaviour)?.StopAllCoroutines();
                    c.owner.components.Remove(c);
                    Live.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages m = Messages.For(so.GetType());
                    Send(so, m.OnDisable);
                    Send(so, m.OnDestroy);
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                Deactivate(c);
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken)
                {
                    c.awoken = false;
                    Send(c, Messages.For(c.GetType()).OnDestroy);
                }
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                Live.Remove(c);
            }
            Objects.Remove(go);
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                DestroyTree(child.owner);
            }
        }

        private static bool Runs(Component c) =>
            !c.destroyed && c.awoken && c.MessagesEnabled && c.owner.activeInHierarchy;

        private static void StartIfDue(Component c)
        {
            if (!c.started && Runs(c))
            {
                c.started = true;
                Send(c, Messages.For(c.GetType()).Start);
            }
        }

        private static void RunStarts()
        {
            foreach (Component c in Live.ToArray())
            {
                StartIfDue(c);
            }
        }

        private static void RunPhase(Phase phase)
        {
            foreach (Component c in Live.ToArray())
            {
                Messages m = Messages.For(c.GetType());
                MethodInfo method = phase == Phase.Update ? m.Update : phase == Phase.FixedUpdate ? m.FixedUpdate : phase == Phase.OnGUI ? m.OnGUI : m.LateUpdate;
                if (method == null)
                {
                    continue;
                }
                StartIfDue(c);
                if (Runs(c))
                {
                    if (phase == Phase.OnGUI)
                    {
                        GUI.StandInBeginCall();
                    }
                    Send(c, method);
                }
            }
        }

        internal static void Broadcast(Func<Messages, MethodInfo> pick, object arg)
        {
            foreach (Component c in Live.ToArray())
            {
                MethodInfo method = pick(Messages.For(c.GetType()));
                if (method != null && !c.destroyed && c.owner.activeInHierarchy)
                {
                    Send(c, method, arg);
                }
            }
        }
    }
}
