using UnityEngine;

/// <summary>
/// The player's camera and the transforms the bullet camera follows and settles on.
/// </summary>
public class Player_Camera : MonoBehaviour
{
    public Camera PlayerCam;

    //head meshes hidden while in first person
    public GameObject HeadMeshesToHideInFP;

    public bool isFirstPerson;
    public bool isFirstPerson2;

    //where the bullet camera goes; a bullet sets it to the hit point transform when it hits
    public Transform BulletCamTargetTrans;

    //the player's own hit point transform for the bullet camera, kept between shots
    public Transform playersPermBulletCamHitTrans;

    public Transform camLookAtLerpToTrans;

    /// <summary>
    /// Puts the player's camera at the bullet camera target, facing the same way.
    /// </summary>
    public void SetBulletCamHit()
    {
        PlayerCam.transform.position = BulletCamTargetTrans.position;
        PlayerCam.transform.rotation = BulletCamTargetTrans.rotation;
    }
}
