/*
 * Breaks a chain of jointed limb pieces free at runtime. Each piece with a connectingJoint gets a
 * hinge to that body, every piece moves under limbParent, gravity is switched on for all of them,
 * and only the end piece is spun and pushed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetachableLimb : MonoBehaviour
{
    public Transform limbParent;
    public List<limbJoint> joints; //[0] is nearest to the body, [last] is the end of the limb.

    public void DetachLimb()
    {
        for (int i = 0; i < joints.Count; i++)
        {
            if (joints[i].connectingJoint != null)
            {
                HingeJoint newJoint = joints[i].parent.AddComponent<HingeJoint>();
                newJoint.autoConfigureConnectedAnchor = false;
                newJoint.connectedBody = joints[i].connectingJoint;
                newJoint.autoConfigureConnectedAnchor = true;
            }

            joints[i].parent.transform.parent = limbParent;
        }

        Vector3 torque = transform.forward * 50f;

        for (int i = 0; i < joints.Count; i++)
        {
            // Every piece's GameObject must already carry a Rigidbody, since this result is used
            // without a null check.
            Rigidbody r = joints[i].parent.GetComponent<Rigidbody>();
            r.useGravity = true;

            // Only the last entry, the tip of the limb, gets a torque of 50 along this object's
            // forward axis and a downward impulse of 4 on its own local y axis.
            if (i == joints.Count - 1)
            {
                r.AddTorque(torque);
                r.AddRelativeForce(0, -4, 0, ForceMode.Impulse);
            }
        }
    }
}

[System.Serializable]
public class limbJoint
{
    public GameObject parent;
    public Rigidbody connectingJoint;
}
