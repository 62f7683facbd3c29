/*
 * Per-player network object that, on its owning client, asks the server to bind it to the next
 * preloaded character and then takes over that character's camera and projectiles. Start disables
 * the camera and listener on other clients' copies. The server command hands out character indices
 * in order and broadcasts each choice through an RPC, so every client links the same character.
 * Each frame the local copy smooths frame time for an FPS readout and runs a time gate.
 */
using UnityEngine;
using UnityEngine.Networking;

public class pMaster : NetworkBehaviour {

	public playerPlugInScript PIPScript;

	public Camera playerCam;

	public NetworkIdentity netID;

	public pMove pMoveScript;

	public PreLoadedObjects ploScript;

	public NetworkSceneMaster netSceneMasterScript;
	public NetPlayer_Health npHealthScript;
	public NetPlayer_Attack npAttackScript;
	public NetPlayer_Inventory npInventoryScript;

	//FPS Control
	private float updateCap = 0.01f;
	/// <summary>
	/// Set each frame by FPS_Cap; true while less than updateCap seconds have passed since the last
	/// accepted tick.
	/// </summary>
	public bool updateCapIsDelaying;
	public float timeSinceLastUpdate;
	private float timeOfLastUpdate;

	//FPS Counter
	private float deltaTime = 0.0F; //smoothed frame time
	private float fps; //Controls FPS Counter

	void Start () {
	
		ploScript = FindObjectOfType<PreLoadedObjects> ();
		netSceneMasterScript = FindObjectOfType<NetworkSceneMaster> ();

		if (!isLocalPlayer) {
			playerCam.GetComponent<AudioListener> ().enabled = false;
			playerCam.enabled = false;
		} else {
			CmdAskServerToAssignPloToNetPlayer ();
		}
	}

	void Update(){
		if (!isLocalPlayer) {
			return;
		} 

		// Moving average that closes 10% of the gap each frame: smoothed 0.02 with a 0.01 frame
		// gives 0.019, so fps shows about 52.6.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		fps = 1.0f / deltaTime;
		FPS_Cap();
	}

	void FPS_Cap(){
		if ((Time.time - timeOfLastUpdate) < updateCap) {
			updateCapIsDelaying = true;
		} else {
			// The gap is recorded only when it reaches the cap, and the window restarts here.
			timeSinceLastUpdate = Time.time - timeOfLastUpdate;
			updateCapIsDelaying = false;
			timeOfLastUpdate = Time.time;
		}
	}

	void OnGUI(){
		if (!isLocalPlayer) {
			return;
	}	

			if (GUI.Button (new Rect (Screen.width * 0.05f, Screen.height * 0.92f, 150, 15), "FPS " + fps.ToString ("F2"))) {
							}

		if (netSceneMasterScript != null) {

			if (GUI.Button (new Rect(Screen.width * 0.05f, Screen.height * 0.88f, 150, 15), netSceneMasterScript.numOfPlayers.ToString() + " Players")) {
				}
			if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.84f, 150, 15), " Total Kills: " + netSceneMasterScript.totalNumOfKills.ToString() + " of 100")) {
				}		
			}

	}

	//COMMANDS
	[Command]
	void CmdAskServerToAssignPloToNetPlayer(){
		//Tells the NetworkScene Master to sync its players
		netSceneMasterScript.SyncPlayers ();

		// Once every preloaded character is taken, later players get none.
		if (ploScript.playerSelectorItterator >= ploScript.playersPLO.Length) {
			return;
		}

		// Sends the index before the increment, so the first caller gets 0.
		RpcConnectNetPlayerToPloCharacter (ploScript.playerSelectorItterator);

		//increments itterator so if another NetPlayer Objec exists, it will go to next available Character
		ploScript.playerSelectorItterator++;
	}

	//RPCs
	[ClientRpc] //Client Side function, connects respective NetPlayer object to the preloaded character at the given index
	public void RpcConnectNetPlayerToPloCharacter(int _ploPlayerID){

		ConnectThisToPlayerObject (_ploPlayerID);
	

	}

	void ConnectThisToPlayerObject(int _ploPlayerID){

		PIPScript = ploScript.playersPLO [_ploPlayerID].GetComponent<playerPlugInScript> ();
		PIPScript.playerWhoIsControllingMeMasterScript = this;
		PIPScript.isBot = false;

		// Only the owning client claims the blasts and mounts its camera on the character.
		if (isLocalPlayer) {
			foreach (GameObject blast in PIPScript.ploScript.lazerBlastsLocalPlayer) {
				blast.GetComponent<ploProjectileLazerBlast> ().isDummy = false;
				blast.GetComponent<ploProjectileLazerBlast> ().pmScriptOfPlayer = this;
			}

			playerCam.transform.parent = PIPScript.camTrans;
			playerCam.transform.position = PIPScript.camTrans.position;
			playerCam.transform.rotation = PIPScript.camTrans.rotation;

		}

	}

}
