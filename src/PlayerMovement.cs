using UnityEngine;

/// <summary>
/// The player's movement settings and ledge grab state.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    public GameObject WeaponHolder;

    //base rigidbody mass
    public float PlayerWeight = 50f;

    public bool isGrabbingLedge;

    //mouse look speed, set from the level's sensitivity slider
    public float rotateSpeed;

    public Transform grabLedgeLHandTrans;
    public Transform grabLedgeRHandTrans;

    public void LetGoOfLedge()
    {
        isGrabbingLedge = false;
    }
}
