/*
 * Developer tools on the player object. In any mode, typing P, O, K, E, Y in order asks the server
 * to play a sound on every client. In dev mode, the local player can also fly with the extra mouse
 * buttons and spawn networked items with F3 to F7. Spawning runs as a server command that checks
 * dev mode again before creating anything. The weapon holder transform is read in Start because
 * the flight code needs its forward direction.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Dev_Teleport : NetworkBehaviour 
{
	Transform weaponHolderTrans;
	public AudioSource lehmanBros;
	Player_ScriptsRef pScripts;
	bool p = false;
	bool o = false;
	bool k = false;
	bool e = false;
	bool y = false;
	// Use this for initialization
	void Awake () 
	{
		pScripts = GetComponent<Player_ScriptsRef>();	
	}
	void Start()
	{
		weaponHolderTrans = GetComponent<PlayerMovement>().WeaponHolder.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Each flag is set only when the previous one is already true, so the keys must come in
		// order. Other keys in between do not reset progress.
		if(Input.GetKeyDown(KeyCode.P))
		{
			p = true;
		}
		if(p && Input.GetKeyDown(KeyCode.O))
		{
			o = true;
		}
		if(o && Input.GetKeyDown(KeyCode.K))
		{
			k = true;
		}
		if(k && Input.GetKeyDown(KeyCode.E))
		{
			e = true;
		}
		if(e && Input.GetKeyDown(KeyCode.Y))
		{
			CmdLehmanBros();
			p = false;
			o = false;
			k = false;
			e = false;
			y = false;
		}
		
		// Any movement key clears the sequence, so the code cannot be completed while walking.
		if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.S) ||Input.GetKeyDown(KeyCode.D))
		{
			p = false;
			o = false;
			k = false;
			e = false;
			y = false;
		}
		// If references are missing, this returns after the key sequence has been handled, which
		// skips all dev-mode input.
		if(pScripts == null || pScripts.levelSettingsToPlayerScript == null) {return;}
		if(pScripts.levelSettingsToPlayerScript.isDevMode && isLocalPlayer)
		{
				// Run is checked after Crouch, so holding both gives 140. Zeroing the Rigidbody
				// velocity keeps physics from adding to or fighting the direct position change.
				if(Input.GetMouseButton(4))
				{
					int _spd = 70;
					if(Input.GetButton("Crouch"))
					{_spd = 35;}
					if(Input.GetButton("Run"))
					{_spd = 140;}
					transform.position += weaponHolderTrans.forward * _spd * Time.deltaTime;
					GetComponent<Rigidbody>().velocity = Vector3.zero;			
				}
				if(Input.GetMouseButton(3))
				{
					// Reverse flight defaults to 10, while Crouch and Run give the same 35 and 140
					// as forward flight.
					int _spd = 10;
					if(Input.GetButton("Crouch"))
					{_spd = 35;}
					if(Input.GetButton("Run"))
					{_spd = 140;}
					transform.position -= weaponHolderTrans.forward * _spd * Time.deltaTime;
					GetComponent<Rigidbody>().velocity = Vector3.zero;			
				}

				//dev spawn items
				if(Input.GetKeyDown(KeyCode.F3))
				{
					// F3 spawns weapons, F4 a biplane, F5 an ostrich, F6 a crate and F7 a jeep.
					// Each is requested from the server by a string key.
					CmdSpawnItems("Weapons");
				}
				if(Input.GetKeyDown(KeyCode.F4))
				{
					CmdSpawnItems("Biplane");
				}
				if(Input.GetKeyDown(KeyCode.F5))
				{
					CmdSpawnItems("Ostrich");
				}
				if(Input.GetKeyDown(KeyCode.F6))
				{
					CmdSpawnItems("ParaCrate");
				}
				if(Input.GetKeyDown(KeyCode.F7))
				{
					CmdSpawnItems("Jeep");
				}
		}
	}

	//SPAWN ITEMS
	[Command]
	void CmdSpawnItems(string _items)
	{
		// The server checks dev mode again itself, so a command arriving outside dev mode does
		// nothing.
		if(pScripts == null || pScripts.levelSettingsToPlayerScript == null || !pScripts.levelSettingsToPlayerScript.isDevMode) {return;}
		if(_items == "Weapons")
		{
			// All five weapons are created at the same point, one unit in front of the player.
			GameObject Bazooka = Instantiate(pScripts.playerPickupItemsScript.dropBazookaGM, transform.position + transform.forward * 1, transform.rotation);
			NetworkServer.Spawn(Bazooka);
			GameObject Grenade = Instantiate(pScripts.playerPickupItemsScript.dropGrenadeGM, transform.position + transform.forward * 1, transform.rotation);
			NetworkServer.Spawn(Grenade);
			GameObject AK = Instantiate(pScripts.playerPickupItemsScript.dropAKGM, transform.position + transform.forward * 1, transform.rotation);
			NetworkServer.Spawn(AK);
			GameObject M4 = Instantiate(pScripts.playerPickupItemsScript.dropM4GM, transform.position + transform.forward * 1, transform.rotation);
			NetworkServer.Spawn(M4);
			GameObject Sniper = Instantiate(pScripts.playerPickupItemsScript.dropSniperGM, transform.position + transform.forward * 1, transform.rotation);
			NetworkServer.Spawn(Sniper);
		}

		if(_items == "Biplane")
		{
			// The plane appears 5 units up with a forward velocity of 15. The player is moved to
			// the pilot position and given the same velocity before the plane is spawned to
			// clients.
			GameObject biplane = Instantiate(pScripts.levelSettingsToPlayerScript.biplanePrefab, transform.position + transform.up * 5, transform.rotation);
			biplane.GetComponent<Rigidbody>().velocity = transform.forward * 15;
			transform.position = biplane.GetComponent<Biplane>().pilotPos.position;
			pScripts.rb.velocity = transform.forward * 15;
			NetworkServer.Spawn(biplane);
		}

		if(_items == "Ostrich")
		{
			GameObject ostrich = Instantiate(pScripts.levelSettingsToPlayerScript.OstrichPrefab, transform.position + transform.up * 4, transform.rotation);
			// The player is moved onto the ostrich's attach point before the ostrich is spawned.
			transform.position = ostrich.GetComponent<Animal_Ostrich>().playterAttachTrans.position;
			NetworkServer.Spawn(ostrich);
		}

		if(_items == "ParaCrate")
		{
			// The crate appears 10 units up and 5 units ahead.
			GameObject crate = Instantiate(pScripts.levelSettingsToPlayerScript.ParaCratePrefab, transform.position + transform.up * 10 + transform.forward * 5, transform.rotation);
			NetworkServer.Spawn(crate);
		}
		
		if(_items == "Jeep")
		{
			// The jeep appears 2 units up and 4 units ahead.
			GameObject Jeep = Instantiate(pScripts.levelSettingsToPlayerScript.JeepPrefab, transform.position + transform.up * 2 + transform.forward * 4, transform.rotation);
			NetworkServer.Spawn(Jeep);
		}
}

[Command]
	void CmdLehmanBros()
	{
		// The command runs on the server, which relays it as a ClientRpc so that every client
		// plays the sound.
		RpcLehmanBros();
	}
	[ClientRpc]
	void RpcLehmanBros()
	{
		lehmanBros.Play();
	}
}
