// Stand-in for the Unity engine: Animator, RuntimeAnimatorController, StateMachineBehaviour, AnimatorStateInfo.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // A data asset: the states of one layer, each entered by a trigger, a bool change, Play, or the end of another.
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        internal class State
        {
            public string name;
            // Trigger parameter that enters this state from any state (consumed on entry).
            public string enterTrigger;
            // Bool parameter that enters this state when it is set to enterBoolValue.
            public string enterBool;
            public bool enterBoolValue = true;
            // Seconds for one pass; after it the animator goes to next, if next is set.
            public float length = 1f;
            public string next;
            // Full type names of the StateMachineBehaviour classes on this state.
            public List<string> behaviours = new List<string>();
        }

        internal string defaultState;
        internal List<State> states = new List<State>();

        internal State Find(string stateName)
        {
            foreach (State s in states)
            {
                if (s.name == stateName)
                {
                    return s;
                }
            }
            return null;
        }

        internal State Default => Find(defaultState) ?? (states.Count > 0 ? states[0] : null);
    }

    public struct AnimatorStateInfo
    {
        private readonly string name;

        internal AnimatorStateInfo(string name, float normalizedTime = 0f)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        // Time in the state, in passes of its length.
        public float normalizedTime { get; }

        public bool IsName(string name) =>
            this.name != null && (this.name == name || "Base Layer." + this.name == name);
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private static uint[] crcTable;

        [SerializeField]
        private RuntimeAnimatorController controller;

        public float speed = 1f;

        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> instances =
            new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
        [NonSerialized]
        private RuntimeAnimatorController.State current;
        [NonSerialized]
        private RuntimeAnimatorController.State boolTarget;
        [NonSerialized]
        private string playTarget;
        [NonSerialized]
        private float stateTime;

        // Changing the controller starts over: default state, cleared parameters, new behaviour instances.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                if (ReferenceEquals(controller, value))
                {
                    return;
                }
                controller = value;
                current = null;
                boolTarget = null;
                playTarget = null;
                bools.Clear();
                floats.Clear();
                triggers.Clear();
                instances.Clear();
            }
        }

        // CRC-32 of the name, as the real engine does.
        public static int StringToHash(string name)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return (int)~crc;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        /// <summary>
        /// Any id is accepted with no check, while Unity warns that the parameter does not exist
        /// when the controller has none with that name or hash.
        /// </summary>
        public void SetTrigger(int id)
        {
            triggers.Add(id);
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        /// <summary>
        /// The value is only stored, since no state here reads float parameters, while in Unity
        /// they feed transition conditions and blend trees. An unknown id gives no warning, as it
        /// does in Unity.
        /// </summary>
        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public bool GetBool(string name) => GetBool(StringToHash(name));

        /// <summary>
        /// An unknown id gives false with no warning, unlike Unity, which logs that the parameter
        /// does not exist.
        /// </summary>
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value)
        {
            if (GetBool(id) == value)
            {
                return;
            }
            bools[id] = value;
            if (controller == null)
            {
                return;
            }
            foreach (RuntimeAnimatorController.State s in controller.states)
            {
                if (!string.IsNullOrEmpty(s.enterBool) && StringToHash(s.enterBool) == id && s.enterBoolValue == value)
                {
                    boolTarget = s;
                    return;
                }
            }
        }

        // Goes to the named state at the next animator update.
        public void Play(string stateName)
        {
            playTarget = stateName;
        }

        /// <summary>
        /// layerIndex is ignored, and normalizedTime here is always 0 whatever the time spent in
        /// the state, while Unity reports the layer's elapsed passes. Only OnStateUpdate receives
        /// the running time.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo((current ?? controller?.Default)?.name);

        // Called by the frame loop once per frame.
        internal static void StandInUpdateAll(float dt)
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                if (a == null || !a.enabled || !a.gameObject.activeInHierarchy || a.controller == null)
                {
                    continue;
                }
                try
                {
                    a.Step(dt);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private void Step(float dt)
        {
            if (current == null)
            {
                Switch(controller.Default);
                return;
            }
            RuntimeAnimatorController.State target = null;
            if (playTarget != null)
            {
                target = controller.Find(playTarget);
                if (target == null)
                {
                    Debug.LogWarning("Animator.Play: state could not be found: " + playTarget);
                }
                playTarget = null;
            }
            if (target == null && boolTarget != null && boolTarget != current)
            {
                target = boolTarget;
            }
            boolTarget = null;
            if (target == null)
            {
                foreach (RuntimeAnimatorController.State s in controller.states)
                {
                    if (!string.IsNullOrEmpty(s.enterTrigger) && triggers.Remove(StringToHash(s.enterTrigger)))
                    {
                        target = s;
                        break;
                    }
                }
            }
            if (target == null)
            {
                stateTime += dt * speed;
                if (!string.IsNullOrEmpty(current.next) && stateTime >= current.length)
                {
                    target = controller.Find(current.next);
                }
            }
            if (target != null)
            {
                Switch(target);
                return;
            }
            foreach (StateMachineBehaviour b in Behaviours(current))
            {
                b.OnStateUpdate(this, new AnimatorStateInfo(current.name, stateTime / current.length), 0);
            }
        }

        private void Switch(RuntimeAnimatorController.State next)
        {
            if (current != null)
            {
                foreach (StateMachineBehaviour b in Behaviours(current))
                {
                    b.OnStateExit(this, new AnimatorStateInfo(current.name), 0);
                }
            }
            current = next;
            stateTime = 0f;
            if (next == null)
            {
                return;
            }
            foreach (StateMachineBehaviour b in Behaviours(next))
            {
                b.OnStateEnter(this, new AnimatorStateInfo(next.name), 0);
            }
        }

        // One instance of each listed behaviour type per state, for the life of this controller binding.
        private StateMachineBehaviour[] Behaviours(RuntimeAnimatorController.State state)
        {
            if (instances.TryGetValue(state, out StateMachineBehaviour[] list))
            {
                return list;
            }
            var made = new List<StateMachineBehaviour>();
            foreach (string typeName in state.behaviours ?? new List<string>())
            {
                Type type = Types.Find(typeName);
                if (type == null || !typeof(StateMachineBehaviour).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Animator: unknown StateMachineBehaviour " + typeName);
                    continue;
                }
                made.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(type));
            }
            list = made.ToArray();
            instances[state] = list;
            return list;
        }
    }
}
