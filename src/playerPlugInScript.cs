/*
 * Gathers one player body's transform, rigidbody, camera and feature components in one place, so
 * pMove and ploPlayerHealth reach them all through a single reference.
 */
using UnityEngine;

public class playerPlugInScript : MonoBehaviour
{
    public int playerArrayID;
    public pMaster playerWhoIsControllingMeMasterScript;
    public bool isBot = true;

    public GameObject player;
    public Transform trans;
    public Rigidbody rb;
    public Transform camTrans;

    public ploPlayerMove ploPlayerMoveScript;
    public ploPlayerAnimations ploPlayerAnimScript;
    public ploPlayerHealth ploPlayerHealthScript;
    public ploPlayerInventory ploPlayerInventoryScript;
    public ploPlayerAttack ploPlayerAttackScript;

    public PreLoadedObjects ploScript;

    public LayerMask groundedMask;
}
