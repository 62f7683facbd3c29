/*
 * Sets up the player's character when it starts: it registers the local player, pushes the chosen
 * team to the server and then, for each active game-mode flag (lobby, deathmatch, CTF, co-op),
 * equips headgear and a starting weapon, picks the US or Rebel model and places and turns the body
 * at a spawn point. The level settings object, reached through the scripts reference component,
 * holds the team, mode flags and first-spawn flag that drive every branch. Two seconds after a
 * first spawn, name, ping, FPS and team go to the server. CTF team buttons go through a server
 * command that kills the player, changes the synced team and has the owning client swap models.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_Spawn : NetworkBehaviour
{

    //REFERENCES*
    [HideInInspector] private Player_Team playerTeamScript;
    [HideInInspector] private Player_ScriptsRef pScripts;

    public GameObject weaponM4Prefab; //Ref for the male US models
    public GameObject weaponAKPrefab; //Ref for the male Rebel models

    public GameObject usHatPrefab;  //Ref for the US helmet model

    public GameObject grenadePrefab;


    void Start()
    {
        //REFS
        pScripts = GetComponent<Player_ScriptsRef>();
        playerTeamScript = GetComponent<Player_Team>();

        if (isLocalPlayer)
        {
            pScripts.levelSettingsToPlayerScript.localPlayer = gameObject;
        }

        // Everything after this return runs only on the owning client.
        if (!isLocalPlayer)
        {
            return;
        }

        // Invoke looks the method up by its string name, so renaming SetIsFirstTimeSpawningToFalse
        // without updating this string makes the call silently do nothing; the flag stays true
        // until the delayed call runs.
        if (isLocalPlayer && pScripts.levelSettingsToPlayerScript.isFirstTimeSpawning)
        {
            //Tells the server to send the boardcustom objects to this client if it is the first time spawning
            Invoke("SetIsFirstTimeSpawningToFalse", 2f);
        }

        if (isLocalPlayer)
        {
            //Sets the team isn't to the NetworkVar
            playerTeamScript.Networkteam1or2 = pScripts.levelSettingsToPlayerScript.team1or2;
            CmdTeamSync(playerTeamScript.team1or2);
            //Check Supporter Seeds
            if (PlayerPrefs.HasKey("SupSeeds") && PlayerPrefs.GetInt("SupSeeds") == 1)
            {
                pScripts.playerPickupItemsScript.CallCmdSupTreeSeeds(30);
            }
        }

        // In the lobby, team 1 gets the supporter hat when SupHat is 1 and the helmet otherwise,
        // while team 2 gets the hat only when SupHat is 1 and no headgear otherwise.
        if (pScripts.levelSettingsToPlayerScript.isLobby)
        {
            //Hopefully fixes rebel skin doubly equip off spawn
            if (pScripts.levelSettingsToPlayerScript.team1or2 == 1)
            {
                //ME
                if (PlayerPrefs.HasKey("SupHat"))
                {
                    if (PlayerPrefs.GetInt("SupHat") == 1)
                    {
                        pScripts.playerPickupItemsScript.EquipSupHat();
                    }
                    else
                    {
                        pScripts.playerPickupItemsScript.EquipHelmet();
                    }
                }
                else
                {
                    pScripts.playerPickupItemsScript.EquipHelmet();
                }
            }
            else
            {
                //ME
                if (PlayerPrefs.HasKey("SupHat") && PlayerPrefs.GetInt("SupHat") == 1)
                {
                    pScripts.playerPickupItemsScript.EquipSupHat();
                }
            }
            transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team0");
            // The int overload of Random.Range excludes the upper bound, so the yaw is a whole
            // number from -360 to 359 degrees.
            transform.localEulerAngles = new Vector3(0f, Random.Range(-360, 360), 0f);
            // Leaves the player holding nothing in the lobby.
            pScripts.playerPickupItemsScript.EquipItem("None");
        }
        // The mode blocks are separate ifs, so every flag that is set runs its block in turn, and
        // a later block can overwrite the gear, model and position set by an earlier one.
        if (pScripts.levelSettingsToPlayerScript.isDM)
        {
            //Activates the players HUD
            pScripts.levelSettingsToPlayerScript.PlayerHUD.SetActive(true);
            // Both the HUD object and its Canvas component are switched on, since an active object
            // with a disabled Canvas would still draw nothing.
            pScripts.levelSettingsToPlayerScript.PlayerHUD.GetComponent<Canvas>().enabled = true;

            // Team 1 and team 2 are tested with separate ifs; any other team value leaves the
            // player with no weapon, model change or new position.
            if (pScripts.levelSettingsToPlayerScript.team1or2 == 1)
            {
                if (PlayerPrefs.HasKey("SupHat"))
                {
                    if (PlayerPrefs.GetInt("SupHat") == 1)
                    {
                        pScripts.playerPickupItemsScript.EquipSupHat();
                    }
                    else
                    {
                        pScripts.playerPickupItemsScript.EquipHelmet();
                    }
                }
                else
                {
                    pScripts.playerPickupItemsScript.EquipHelmet();
                }
                pScripts.playerPickupItemsScript.CallCmdEquipItemsForNewlySpawnedCharacter("M4");
                //US
                GetComponent<Player_Meshes>().NetworkplayerModel = "US";
                // The model is set on the local synced property and also sent through a server
                // command carrying this object's name.
                GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "US");
                //Pos
                transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team0");
                // Yaw is a whole number from -200 to 199 degrees.
                transform.localEulerAngles = new Vector3(0f, Random.Range(-200, 200), 0f);
            }

            if (pScripts.levelSettingsToPlayerScript.team1or2 == 2)
            {
                if (PlayerPrefs.HasKey("SupHat") && PlayerPrefs.GetInt("SupHat") == 1)
                {

                    pScripts.playerPickupItemsScript.EquipSupHat();
                }
                pScripts.playerPickupItemsScript.CallCmdEquipItemsForNewlySpawnedCharacter("AK");
                //Rebel
                GetComponent<Player_Meshes>().NetworkplayerModel = "Rebel";
                GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "Rebel");
                //Pos
                transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team0");
                transform.localEulerAngles = new Vector3(0f, Random.Range(-200, 200), 0f);
            }
        }

        if (pScripts.levelSettingsToPlayerScript.isCTF)
        {
            //Gets the onselect buttons and adds the lister for changing teams
            pScripts.levelSettingsToPlayerScript.GreenTeamButton.GetComponent<Button>().onClick.RemoveAllListeners();
            pScripts.levelSettingsToPlayerScript.RedTeamButton.GetComponent<Button>().onClick.RemoveAllListeners();
            pScripts.levelSettingsToPlayerScript.GreenTeamButton.GetComponent<Button>().onClick.AddListener(OnChangeTeamGreenButtonClick);
            pScripts.levelSettingsToPlayerScript.RedTeamButton.GetComponent<Button>().onClick.AddListener(OnChangeTeamRedButtonClick);

            //Activates the players HUD
            pScripts.levelSettingsToPlayerScript.PlayerHUD.SetActive(true);
            pScripts.levelSettingsToPlayerScript.PlayerHUD.GetComponent<Canvas>().enabled = true;

            // Unlike the other modes, CTF reads the team from Player_Team rather than from the
            // level settings.
            if (playerTeamScript.team1or2 == 1)
            {
                if (PlayerPrefs.HasKey("SupHat"))
                {
                    if (PlayerPrefs.GetInt("SupHat") == 1)
                    {
                        pScripts.playerPickupItemsScript.EquipSupHat();
                    }
                    else
                    {
                        pScripts.playerPickupItemsScript.EquipHelmet();
                    }
                }
                else
                {
                    pScripts.playerPickupItemsScript.EquipHelmet();
                }

                pScripts.playerPickupItemsScript.CallCmdEquipItemsForNewlySpawnedCharacter("M4");

                //US
                GetComponent<Player_Meshes>().NetworkplayerModel = "US";
                GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "US");
                //Pos
                transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team1");
                // The player faces the same way as the team's spawn-bounds renderer instead of a
                // random yaw.
                transform.localEulerAngles = pScripts.levelSettingsToPlayerScript.spawnBoundsTeam1MeshRend.transform.localEulerAngles;
            }

            if (playerTeamScript.team1or2 == 2)
            {
                if (PlayerPrefs.HasKey("SupHat") && PlayerPrefs.GetInt("SupHat") == 1)
                {

                    pScripts.playerPickupItemsScript.EquipSupHat();
                }
                pScripts.playerPickupItemsScript.CallCmdEquipItemsForNewlySpawnedCharacter("AK");

                //Rebel
                GetComponent<Player_Meshes>().NetworkplayerModel = "Rebel";
                GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "Rebel");
                //Pos
                transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team2");
                transform.localEulerAngles = pScripts.levelSettingsToPlayerScript.spawnBoundsTeam2MeshRend.transform.localEulerAngles;
            }
        }

        if (pScripts.levelSettingsToPlayerScript.isCoOp)
        {
            //Activates the players HUD
            pScripts.levelSettingsToPlayerScript.PlayerHUD.SetActive(true);
            pScripts.levelSettingsToPlayerScript.PlayerHUD.GetComponent<Canvas>().enabled = true;

            if (pScripts.levelSettingsToPlayerScript.team1or2 == 1)
            {
                // Co-op ignores the SupHat preference: team 1 always gets the helmet and team 2
                // gets no headgear.
                pScripts.playerPickupItemsScript.EquipHelmet(); //ME
                pScripts.playerPickupItemsScript.CallCmdEquipItemsForNewlySpawnedCharacter("M4");

                //US
                GetComponent<Player_Meshes>().NetworkplayerModel = "US";
                GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "US");
                //Pos
                transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team0");
                transform.localEulerAngles = new Vector3(0f, Random.Range(-360, 360), 0f);
            }

            if (pScripts.levelSettingsToPlayerScript.team1or2 == 2)
            {
                //ME
                pScripts.playerPickupItemsScript.CallCmdEquipItemsForNewlySpawnedCharacter("AK");
                //Rebel
                GetComponent<Player_Meshes>().NetworkplayerModel = "Rebel";
                GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "Rebel");
                //Pos
                transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team0");
                transform.localEulerAngles = new Vector3(0f, Random.Range(-360, 360), 0f);
            }
        }
    }

    void Update()
    {
    }

    void SetIsFirstTimeSpawningToFalse()
    {
        if (isLocalPlayer)
        {
            // The OS stays an empty string on any platform other than standalone Mac or Windows,
            // including the editor.
            string OS = string.Empty;
            //PlayerOS To DedLog
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                OS = "Mac";
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                OS = "Win";
            }

            // Ping is the client's round-trip time as text, and FPS is copied from the on-screen
            // label's current text rather than measured here.
            CmdFirstTimeSpawningCommands(pScripts.playerIDScript.playerCustomName, pScripts.levelSettingsToPlayerScript.nClient.GetRTT().ToString(), pScripts.levelSettingsToPlayerScript.fpsText.text, pScripts.playerTeamScript.team1or2);

            //Tell server we joined
            pScripts.playerIDScript.CallCmdTellServerToSayIJoined();

            //Ded Log
            CmdDedServerLog(gameObject.name, OS);
        }

        // The flag is cleared after the commands are sent, so later spawns in the same session
        // skip this path.
        pScripts.levelSettingsToPlayerScript.isFirstTimeSpawning = false;
    }

    public virtual void OnClientNotReady()
    {
        // These hooks only write a log message.
        Debug.Log("CLIENT NOT READY CALLED");
    }

    public virtual void OnServerReady()
    {
        Debug.Log("SERVER READY CALLED");
    }

    [Command]
    void CmdTeamSync(int _team)
    {
        // Runs on the server, where setting the synced team lets the value reach all clients.
        pScripts.playerTeamScript.Networkteam1or2 = _team;
    }

    //CTF Team Change
    [Command]
    void CmdChangeTeam(string _team)
    {
        // Order matters: the player is killed first, then every client receives the RPC, and only
        // then is the server-side team changed.
        pScripts.playerHealthScript.CallCmdSuicide();
        RpcChangeTeam(_team);

        if (_team == "Green")
        {
            // Only "Green" maps to team 1; any other string, including "Red", gives team 2.
            playerTeamScript.Networkteam1or2 = 1;
        }
        else
        {
            playerTeamScript.Networkteam1or2 = 2;
        }
    }

    [ClientRpc]
    void RpcChangeTeam(string _team)
    {
        // The RPC runs on every client's copy of this player, but only the owner changes its local
        // team and model.
        if (!isLocalPlayer)
        {
            return;
        }

        // Resetting escapePressed together with hiding the menu keeps the menu state and its
        // display in step after the button click.
        pScripts.levelSettingsToPlayerScript.escapePressed = false;
        pScripts.levelSettingsToPlayerScript.DisplayEscapeMenu(false);

        if (_team == "Green")
        {
            // This updates the level-wide team value, which the mode branches in Start read on the
            // next spawn.
            pScripts.levelSettingsToPlayerScript.team1or2 = 1;
            //US
            GetComponent<Player_Meshes>().NetworkplayerModel = "US";
            GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "US");
        }
        else
        {
            pScripts.levelSettingsToPlayerScript.team1or2 = 2;
            //Rebel
            GetComponent<Player_Meshes>().NetworkplayerModel = "Rebel";
            GetComponent<Player_Meshes>().CallCmdTellServerOfModelChange(transform.name, "Rebel");
        }
    }

    //CTF Change Team Buttons
    void OnChangeTeamGreenButtonClick()
    {
        // Clicks on the team buttons run on the local client and reach the server through
        // CmdChangeTeam.
        CmdChangeTeam("Green");
    }

    void OnChangeTeamRedButtonClick()
    {
        CmdChangeTeam("Red");
    }

    //DedLog
    [Command]
    void CmdDedServerLog(string _playerID, string _OS)
    {
        // Forwards the player name and OS string to the level settings object's own logging call.
        pScripts.levelSettingsToPlayerScript.CallCmdDedServerLog(_playerID, _OS);
    }

    [Command]
    void CmdSyncCustTransObjectsIfFirstTimeSpawning()
    {
        if (!isServer)
        {
            return;
        }

        //This is just a safety
        NetworkTranform_Custom[] allTrans = FindObjectsOfType<NetworkTranform_Custom>();
        foreach (NetworkTranform_Custom trans in allTrans)
        {
            trans.CallRpcSetTransToSyncVarsForClientStart();
        }
    }

    [Command]
    void CmdFirstTimeSpawningCommands(string _playerName, string _ping, string _fps, int _teamInt)
    {
        //Tell the server we are first time spawining and to look for all objects
        pScripts.levelSettingsToPlayerScript.CallCmdSyncSceneForNewClients();
        pScripts.playerTeamScript.Networkteam1or2 = _teamInt;
    }
}
