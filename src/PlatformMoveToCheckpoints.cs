/*
 * Moves a platform through checkpoint transforms at a fixed speed. The server decides when each
 * checkpoint is reached and tells clients the next target along with the platform's current
 * position. Each physics step measures the platform's velocity from its displacement. Players
 * entering or leaving the trigger have that velocity subtracted or added, so their motion stays
 * relative to the platform. After the last checkpoint the lift stops until StartLift runs again,
 * and SyncForNewPlayer resends either the current target or the resting position.
 */
using UnityEngine.Networking;
using UnityEngine;

public class PlatformMoveToCheckpoints : NetworkBehaviour {

	public Transform[] checkpointTransfrorms;
	public bool isStarted;

	public float speed = 7; 
	public float radiousToCheckForRider = 2; 
	public Vector3 platformVelocity = Vector3.zero;
	private Vector3 lastPosForVelCal = Vector3.zero;
	public float pauseForSecondsAtCheckpoints = 5;

	public int pauseAtCheckpoint1 = 100, pauseAtCheckpoint2 = 100, pauseAtCheckpoint3 = 100, pauseAtCheckpoint4 = 100, pauseAtCheckpoint5 = 100;

	[HideInInspector]
	public Transform moveToTargetTrans;
	public GameObject objectToMove;

	int checkpointIndex;

	public bool loop;
	public bool autoStart = false;
	bool isDelaying;
	bool isDelayingForPause;

	void Awake()
	{
		
	}
	void Start () {

		if (autoStart)
		{
			StartLift ();
		}
	}


	void FixedUpdate () {

		// Per-step displacement over the step, so 0.1 per 0.02 s step gives 5. Riders read this on
		// entry and exit.
		platformVelocity = (objectToMove.transform.position - lastPosForVelCal) / Time.fixedDeltaTime;
		lastPosForVelCal = objectToMove.transform.position;

		MovePlatformFixed ();


		if (isServer)
		{
			SetTargets ();
		}

	}

	void MovePlatformFixed()
	{
		if (moveToTargetTrans == null)
		{
			return;
		}

		// MoveTowards never overshoots. At speed 7 and 0.02 s steps it moves 0.14 per step and
		// lands exactly on the target, which the 0.001 check in SetTargets relies on.
		objectToMove.transform.position = Vector3.MoveTowards
			(objectToMove.transform.position, moveToTargetTrans.position, speed * Time.fixedDeltaTime);

	}

	void SetTargets()
	{
		if (moveToTargetTrans == null)
			return;
		
		if (Vector3.Distance
			(objectToMove.transform.position, moveToTargetTrans.position) < 0.001f)

		{
			checkpointIndex++;


			// After the last checkpoint, the index returns to 0 and the target and isStarted are
			// cleared, so the lift stops until started again. StartLift therefore always sends index 0.
			if (checkpointIndex == checkpointTransfrorms.Length)
			{
				checkpointIndex = 0;
				moveToTargetTrans = null;
				isStarted = false;
				
				return;
			}

			isDelayingForPause = true;

			NextCheckpointSetting ();
		}
	}

	void NextCheckpointSetting()
	{
		moveToTargetTrans = checkpointTransfrorms [checkpointIndex];

		RpcChangeTarget (checkpointIndex, objectToMove.transform.position);
	}
	void SetIsDelayingForPauseFalse()
	{
		isDelayingForPause = false;

	}

	void OnTriggerEnter(Collider col)
	{
		if (isDelaying)
			return;
		
		if(col.CompareTag("Player"))
		{


			Player_StartMovingPlatforms pScript = col.attachedRigidbody.gameObject.GetComponent <Player_StartMovingPlatforms>();
			// The player's velocity becomes relative to the platform: 5 forward on a platform
			// moving 5 forward becomes 0.
			pScript.enterVel = pScript.pScripts.rb.velocity - platformVelocity;
			pScript.pmtcScript = this;

			pScript.pScripts.rb.velocity = pScript.pScripts.rb.velocity - platformVelocity;


		}
	}

	void OnTriggerExit(Collider col)
	{

		if(col.CompareTag("Player"))
		{

			Player_StartMovingPlatforms pScript = col.attachedRigidbody.gameObject.GetComponent <Player_StartMovingPlatforms>();

			// The platform velocity is added back on exit, so the player keeps the lift's motion.
			pScript.pScripts.rb.velocity += platformVelocity;
			pScript.exitVel = platformVelocity;
			pScript.pmtcScript = null;
			pScript.playerShouldUnParentFromLift = true;

			isDelaying = true;
			// For 0.1 s after an exit, entries are ignored, so a rider crossing the edge is not
			// slowed again at once.
			Invoke ("SetIsDelayingFalse", 0.1f);
		}
	}
	void SetIsDelayingFalse()
	{
		isDelaying = false;

	}


	#region Networking

	[ClientRpc]
	void RpcChangeTarget(int _checkpointIndex, Vector3 _pos)
	{
		// Clients snap to the server's position before heading to the new target, which removes
		// drift from their own movement.
		objectToMove.transform.position = _pos;
		moveToTargetTrans = checkpointTransfrorms [_checkpointIndex];
	}

	public void StartLift()
	{
		moveToTargetTrans = checkpointTransfrorms [0];
		isStarted = true;
		RpcChangeTarget (checkpointIndex, objectToMove.transform.position);
	}

	public void SyncForNewPlayer()
	{
		if (isStarted)
		{
			RpcChangeTarget (checkpointIndex, objectToMove.transform.position);
		} else
		{
			RpcSyncPosForNewPlayer (objectToMove.transform.position);
		}
	}

	[ClientRpc]
	private void RpcSyncPosForNewPlayer(Vector3 _pos)
	{
		objectToMove.transform.position = _pos;
	}

	#endregion
}
