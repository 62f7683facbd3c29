/*
 * Carries a player along behind a rocket that hit them, then sets the rocket off. A client's
 * CmdPushPlayerByRocket makes the server find the hit player by object name and run
 * RpcPushPlayerByRocket on every client, which shows the attached rocket model. Only the hit
 * player's owning client then moves the Rigidbody in FixedUpdate and runs a half-second wall check
 * that sets upward lift. After a seven-second fuse, ExplodePushRocket hides the rocket on all
 * clients through a Command/ClientRpc pair and asks the shooter's own client to create the
 * explosion, or creates it locally if the shooter is gone.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_PushedByRocket : NetworkBehaviour {

	/// <summary>
	/// Time.time at which the carried rocket explodes; it is set only on the owning client, and 0
	/// means no fuse is running.
	/// </summary>
	public float explodeTime = 0f;

	private Player_ScriptsRef pScripts;

	public GameObject pushRocketGM;

	public bool isPlayerBeingPushedByRocket = false;

	/// <summary>
	/// Upward velocity change per second; RayCastForWallToCrashInto sets it to 400 when a wall is
	/// ahead and 0 otherwise.
	/// </summary>
	float pushForceLift = 0f;

	float pushForce = 900f;

	public Vector3 pushDirection = Vector3.zero;

	public LayerMask castForWallMask;

	public Transform spineToAttachRocketTo;

	public string playerWhoShotTheRocket = "";

	// Use this for initialization
	void Start () {

		pScripts = gameObject.GetComponent<Player_ScriptsRef>();

		pushRocketGM.transform.parent = spineToAttachRocketTo;
		pushRocketGM.transform.position = spineToAttachRocketTo.position;
		
	}
	
	void FixedUpdate () {
		CarriedByRocket();
	}




	void CarriedByRocket(){

		// A zero direction would make LookRotation below log an error, and there is no push to
		// apply without one.
		if (pushDirection == Vector3.zero){ return; }

		if (isPlayerBeingPushedByRocket == false){ return; }
		
		pushRocketGM.transform.rotation = Quaternion.LookRotation(pushDirection);


		// Everything above runs on every client so the rocket model turns for all viewers; forces
		// and the fuse belong only to the owning client.
		if (!isLocalPlayer){ return; }



		if (explodeTime != 0 && Time.time > explodeTime)
		{
			ExplodePushRocket(playerWhoShotTheRocket);
		}

		// Thrust is only added while speed is under 18, so the push stops accelerating past that,
		// and the multiplier shrinks as relVelocity.z grows. With a 0.02 s physics step the three
		// branches add 36, 21.6 and 18 units of velocity per step for each unit of pushDirection.
		if (pScripts.rb.velocity.magnitude < 18){

			if (pScripts.playerPreBreakWallsScript.relVelocity.z < 1.5f){

				pScripts.rb.AddForceAtPosition(pushDirection * pushForce * 2 * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);

			}

			else if (pScripts.playerPreBreakWallsScript.relVelocity.z < 6){
				
				pScripts.rb.AddForceAtPosition(pushDirection * pushForce * 1.2f * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);
				
			}

			else{


				pScripts.rb.AddForceAtPosition(pushDirection * pushForce * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);

			}
		}

		// Lift ignores the speed cap; at 400 and a 0.02 s step it adds 8 units of upward velocity
		// per step.
		pScripts.rb.AddForce(0, pushForceLift * Time.fixedDeltaTime, 0, ForceMode.VelocityChange);

		pushRocketGM.transform.rotation = Quaternion.LookRotation(pushDirection);

	}


	void RayCastForWallToCrashInto(){


		if (isPlayerBeingPushedByRocket == false){ return; }


		RaycastHit hit;
		// Casts a box with 1.5 half extents up to 15 units along the relative-velocity arrow; a
		// hit on castForWallMask turns on lift.
		if (Physics.BoxCast(transform.position, new Vector3(1.5f, 1.5f, 1.5f), pScripts.playerPreBreakWallsScript.relVelArrowTrans.forward, out hit, transform.rotation, 15, castForWallMask)){
			
			pushForceLift = 400;
			
		}
		else{
			
			pushForceLift = 0;
			
		}

	}



	[Command]
	public void CmdPushPlayerByRocket(string rocketName, string _hitPlayerName, Vector3 _rocketPos, Vector3 _pushDirection, string _nameOfShooter){

		// Players are located by GameObject name; if none matches, the push is dropped and only
		// logged.
		if (GameObject.Find(_hitPlayerName) != null) {

			GameObject.Find(_hitPlayerName).GetComponent<Player_PushedByRocket>().RpcPushPlayerByRocket(rocketName, _rocketPos, _pushDirection, _nameOfShooter);

		}
		else{ DebugConsole.Log("Server Failed to find player " + _hitPlayerName + " by name"); }
	}
	
	[ClientRpc]
	public void RpcPushPlayerByRocket(string _rocketName, Vector3 _rocketPos, Vector3 _pushDirection, string _nameOfRocketShooter){

		// Destroy visible rocket in air.
		GameObject rocketThatHit = GameObject.Find(_rocketName);
		if (rocketThatHit != null) {
			rocketThatHit.GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
		}
		
		playerWhoShotTheRocket = _nameOfRocketShooter;

		isPlayerBeingPushedByRocket = true;
		pushRocketGM.transform.position = transform.position;
		pushRocketGM.transform.rotation = Quaternion.LookRotation(_pushDirection);
		pushRocketGM.SetActive(true);
		pushDirection = _pushDirection;


		// Only the hit player's owning client moves the body, so the rest of this RPC is skipped
		// elsewhere.
		if (!isLocalPlayer){ return; }

		// Cancelling first keeps a repeated hit from stacking a second repeating wall check.
		CancelInvoke("RayCastForWallToCrashInto");
		InvokeRepeating("RayCastForWallToCrashInto", 0.5f, 0.5f);


		// Ostrich, ledge and biplane states are left so they don't hold the player while the
		// rocket pushes.
		if (pScripts.playerRideOstrichScript.isRidingOstrich == true){
			pScripts.playerRideOstrichScript.Exit();
			pScripts.playerRideOstrichScript.CmdExit();
		}
		
		if (pScripts.playerMovementScript.isGrabbingLedge == true){
			pScripts.playerMovementScript.LetGoOfLedge();
		}
		
		//BIPLANE
		if (pScripts.playerVehiclesScript.isBiplanePilot == true && pScripts.playerVehiclesScript.isBiplanePilot == true){
			
			pScripts.playerVehiclesScript.biplaneScript.ExitPlane(transform.name);
			pScripts.playerVehiclesScript.shouldExitPlane = true;
			
		}
		if (pScripts.playerVehiclesScript.isBiplaneCoPilot == true){
			
			pScripts.playerVehiclesScript.biplaneScript.ExitPlaneCoPilot(transform.name);
			pScripts.playerVehiclesScript.shouldExitPlane = true;
			
		}
		
		// Seven-second fuse checked in CarriedByRocket; a new hit restarts it.
		explodeTime = Time.time + 7;
		



		pScripts.rb.velocity += _pushDirection*6.5f;
		// The player is moved to the rocket's hit position, so the model is placed and shown again
		// below.
		transform.position = _rocketPos;
		
		pushRocketGM.transform.position = transform.position;
		pushRocketGM.transform.rotation = Quaternion.LookRotation(_pushDirection);
		pushRocketGM.SetActive(true);


	}

	/// <summary>
	/// Clears the push flag on this client; on the owning client it also hides the rocket on other
	/// clients and triggers the explosion. If the shooter's object is found, the shooter's own
	/// client creates the explosion at this rocket's position; otherwise it is created here with
	/// the shooter's name passed through.
	/// </summary>
	public void ExplodePushRocket(string _nameOfPlayerWhoShotRocket){
		
		isPlayerBeingPushedByRocket = false;

		if (isLocalPlayer){

			CmdTurnOffPushedByRocketAfterExplosion();


			GameObject playerWhoShotTheRocketGameObject = GameObject.Find(_nameOfPlayerWhoShotRocket);
			
			if (playerWhoShotTheRocketGameObject != null) {
				CmdTellPlayerWhoShotTheRocketToCallExplosion(_nameOfPlayerWhoShotRocket, transform.name);
			}
			else{
				pScripts.playerBazookaScript.Explode(pushRocketGM.transform.position, "", _nameOfPlayerWhoShotRocket);
			}


		}


		pushRocketGM.SetActive(false);

	}


	
	[Command]
	void CmdTurnOffPushedByRocketAfterExplosion(){

		RpcTurnOffPushedByRocketAfterExplosion();
		
	}
	
	[ClientRpc]
	void RpcTurnOffPushedByRocketAfterExplosion(){
		
		// The owning client already cleared its state in ExplodePushRocket.
		if (isLocalPlayer){ return; }
		
		isPlayerBeingPushedByRocket = false;
		pushRocketGM.SetActive(false);
		
	}



	
	[Command]
	void CmdTellPlayerWhoShotTheRocketToCallExplosion(string _shooterName, string _shooteeName){

		GameObject fireFromGM = GameObject.Find(_shooterName);
		
		if (fireFromGM == null) { return; }

		
		fireFromGM.GetComponent<Player_PushedByRocket>().RpcTellPlayerWhoShotTheRocketToCallExplosion(_shooteeName);
		
	}
	
	[ClientRpc]
	public void RpcTellPlayerWhoShotTheRocketToCallExplosion(string _shooteeName){

		// Only the shooter's owning client creates the explosion, so it happens once, with its own
		// name passed as the shooter.
		if (isLocalPlayer == false){ return; }

		GameObject fireFromGM = GameObject.Find(_shooteeName);
		
		if (fireFromGM == null) { return; }

		pScripts.playerBazookaScript.Explode(fireFromGM.GetComponent<Player_PushedByRocket>().pushRocketGM.transform.position, "", transform.name);
		
	}

	
}
