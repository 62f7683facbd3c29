/*
 * Switches a player's skeleton between animator-driven bones and a physics ragdoll, and pushes the
 * ragdoll across the network. Start caches the bone rigidbodies and colliders and makes them
 * kinematic. A repeating 0.1 s sample keeps velBeforeImpact current so enableRagdoll(true) can
 * hand that motion to the bones. CmdAddForceToRagdoll relays through the server so
 * AddForceToRagdoll runs on every client.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_Ragdoll : NetworkBehaviour {

	public GameObject BonesParrent;

	private Animator Animator;

	public Rigidbody[] rbArray;
	public Collider[] colArray;

	private Rigidbody PlayerRB;

	public Collider[] playerArmsColArray;

	public Vector3 velBeforeImpact;

	Player_ScriptsRef pScripts;

	// Use this for initialization
	void Start () {
		pScripts = GetComponent<Player_ScriptsRef>();

		// Sampling every 0.1 s lets velBeforeImpact still hold the speed from before a collision
		// slowed the body.
		InvokeRepeating("CalculateVelBeforeImbact", 0, 0.1f);

		rbArray = BonesParrent.GetComponentsInChildren<Rigidbody>();
		colArray = BonesParrent.GetComponentsInChildren<Collider>();
		Animator = BonesParrent.GetComponent<Animator>();

		PlayerRB = GetComponent<Rigidbody>();


		foreach (Rigidbody rb in rbArray){

			rb.isKinematic = true;

		}

		if (isLocalPlayer) {
			foreach (Collider col in colArray){
				
				col.gameObject.layer = 20;
				
			}
		}
	}
	
	// Update is called once per frame
	void Update () {



	}

	public void AddForceToRagdoll(Vector3 _force, int _damageID_2Grenade){

		// Type 0 pushes every bone with _force as an impulse; type 2 treats _force as the
		// explosion centre, with force 55 and radius 5.4; any other value does nothing. Bones are
		// made non-kinematic first, or the force would have no effect.
		if (_damageID_2Grenade == 0) {
			foreach (Rigidbody rb in rbArray){
				
				rb.isKinematic = false;
				
				rb.AddForce(_force, ForceMode.Impulse);
				
			}
		}



		if (_damageID_2Grenade == 2) {
			foreach (Rigidbody rb in rbArray){
				
				rb.isKinematic = false;
				
				rb.AddExplosionForce(55, _force, 5.4f, 0, ForceMode.Impulse);
				
			}
		}


	}

	[Command]
	public void CmdAddForceToRagdoll(Vector3 _force, int _damageID_2grenade){

		RpcAddForceToRagdoll(_force, _damageID_2grenade);

	}

	[ClientRpc]
	void RpcAddForceToRagdoll(Vector3 _force, int _damageID){

		AddForceToRagdoll(_force, _damageID);

	}





	public void enableRagdoll(bool on){

		if (on) {
			foreach (Rigidbody rb in rbArray){

				rb.isKinematic = false;

					rb.velocity += velBeforeImpact;

				// Each bone gets a fifteenth of the player's mass; for example, a mass of 75 gives
				// 5 per bone.
				rb.mass = pScripts.rb.mass/15;

			}

			foreach (Collider col in colArray){
				
				col.gameObject.layer = 26;
				
			}

			Animator.enabled = false;
		} 
		else {		
			
			foreach (Rigidbody rb in rbArray){
				
				rb.isKinematic = true;
			}

			// Non-ragdoll collider layers depend on ownership; the local player gets the same
			// layer Start gave it.
			if (isLocalPlayer) {
				foreach (Collider col in colArray){
					
					col.gameObject.layer = 20;
					
				}
			}
			else{
				foreach (Collider col in colArray){
					
					col.gameObject.layer = 11;
					
				}
			}

			Animator.enabled = true;
		}


	}


	/// <summary>
	/// Later checks override earlier ones, so a moving platform's velocity wins over a biplane's,
	/// which wins over an ostrich's, which wins over the player's own Rigidbody.
	/// </summary>
	void CalculateVelBeforeImbact(){

		velBeforeImpact = PlayerRB.velocity;

		if (pScripts.playerRideOstrichScript.ostrichRB != null) {
			velBeforeImpact = pScripts.playerRideOstrichScript.ostrichRB.velocity;
		}

		if (pScripts.playerVehiclesScript.biplaneRB != null) {
			velBeforeImpact = pScripts.playerVehiclesScript.biplaneRB.velocity;
		}

		if (pScripts.playerStartMovingPlatformScript.pmtcScript != null){
			velBeforeImpact = pScripts.playerStartMovingPlatformScript.pmtcScript.platformVelocity;
		}

	}






}
