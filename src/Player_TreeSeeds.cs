using UnityEngine;
using UnityEngine.Networking;

public class Player_TreeSeeds : NetworkBehaviour {
    public GameObject treeSeedPrefab;

    Player_PickupItems itemsScript;
    Player_ScriptsRef pScripts;

    void Start() {
        pScripts = GetComponent<Player_ScriptsRef>();
        itemsScript = GetComponent<Player_PickupItems>();
    }

    void Update() {
        if (isLocalPlayer) { //If this is the client player (and not another client)
            //if tree seeds button pressed....
            if (Input.GetButtonDown("ThrowTreeSeed")) {
                //...and has at least 1 tree seeds OR is an admin
                if (itemsScript.numOfTreeSeeds > 0 || pScripts.levelSettingsToPlayerScript.isAdmin) {
                    //Call the command to throw the seeds
                    CmdThrowTreeSeed();
                }
            }
        }
    }
    /// <summary>
    /// Runs on the server's copy of this player, so the seed check is repeated against the server's
    /// own count.
    /// </summary>
    [Command]
    void CmdThrowTreeSeed() {
        //only throw if the player has at least 1 tree seed OR is an admin
        if (pScripts.playerPickupItemsScript.numOfTreeSeeds <= 0 && !pScripts.levelSettingsToPlayerScript.isAdmin) {
            return;
        }
        pScripts.playerPickupItemsScript.numOfTreeSeeds = pScripts.playerPickupItemsScript.numOfTreeSeeds - 1; //syncs the variable across server/client
        // Placed 0.7 units ahead of the weapon holder, turned to the player's body rotation.
        GameObject seeds = Instantiate<GameObject>(treeSeedPrefab, pScripts.playerMovementScript.WeaponHolder.transform.position + pScripts.playerMovementScript.WeaponHolder.transform.forward * 0.7f, transform.rotation); //instantiates seeds
        // An impulse of 12 on a seed of mass 1 gives 12 units per second, aimed along the recoil
        // base.
        seeds.GetComponent<Rigidbody>().AddForce(GetComponent<Player_Shoot_secondAttempt>().RecoilBaseTrans.forward * 12.0f, ForceMode.Impulse); //gives seeds a little oomph
        NetworkServer.Spawn(seeds); //spawns seeds across server/client
    }
}
