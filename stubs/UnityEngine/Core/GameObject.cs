// Stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool isAsset;
        internal bool keepOnLoad;
        internal bool selfActive = true;

        public GameObject(string name) : this(name, false)
        {
            Engine.AddToScene(this);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transformRef = new Transform();
            transformRef.owner = this;
            components.Add(transformRef);
        }

        public Transform transform => transformRef;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is accepted here. Unity allows only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any string is taken as a tag here. Unity rejects a tag that is not defined in the tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => selfActive;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformRef; t != null; t = t.parentRef)
                {
                    if (!t.owner.selfActive)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy)
            {
                Engine.HierarchyActiveChanged(this, !was);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy && Transform.PathMatches(go.transformRef, name))
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component c = AddRaw(type, true);
            if (!isAsset && c != null)
            {
                Engine.Register(c);
                if (activeInHierarchy)
                {
                    Engine.Activate(c);
                }
            }
            return c;
        }

        // Adds a component without lifecycle messages (prefab building and cloning).
        internal Component AddRaw(Type type, bool addRequired)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transformRef))
                {
                    var replaced = (Transform)Activator.CreateInstance(type, true);
                    replaced.owner = this;
                    replaced.TakeOver(transformRef);
                    components[0] = replaced;
                    transformRef = replaced;
                }
                return transformRef;
            }
            foreach (Type required in addRequired ? Engine.RequiredComponents(type) : Type.EmptyTypes)
            {
                if (GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => Cast<T>(Collect(type: typeof(T), children: false, parents: false, inactive: true));

        public Component[] GetComponents(Type type) => Collect(type, false, false, true).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<Component> all = Collect(typeof(T), true, false, includeInactive);
            return all.Count > 0 ? (T)(object)all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Cast<T>(Collect(typeof(T), true, false, includeInactive));

        internal T GetComponentInParent<T>()
        {
            List<Component> all = Collect(typeof(T), false, true, false);
            return all.Count > 0 ? (T)(object)all[0] : default;
        }

        private static T[] Cast<T>(List<Component> list)
        {
            var result = new T[list.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)(object)list[i];
            }
            return result;
        }

        private List<Component> Collect(Type type, bool children, bool parents, bool inactive)
        {
            var result = new List<Component>();
            if (parents)
            {
                for (Transform t = transformRef; t != null; t = t.parentRef)
                {
                    if (inactive || t.owner.activeInHierarchy)
                    {
                        t.owner.AddMatches(type, result);
                    }
                }
            }
            else if (children)
            {
                CollectChildren(type, inactive, result);
            }
            else
            {
                AddMatches(type, result);
            }
            return result;
        }

        private void CollectChildren(Type type, bool inactive, List<Component> result)
        {
            if (!inactive && !activeInHierarchy)
            {
                return;
            }
            AddMatches(type, result);
            foreach (Transform child in transformRef.children.ToArray())
            {
                child.owner.CollectChildren(type, inactive, result);
            }
        }

        private void AddMatches(Type type, List<Component> result)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    result.Add(c);
                }
            }
        }
    }
}
