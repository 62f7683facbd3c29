/*
 * Parents every collider entering the trigger to this object, except those tagged PlayerHitboxes,
 * Weapon or Buildings, and unparents them on exit so they ride along. A Player entry also sets
 * StartPlatform on the MoveToCheckpointsArray found in a parent.
 */
using UnityEngine;

public class PlatformParentUser : MonoBehaviour {

	Vector3 lastPos;
	Vector3 relPosChange;

	Rigidbody rb;

	MoveToCheckpointsArray moveToCheckpointsScript;

	bool iterComplete = true;
	bool playerPosUpdated = true;

	void Start () {

		rb = GetComponent <Rigidbody> ();

		moveToCheckpointsScript = GetComponentInParent<MoveToCheckpointsArray> ();
	}


	void Update () {
	}




	void OnTriggerEnter(Collider _col)
	{
		if (_col.tag != "PlayerHitboxes" && _col.tag != "Weapon" && _col.tag != "Buildings")
			_col.transform.parent = this.transform;


		if (_col.tag == "Player")
		{
			moveToCheckpointsScript.StartPlatform = true;
		}
	}
	void OnTriggerExit(Collider _col)
	{
		if (_col.tag != "PlayerHitboxes" && _col.tag != "Weapon" && _col.tag != "Buildings")
			_col.transform.parent = null;


	}
}
