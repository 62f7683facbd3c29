using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player's movement settings and ledge grab state.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    public GameObject WeaponHolder;

    //base rigidbody mass
    public float PlayerWeight = 50f;

    public bool isGrabbingLedge;

    //mouse look speed, set from the level's sensitivity slider (value x 100); 50 until the slider moves
    public float rotateSpeed = 50f;

    public Transform grabLedgeLHandTrans;
    public Transform grabLedgeRHandTrans;

    //the local player turns with the mouse: Mouse X yaws the body, Mouse Y pitches the weapon holder's aim
    void Update()
    {
        if (GetComponent<NetworkIdentity>().isLocalPlayer)
        {
            transform.Rotate(0f, Input.GetAxis("Mouse X") * rotateSpeed * Time.deltaTime, 0f);
            WeaponHolder.transform.Rotate(-Input.GetAxis("Mouse Y") * rotateSpeed * Time.deltaTime, 0f, 0f);
        }
    }

    public void LetGoOfLedge()
    {
        isGrabbingLedge = false;
    }
}
