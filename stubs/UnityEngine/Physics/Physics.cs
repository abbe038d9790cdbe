// Stand-in for the Unity engine: Physics (box-only queries, contact messages, the layer collision matrix), Ray, RaycastHit, Collision, ContactPoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct Ray
    {
        internal Vector3 origin;
        internal Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        internal Vector3 normal;
        internal float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    // What one side of a contact receives: the other collider, and a normal pointing from it toward the receiver.
    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;

        /// <summary>
        /// This gives the collider's own GameObject even when its Rigidbody sits on another object,
        /// while Unity's gives the Rigidbody's GameObject when there is one.
        /// </summary>
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public static class Physics
    {
        private const float Touch = 1e-3f;
        // Unity's default contact offset of a collider: two boxes that overlap by less than theirs on an axis meet there.
        private const float ContactOffset = 0.01f;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        private class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min;
            public Vector3 max;
        }

        private class Pair
        {
            public Collider a;
            public Collider b;
            public bool trigger;
            public bool seen;
        }

        private static readonly Dictionary<(int, int), Pair> Pairs = new Dictionary<(int, int), Pair>();
        private static readonly Dictionary<(Type, string), MethodInfo> Handlers = new Dictionary<(Type, string), MethodInfo>();

        // The project's layer collision matrix: the layer pairs in ProjectSettings/Physics.json {"ignore": [[a, b]...]}
        // never touch (no file: every pair does). Read once.
        private static HashSet<(int, int)> ignored;

        private static bool Ignored(int a, int b)
        {
            if (ignored == null)
            {
                ignored = new HashSet<(int, int)>();
                string file = Path.Combine(Assets.Root, "ProjectSettings", "Physics.json");
                foreach (JToken pair in File.Exists(file) ? JObject.Parse(File.ReadAllText(file))["ignore"] : new JArray())
                {
                    int x = LayerMask.NameToLayer((string)pair[0]), y = LayerMask.NameToLayer((string)pair[1]);
                    ignored.Add((Math.Min(x, y), Math.Max(x, y)));
                }
            }
            return ignored.Contains((Math.Min(a, b), Math.Max(a, b)));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, out _);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);
        }

        // Nearest entry of the ray into a live collider box on the mask; rays starting inside a box miss it.
        private static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction query, out RaycastHit hit)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0
                    || (c.isTrigger && query == QueryTriggerInteraction.Ignore))
                {
                    continue;
                }
                c.WorldBox(out Vector3 min, out Vector3 max);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f)
                    {
                        miss = origin[i] < min[i] || origin[i] > max[i];
                        continue;
                    }
                    float t0 = (min[i] - origin[i]) / dir[i];
                    float t1 = (max[i] - origin[i]) / dir[i];
                    if (t0 > t1)
                    {
                        (t0, t1) = (t1, t0);
                    }
                    if (t0 > enter)
                    {
                        enter = t0;
                        axis = i;
                    }
                    exit = Math.Min(exit, t1);
                }
                if (miss || enter > exit || enter <= 0f || enter > maxDistance || found && enter >= hit.distance)
                {
                    continue;
                }
                Vector3 normal = Vector3.zero;
                normal[axis] = dir[axis] > 0f ? -1f : 1f;
                hit = new RaycastHit { point = origin + dir * enter, normal = normal, distance = enter, collider = c };
                found = true;
            }
            return found;
        }

        // Called by the frame loop after FixedUpdate: moves the bodies, then sends contact messages
        // and pushes dynamic bodies out of solid colliders along the axis of least overlap.
        internal static void StandInSimulate(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb != null && rb.gameObject.activeInHierarchy)
                {
                    rb.Integrate(dt);
                }
            }

            var entries = new List<Entry>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Live)
                {
                    var e = new Entry { collider = c, body = c.AttachedBody };
                    c.WorldBox(out e.min, out e.max);
                    entries.Add(e);
                }
            }

            foreach (Pair p in Pairs.Values)
            {
                p.seen = false;
            }
            var events = new List<(Pair pair, int kind, Vector3 point, Vector3 normal)>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                if (a.body == null)
                {
                    continue;
                }
                for (int j = 0; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (i == j || b.body == a.body || b.body != null && j < i
                        || Ignored(a.collider.gameObject.layer, b.collider.gameObject.layer))
                    {
                        continue;
                    }
                    if (!Overlap(a, b, out int axis, out float depth))
                    {
                        continue;
                    }
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    bool dynA = !a.body.isKinematic;
                    bool dynB = b.body != null && !b.body.isKinematic;
                    if (!trigger && !dynA && !dynB)
                    {
                        continue;
                    }
                    Collider ca = a.collider, cb = b.collider;
                    if (ca.physicsId > cb.physicsId)
                    {
                        (ca, cb) = (cb, ca);
                    }
                    var key = (ca.physicsId, cb.physicsId);
                    int kind = 0;
                    if (!Pairs.TryGetValue(key, out Pair pair))
                    {
                        pair = new Pair { a = ca, b = cb, trigger = trigger };
                        Pairs[key] = pair;
                    }
                    else if (pair.trigger != trigger)
                    {
                        events.Add((new Pair { a = ca, b = cb, trigger = pair.trigger }, 2, Vector3.zero, Vector3.zero));
                        pair.trigger = trigger;
                    }
                    else
                    {
                        kind = 1;
                    }
                    pair.seen = true;

                    // Normal on the least-overlap axis, pointing from the pair's b side toward its a side.
                    Entry ea = ca == a.collider ? a : b, eb = ca == a.collider ? b : a;
                    Vector3 n = Vector3.zero;
                    n[axis] = ea.min[axis] + ea.max[axis] >= eb.min[axis] + eb.max[axis] ? 1f : -1f;
                    Vector3 lo = new Vector3(Math.Max(a.min.x, b.min.x), Math.Max(a.min.y, b.min.y), Math.Max(a.min.z, b.min.z));
                    Vector3 hi = new Vector3(Math.Min(a.max.x, b.max.x), Math.Min(a.max.y, b.max.y), Math.Min(a.max.z, b.max.z));
                    // Each contact gets one point, the centre of the two boxes' overlap, and one
                    // axis-aligned normal. Unity's solver can report several points with surface
                    // normals.
                    events.Add((pair, kind, (lo + hi) * 0.5f, n));
                    if (!trigger && depth > 0f)
                    {
                        Separate(entries, ea, eb, n, axis, depth);
                    }
                }
            }

            var gone = new List<(int, int)>();
            foreach (var kv in Pairs)
            {
                if (!kv.Value.seen)
                {
                    gone.Add(kv.Key);
                    if (kv.Value.a.Live && kv.Value.b.Live)
                    {
                        events.Add((kv.Value, 2, Vector3.zero, Vector3.zero));
                    }
                }
            }
            foreach (var key in gone)
            {
                Pairs.Remove(key);
            }

            foreach (var ev in events)
            {
                Dispatch(ev.pair, ev.kind, ev.point, ev.normal);
            }
        }

        private static bool Overlap(Entry a, Entry b, out int axis, out float depth)
        {
            axis = 0;
            depth = float.PositiveInfinity;
            int meeting = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                if (o < -Touch)
                {
                    return false;
                }
                meeting += o < 2f * ContactOffset ? 1 : 0;
                if (o < depth)
                {
                    depth = o;
                    axis = i;
                }
            }
            // Boxes that meet on two axes touch only along an edge or at a corner and share no face: no contact (a body
            // settled a little into one ground box rests on it, not against the edge of the next, flush one).
            return meeting < 2;
        }

        // Moves dynamic bodies apart so the boxes just touch (halfway each when both move) and removes approach speed.
        private static void Separate(List<Entry> entries, Entry ea, Entry eb, Vector3 n, int axis, float depth)
        {
            bool moveA = ea.body != null && !ea.body.isKinematic && !ea.body.Frozen(axis);
            bool moveB = eb.body != null && !eb.body.isKinematic && !eb.body.Frozen(axis);
            float share = moveA && moveB ? 0.5f : 1f;
            if (moveA)
            {
                Push(entries, ea.body, n * (depth * share));
            }
            if (moveB)
            {
                Push(entries, eb.body, -n * (depth * share));
            }
        }

        /// <summary>
        /// Only the part of the velocity that points back into the other box is removed, and
        /// sideways speed is kept. Unity's solver also applies friction and bounce from physic
        /// materials.
        /// </summary>
        private static void Push(List<Entry> entries, Rigidbody body, Vector3 delta)
        {
            body.position += delta;
            Vector3 n = delta.normalized;
            float into = Vector3.Dot(body.velocity, n);
            if (into < 0f)
            {
                body.velocity -= n * into;
            }
            foreach (Entry e in entries)
            {
                if (e.body == body)
                {
                    e.min += delta;
                    e.max += delta;
                }
            }
        }

        private static readonly string[] TriggerNames = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };
        private static readonly string[] CollisionNames = { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };

        private static void Dispatch(Pair pair, int kind, Vector3 point, Vector3 normal)
        {
            if (pair.trigger)
            {
                Send(pair.a, TriggerNames[kind], pair.b);
                Send(pair.b, TriggerNames[kind], pair.a);
                return;
            }
            // Exit carries no contacts; the b side gets the normal reversed.
            Vector3 back = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                back[i] = normal[i] == 0f ? 0f : -normal[i];
            }
            Send(pair.a, CollisionNames[kind], new Collision
            {
                collider = pair.b,
                contacts = kind == 2 ? new ContactPoint[0] : new[] { new ContactPoint { point = point, normal = normal } }
            });
            Send(pair.b, CollisionNames[kind], new Collision
            {
                collider = pair.a,
                contacts = kind == 2 ? new ContactPoint[0] : new[] { new ContactPoint { point = point, normal = back } }
            });
        }

        // Sends a message to every MonoBehaviour on the collider's GameObject and on its Rigidbody's GameObject.
        private static void Send(Collider receiver, string message, object argument)
        {
            if (receiver == null)
            {
                return;
            }
            GameObject own = receiver.gameObject;
            Rigidbody body = receiver.AttachedBody;
            SendTo(own, message, argument);
            if (body != null && body.gameObject != own)
            {
                SendTo(body.gameObject, message, argument);
            }
        }

        private static void SendTo(GameObject target, string message, object argument)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                if (mb == null)
                {
                    continue;
                }
                MethodInfo method = Handler(mb.GetType(), message);
                Engine.Send(mb, method, method?.GetParameters().Length == 0 ? null : argument);
            }
        }

        // Most-derived method of that name taking nothing or one Collider/Collision, private ones included.
        private static MethodInfo Handler(Type type, string message)
        {
            if (Handlers.TryGetValue((type, message), out MethodInfo found))
            {
                return found;
            }
            Type arg = message.StartsWith("OnTrigger", StringComparison.Ordinal) ? typeof(Collider) : typeof(Collision);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(message, flags, null, new[] { arg }, null) ?? t.GetMethod(message, flags, null, Type.EmptyTypes, null);
            }
            Handlers[(type, message)] = found;
            return found;
        }
    }
}
