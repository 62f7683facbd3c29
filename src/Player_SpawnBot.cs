/*
 * Lets the local player press F2 so the server spawns an AI player three units above them, follows
 * this player's transform and stores its name in a networked field.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_SpawnBot : NetworkBehaviour
{
    public GameObject aiPlayerPrefab;
    public GameObject playerPrefab;


	void Start ()
    {

	}

    void Update()
    {
        if(isLocalPlayer && Input.GetKeyDown(KeyCode.F2))
        {
            CmdSpawnAIPlayer();
        }
    }

    [Command]
    void CmdSpawnAIPlayer()
    {
        GameObject myAIGo = Instantiate(aiPlayerPrefab, transform.position + new Vector3(0f, 3f, 0f), transform.rotation);
        myAIGo.GetComponent<AI_Player_Movement>().moveToTargetTrans = transform;
        myAIGo.GetComponent<AI_Player_Movement>().NetworknameOfTransToFollow = transform.name;
       
        NetworkServer.Spawn(myAIGo);
    }
}
