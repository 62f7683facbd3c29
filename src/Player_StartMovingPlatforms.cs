using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Starts the lift the player rides on and unparents the player once it has left the lift. The
/// lift's trigger sets pmtcScript, the velocities and the unparent flag.
/// </summary>
public class Player_StartMovingPlatforms : MonoBehaviour
{
    public Player_ScriptsRef pScripts;

    public PlatformMoveToCheckpoints pmtcScript;

    public Vector3 enterVel;
    public Vector3 exitVel;

    public bool playerShouldUnParentFromLift;

    void Awake()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void Update()
    {
        // Only the server moves lifts along their checkpoints.
        if (pmtcScript != null && !pmtcScript.isStarted && NetworkServer.active)
        {
            pmtcScript.StartLift();
        }

        if (playerShouldUnParentFromLift)
        {
            transform.parent = null;
            playerShouldUnParentFromLift = false;
        }
    }
}
