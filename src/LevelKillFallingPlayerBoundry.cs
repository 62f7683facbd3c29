using UnityEngine;


public class LevelKillFallingPlayerBoundry : MonoBehaviour {


    /// <summary>
    /// Only Player-tagged colliders count, and each needs Player_Death and Player_Health.
    /// </summary>
    void OnTriggerEnter(Collider col) {

        if (col.CompareTag("Player")) {

            if ((Time.time - col.GetComponent<Player_Death>().timeOfLastDeath) > 7f) {
                //Check to see if player just respawned, if it is less then 7 seconds since respawn then dont suicide

                col.GetComponent<Player_Health>().CallCmdSuicide();

            }//end if

        }//end if

    }



}//end class
