// Stand-in for the Unity engine: Rigidbody, ForceMode, RigidbodyConstraints and HingeJoint (kept, not simulated).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        internal float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        // Pending velocity change for the next physics step, and the MovePosition target if any.
        [NonSerialized]
        private Vector3 angularVelocity;
        [NonSerialized]
        internal Vector3 pendingDeltaV;
        [NonSerialized]
        internal Vector3? pendingMove;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            float dt = Time.fixedDeltaTime;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: pendingDeltaV += force * (dt / m); break;
                case ForceMode.Acceleration: pendingDeltaV += force * dt; break;
                case ForceMode.Impulse: pendingDeltaV += force / m; break;
                default: pendingDeltaV += force; break;
            }
        }

        // Unit inertia: the torque changes the spin (radians per second) over one step.
        public void AddTorque(Vector3 torque)
        {
            angularVelocity += torque * (Time.fixedDeltaTime / (mass > 0f ? mass : 1f));
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode)
        {
            AddForce(transform.rotation * new Vector3(x, y, z), mode);
        }

        public void MovePosition(Vector3 position)
        {
            pendingMove = position;
        }

        internal bool Frozen(int axis) => ((int)constraints & (2 << axis)) != 0;

        // One physics step: velocity changes, gravity, constraints, then the move.
        internal void Integrate(float dt)
        {
            bool moved = pendingMove.HasValue;
            Vector3 start = pendingMove ?? position;
            pendingMove = null;
            if (isKinematic)
            {
                pendingDeltaV = Vector3.zero;
                if (moved)
                {
                    position = start;
                }
                return;
            }
            velocity += pendingDeltaV;
            pendingDeltaV = Vector3.zero;
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            for (int i = 0; i < 3; i++)
            {
                if (Frozen(i))
                {
                    velocity[i] = 0f;
                }
                if (((int)constraints & (16 << i)) != 0)
                {
                    angularVelocity[i] = 0f;
                }
            }
            // No angular drag is applied, so spin from AddTorque never dies down here, unlike
            // Unity, whose rigidbodies start with an angular drag of 0.05.
            if (angularVelocity != Vector3.zero)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
            // The body moves straight along its velocity with nothing in its way, as no colliders
            // are tested here, unlike Unity's physics step.
            if (moved || velocity != Vector3.zero)
            {
                position = start + velocity * dt;
            }
        }
    }

    public class HingeJoint : Component
    {
        public Rigidbody connectedBody;
        public bool autoConfigureConnectedAnchor = true;
    }
}
