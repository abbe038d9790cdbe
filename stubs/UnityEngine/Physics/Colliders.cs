// Stand-in for the Unity engine: Collider, BoxCollider, SphereCollider (as world axis-aligned boxes).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static int nextId;

        public bool enabled = true;
        public bool isTrigger;

        internal readonly int physicsId = ++nextId;

        internal Rigidbody AttachedBody => GetComponentInParent<Rigidbody>();

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        // Half-size of the shape in local space, before scale.
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalExtents => Vector3.zero;

        // World axis-aligned box of the shape: the box of the rotated, scaled local box.
        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 c = t.TransformPoint(LocalCenter);
            Vector3 e = Vector3.Scale(LocalExtents, t.lossyScale);
            Quaternion q = t.rotation;
            Vector3 ax = q * new Vector3(e.x, 0f, 0f);
            Vector3 ay = q * new Vector3(0f, e.y, 0f);
            Vector3 az = q * new Vector3(0f, 0f, e.z);
            Vector3 w = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - w;
            max = c + w;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalExtents => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        internal float radius = 0.5f;

        internal override Vector3 LocalCenter => center;

        // A sphere scales with the largest axis of the scale.
        internal override Vector3 LocalExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float k = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Vector3(radius * k / NonZero(s.x), radius * k / NonZero(s.y), radius * k / NonZero(s.z));
            }
        }

        private static float NonZero(float f) => Math.Abs(f) < 1e-6f ? 1e-6f : Math.Abs(f);
    }
}
