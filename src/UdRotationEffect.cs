using UnityEngine;

/// <summary>
/// Causes an object to spin around the Z axis to add flair and shine to certain elements of the game.
/// </summary>
public class UdRotationEffect : MonoBehaviour
{
    [SerializeField]
    private float rotationAmount = 10.0f; 

    void Update()
    {
        // The rotation is applied per frame, not per second, so the spin speed depends on the
        // frame rate.
        transform.Rotate(new Vector3(0, 0, rotationAmount));
    }
}
