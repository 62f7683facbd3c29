/*
 * Drives a parachuted supply crate across the network. The server checks each frame for ground
 * contact near RaycastTransZ, runs the landing itself and relays it, with the crate position and
 * push direction, so clients repeat it. After landing, the chute is pushed sideways for 2.7
 * seconds and destroyed after 10, and the server removes the crate after 300. OpenCrate swaps the
 * intact crate for its broken pieces once, and on the server rolls and spawns the loot before
 * removing the crate 10 seconds later.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;



public class ParaCrate : NetworkBehaviour {

	public GameObject[] Chute;
	public Transform SpawnTransM4;
	public Transform SpawnTransPogo;
	public Transform RaycastTransZ;
	public GameObject CrateStatic;
	public GameObject CrateBroken;
	public GameObject CrateBone;
	public Rigidbody[] CrateWood;
		public int health = 30;
	public Rigidbody rbCenter;
	public Rigidbody[] rbRing1;
	public Rigidbody[] rbRing2;
	private bool isPushing = true;
	public LayerMask mask;

	public AudioSource BreakAudio;
	public AudioSource FabricAudio;

	public GameObject[] SpawnPrefabsAray;

	private int destroyAfterSeconds = 300;
	public bool isLanded = false;

	private Vector3 ShootPushOnLandDirection;

	private bool isAlreadyOpened = false;


	void Start () {

		// The true argument includes inactive children, since CrateBroken stays hidden until
		// OpenCrate.
		CrateWood = CrateBroken.GetComponentsInChildren<Rigidbody> (true);

		// All chute bodies get equal mass, but drag falls from the centre outward (8, 5, 3), so
		// the outer rings move more freely than the centre.
		rbCenter.drag = 8;
		rbCenter.mass = 1f;
		foreach (Rigidbody rb in rbRing1)
		{
			rb.drag = 5;
			rb.mass = 1f;
		}
		foreach (Rigidbody rb in rbRing2)
		{
			rb.drag = 3;
			rb.mass = 1f;
		}

		// The integer ranges give x and z in -40..39, with a fixed 30 upward. The server's value
		// is sent in RpcHasLanded so every peer pushes the same way.
		ShootPushOnLandDirection = new Vector3(Random.Range (-40, 40), 30f, Random.Range (-40, 40));
	}
	

	void Update () {

		// Only the server detects landing. Once isLanded is set (on clients by RpcHasLanded), the box
		// check stops and the chute keeps being pushed until CancelPush.
		if (!isServer && !isLanded)
			return;

		if (isLanded == true)
		{
			PushShootAsideOnLanding ();
			return;
		}

		BoxCheckCheckForLanding();



	}

	public void DestroyChute()
	{
		foreach (GameObject g in Chute)
		{
			Destroy (g);
		}
	}


	[Command]
	private void CmdDestoryObject()
	{
		NetworkServer.Destroy (this.gameObject);
	}
	private void BoxCheckCheckForLanding()
	{

		if (Physics.CheckBox(RaycastTransZ.position, new Vector3(0.5f, 0.5f, 0.5f), RaycastTransZ.rotation, mask))
		{
			CrateLands ();
			CmdHasLanded (CrateStatic.transform.position);
		}

	}

	private void PushShootAsideOnLanding()
	{
		if (isPushing && rbCenter != null)
			rbCenter.AddForce (ShootPushOnLandDirection * 200f * Time.deltaTime);
	}
	private void CancelPush()
	{
		isPushing = false;

		if (FabricAudio != null)
		FabricAudio.Play ();
	}

	private void CrateLands()
	{


		// Removing the SpringJoint lets the crate body move on its own.
		Destroy (CrateStatic.GetComponent <SpringJoint> ());

		isLanded = true;

		Invoke ("CancelPush", 2.7f);

		if (FabricAudio != null)
		FabricAudio.Play ();

		// The bone is detached and given its own small collider and rigidbody, so it falls
		// separately from the crate.
		CrateBone.transform.parent = null;
		CrateBone.AddComponent<BoxCollider> ();
		CrateBone.GetComponent <BoxCollider> ().size = new Vector3 (0.2f, 0.2f, 0.2f);
		CrateBone.AddComponent<Rigidbody> ();
		CrateBone.GetComponent <Rigidbody> ().drag = 3;
		CrateStatic.GetComponent <Rigidbody> ().mass = 50;
		foreach (Collider col in CrateStatic.GetComponentsInChildren <Collider>())
		{
			col.tag = "CrateOpen";
		}

		Invoke ("DestroyChute", 10f);
		// Only the server schedules removal, through NetworkServer.Destroy.
		if (isServer)
		{
			Invoke ("DestoryCrateOnServer", destroyAfterSeconds);
		}
	}

	public void OpenCrate()
	{
		// This guard stops a second break from replaying the pieces and rolling the loot again.
		if (isAlreadyOpened)
			return;


		CrateBroken.transform.parent = this.transform;
		CrateStatic.SetActive (false);
		CrateBroken.SetActive (true);

		foreach (Rigidbody rb in CrateWood)
		{
			// Each piece starts with the crate's velocity plus a random impulse of -5..4 sideways
			// and -3..4 upward.
			rb.velocity = CrateStatic.GetComponent <Rigidbody> ().velocity;
			rb.AddForce (new Vector3 (Random.Range (-5, 5), Random.Range (-3, 5), Random.Range (-5, 5)), ForceMode.Impulse);
		}

		BreakAudio.Play ();

		isAlreadyOpened = true;


		if (isServer)
		{
			CmdSpawnItemInCrate ();

			Invoke ("CmdDestoryObject", 10f);
		}
	}









	#region NetworkingHasLanded

	[Command]
	private void CmdHasLanded(Vector3 _cratePos)
	{
		RpcHasLanded(ShootPushOnLandDirection, _cratePos);
	}

	[ClientRpc]
	private void RpcHasLanded(Vector3 pushVec, Vector3 _cratePos)
	{
		// The server has already run CrateLands in BoxCheckCheckForLanding, so it skips this.
		if (isServer)
			return;
		
		ShootPushOnLandDirection = pushVec;
		CrateLands ();

		// Snapping to the server's position keeps each client's crate where the server saw it
		// land.
		CrateStatic.transform.position = _cratePos;
	}

	#endregion


	#region Networking Spawn Item

	[Command]
	private void CmdSpawnItemInCrate()
	{
		//Spawn Cats
		int catRoll = Random.Range (0, 100);
		// Range(0, 100) yields 0..99, so cats appear on one roll in 100.
		if (catRoll == 5)
		{
			RpcSpawnCats ();
		}

		// A result of 0 or 1 picks prefab 0 or prefab 3, and either branch then adds 2 or 3 copies
		// of prefab 2.
		int itemChoice = Random.Range (0, 2);
		if (itemChoice == 0)
		{
			GameObject spawnedItem = Instantiate (SpawnPrefabsAray[0], SpawnTransM4.position + new Vector3 (Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f), 0), SpawnTransM4.rotation);
			// The main item inherits the crate's current velocity.
			spawnedItem.GetComponent <Rigidbody>().velocity = CrateStatic.GetComponent <Rigidbody> ().velocity;
			NetworkServer.Spawn (spawnedItem);

			for (int a = 0, count = Random.Range (2, 4); a < count; a++)
			{


				GameObject extraItem = Instantiate (SpawnPrefabsAray[2], SpawnTransM4.position + new Vector3 (Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f)), SpawnTransM4.rotation);
				NetworkServer.Spawn (extraItem);
			}


		}
		if (itemChoice == 1)
		{
			GameObject spawnedItem = Instantiate (SpawnPrefabsAray[3], SpawnTransM4.position + new Vector3 (Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f), 0), SpawnTransM4.rotation);
			spawnedItem.GetComponent <Rigidbody>().velocity = CrateStatic.GetComponent <Rigidbody> ().velocity;
			NetworkServer.Spawn (spawnedItem);

			for (int a = 0, count = Random.Range (2, 4); a < count; a++)
			{

				GameObject extraItem = Instantiate (SpawnPrefabsAray[2], SpawnTransM4.position + new Vector3 (Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f)), SpawnTransM4.rotation);
				NetworkServer.Spawn (extraItem);
			}
		}
	}

	#endregion

	private void DestoryCrateOnServer()
	{
		NetworkServer.Destroy (this.gameObject);
	}

	#region Sync For New Player

	[ClientRpc]
	public void RpcSyncForNewPlayer(Vector3 _pos, bool _isLanded)
	{
		// This acts only on clients that have not landed yet. It destroys the chute at once
		// instead of after 10 seconds.
		if (_isLanded && !isLanded)
		{
			CrateLands ();
			DestroyChute ();
			CrateStatic.transform.position = _pos;
		}
	}



	[ClientRpc]
	private void RpcSpawnCats()
	{
		// This creates 50 to 74 local objects that are not network-spawned, each destroyed after
		// 15 seconds.
		for (int i = 0, count = Random.Range (50, 75); i < count; i++)
		{
			GameObject spawnedItem = Instantiate (SpawnPrefabsAray[4], SpawnTransM4.position + new Vector3 (Random.Range (-0.2f, 0.2f), Random.Range (-0.21f, 0.2f), 0), Random.rotation);
			spawnedItem.GetComponent <Rigidbody>().velocity = new Vector3(Random.Range (-10, 10), Random.Range (0, 10), Random.Range (-10, 10));
			Destroy(spawnedItem, 15);
		}
	}


	#endregion
}
