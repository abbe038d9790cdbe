// Stand-in for the Unity engine: Transform (hierarchy and TRS math).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        internal Transform()
        {
        }

        // Copies local values and hierarchy from the transform this one replaces (Transform -> RectTransform).
        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            parentRef = old.parentRef;
            if (parentRef != null)
            {
                parentRef.children[parentRef.children.IndexOf(old)] = this;
            }
            foreach (Transform child in old.children)
            {
                child.parentRef = this;
                children.Add(child);
            }
        }

        internal virtual void CopyLocal(Transform from)
        {
            localPos = from.localPos;
            localRot = from.localRot;
            localScl = from.localScl;
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
            set { localPos = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
            set { localRot = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        /// <summary>
        /// The parents' local scales are multiplied component by component and rotation is ignored.
        /// Unity's lossyScale also shows how a rotated parent with non-uniform scale skews the
        /// child.
        /// </summary>
        internal Vector3 lossyScale => parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl);

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentRef != null)
                {
                    t = t.parentRef;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException in this stub. Unity
        /// instead throws a UnityException saying the transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRef)
            {
                return;
            }
            for (Transform t = newParent; t != null; t = t.parentRef)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its children.");
                    return;
                }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = owner.activeInHierarchy;
            bool wasKept = root.owner.keepOnLoad;
            Attach(newParent);
            if (newParent == null)
            {
                owner.keepOnLoad = wasKept;
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != owner.activeInHierarchy)
            {
                Engine.HierarchyActiveChanged(owner, !wasActive);
            }
        }

        private static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? a : a / b;

        // Changes the parent without touching local values or sending messages.
        internal void Attach(Transform newParent)
        {
            parentRef?.children.Remove(this);
            parentRef = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>
        /// A transform with no parent always gives 0 here. In Unity, a root transform gives its
        /// place among the root objects of its scene.
        /// </summary>
        public int GetSiblingIndex() => parentRef == null ? 0 : parentRef.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // For a transform with no parent this stub changes nothing. Unity reorders that object
            // among the scene's root objects.
            if (parentRef == null)
            {
                return;
            }
            List<Transform> list = parentRef.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentRef)
            {
                if (t == other)
                {
                    return true;
                }
            }
            return false;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentRef == null ? v : parentRef.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentRef == null ? p : parentRef.InverseTransformPoint(p);
            return InverseScale(Quaternion.Inverse(localRot) * (v - localPos));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 r = parentRef == null ? v : parentRef.InverseTransformVector(v);
            return InverseScale(Quaternion.Inverse(localRot) * r);
        }

        private Vector3 InverseScale(Vector3 v) =>
            new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));

        public void Translate(Vector3 translation) => position += TransformDirection(translation);

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers);

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path) => Find(path);

        // True when the names from t upwards end with the '/' separated path.
        internal static bool PathMatches(Transform t, string path)
        {
            string[] parts = path.Split('/');
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (parts[i].Length == 0 && i == 0)
                {
                    return t == null;
                }
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
                t = t.parentRef;
            }
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }
    }
}
