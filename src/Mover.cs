/*
 * Keeps a Rigidbody moving along its own forward direction at a constant speed, and stops it when
 * the object is disabled.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    public float speed;

    void Start()
    {
        GetComponent<Rigidbody>().velocity = transform.forward * speed;
    }

    void Update()
    {
        // Velocity is set again every frame, so the motion follows any change in rotation and
        // overrides other forces.
        GetComponent<Rigidbody>().velocity = transform.forward * speed;
    }

    private void OnDisable()
    {
        // Zeroes both linear and angular velocity, so the object is still when it is enabled
        // again.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }
}
