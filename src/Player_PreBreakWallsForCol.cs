using UnityEngine;

/// <summary>
/// Tracks the player's velocity in its own frame (z is forward) and turns an arrow along the
/// velocity, so a wall ahead can be looked for before the player hits it.
/// </summary>
public class Player_PreBreakWallsForCol : MonoBehaviour
{
    public Vector3 relVelocity;

    public Transform relVelArrowTrans;

    Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        relVelocity = transform.InverseTransformDirection(rb.velocity);

        // A zero velocity has no direction, so the arrow keeps its last one.
        if (rb.velocity != Vector3.zero)
        {
            relVelArrowTrans.rotation = Quaternion.LookRotation(rb.velocity);
        }
    }
}
