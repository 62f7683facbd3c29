/*
 * Keeps one transform's position and local Euler rotation, and optionally a rigidbody's velocity,
 * matched from the server to clients through three SyncVars. Each frame Update sends on the server
 * and applies on everyone else. SendSyncInfo writes changes above a threshold through the
 * NetworkPos, NetworkRot and NetworkVel setters, which set dirty bits 1, 2 and 4. OnSerialize
 * writes only the dirty values in that bit order, and OnDeserialize reads them back in the same
 * order. On clients, RecieveSyncInfo either snaps to the received values or eases toward them.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.Networking;

[NetworkSettings (channel = 1, sendInterval = 0.1f)]
public class SyncTransCust2 : NetworkBehaviour // Synchronize all SyncVars from the Server to the Clients
{
	// Use this for initialization
	void Start ()
	{
		// Null when the scene has no _LevelSettingsToPlayer; SendSyncInfo then falls back to its
		// own per-second rate limit.
		lvlSetToPlayerScript = GameObject.FindObjectOfType<_LevelSettingsToPlayer>();

		if (transToSync == null) // If there is no transform to synronize assign it to this's transform
		{
			transToSync = transform;
		}

		if(rbToSync == null && isSyncingVel)
		{
			rbToSync = transToSync.GetComponent<Rigidbody>();
		}

		// Seeds Pos and Rot from the starting pose through the setters, so the SyncVars hold the
		// real pose instead of zero before the first update arrives.
		NetworkPos = transToSync.position;
		NetworkRot = transToSync.localEulerAngles;
	}

	private _LevelSettingsToPlayer lvlSetToPlayerScript;
	
	public Transform transToSync;
	public Rigidbody rbToSync;
	public bool isSyncingVel = false;

	public bool isRawSync;
	public bool isLerpSync;
	public bool isMoveTowardsSync;

	private Vector3 testlerptopostarget;

	[SyncVar (hook = "PosSV")] Vector3 Pos = Vector3.zero;
	[SyncVar (hook = "RotSV")] Vector3 Rot = Vector3.zero;
	[SyncVar (hook = "VelSV")] Vector3 Vel = Vector3.zero;

	Vector3 lastPosSent = Vector3.zero;
	Vector3 lastRotSent = Vector3.zero;
	Vector3 lastVelSent = Vector3.zero;
 
	/// <summary>
	/// Distance thresholds below which a change is not sent: 0.03 units for position, and also for
	/// velocity, and 0.1 in Euler-degree space for rotation. A move of 0.02 units is not sent.
	/// </summary>
	float posSendThresh = 0.03f;
	float RotSendThresh = 0.1f;

	public float rotLerpRate = 15;
	public float posLerpRate = 15;

	public bool isSyncingPos = true; // If we are not synchronizing the position ignore it
	public bool isSyncingRot = true; // If we are not synchronizing the rotation ignore it

	/// <summary>
	/// Used only when no level settings script was found. 20 gives at most one send every 0.05 s.
	/// </summary>
	public float maxUpdatesASecond = 20;
	private float lastUpdateSendTime;

	
	// Update is called once per frame
	void Update ()
	{
		if(transToSync == null)
		{
			DebugConsole.Log("TransformToSync Not Found: " + transform.name);
			return;
		}

		// An inactive object neither sends nor applies updates.
		if(!transToSync.gameObject.activeSelf)
		{
			return;
		}

		if (isServer)
			SendSyncInfo();
		else
			RecieveSyncInfo();
	}



	// Server
	void SendSyncInfo()
	{
		if(lvlSetToPlayerScript == null)
		{
			// Returns early while the rate limit says it is too soon.
			if(LimitMaxUpdatesSentPerSecond())
			{return;}
		}
		else
		if(!lvlSetToPlayerScript.canSendNetUpdate)
		{return;}

		if(isSyncingPos)
		{
			if(Vector3.Distance(transToSync.position, lastPosSent) > posSendThresh)
			{
				NetworkPos = transToSync.position;
				// Pos already holds the value just written, so the next distance check compares
				// against what was sent.
				lastPosSent = Pos;
			}
		}

		if(isSyncingRot)
		{
			if(Vector3.Distance(transToSync.localEulerAngles, lastRotSent) > RotSendThresh)
			{
				NetworkRot = transToSync.localEulerAngles;
				lastRotSent = Rot;
			}
		}

		if(isSyncingVel)
		{
			if(rbToSync != null)
			{
				if(Vector3.Distance(rbToSync.velocity, lastVelSent) > posSendThresh)
				{
					NetworkVel = rbToSync.velocity;
					lastVelSent = Vel;
				}
			}
		}
		

	}

	// Client
	void RecieveSyncInfo()
	{
		if(isRawSync)
		{
			if(isSyncingPos)
			{
				// A zero vector is read as "no value received yet" and skipped. This also skips a
				// real origin position.
				if(Pos != Vector3.zero)
				transToSync.position = Pos;
			}

			if(isSyncingRot)
			{
				if(Rot != Vector3.zero)
				transToSync.localEulerAngles = Rot;
			}

			if(isSyncingVel)
			{
				if(rbToSync != null)
				{
					rbToSync.velocity = Vel;
				}
			}
		}
		
		if(isLerpSync)
		{
			if(isSyncingPos)
			{
				if(Pos != Vector3.zero)
				transToSync.position = Vector3.Lerp(transToSync.position, Pos, posLerpRate * Time.deltaTime);
			}

			if(isSyncingRot)
			{
				if(Rot != Vector3.zero)
				transToSync.localRotation = Quaternion.Lerp(transToSync.localRotation, 
				Quaternion.Euler(Rot), rotLerpRate * Time.deltaTime);
			}

			if(isSyncingVel)
			{
				if(rbToSync != null && Vel != Vector3.zero)
				{
					rbToSync.velocity = Vector3.Lerp(rbToSync.velocity, Vel, posLerpRate * Time.deltaTime);
				}
			}
		}

		if(isMoveTowardsSync)
		{
		}
}


	void PosSV(Vector3 _pos)
	{
		NetworkPos = _pos;
	}

	void RotSV(Vector3 _rot)
	{
		NetworkRot = _rot;
	}

	void VelSV(Vector3 _vel)
	{
		NetworkVel = _vel;
	}

	bool LimitMaxUpdatesSentPerSecond()
	{
		// With a rate of 0 the limit 1/0 is infinite, so this always returns true and nothing is
		// sent.
		if(Mathf.Abs(Time.time - lastUpdateSendTime) < (1.0f)/maxUpdatesASecond)
		return true;

		lastUpdateSendTime = Time.time;
		return false;
	}

	public Vector3 NetworkPos
    {
        get {
			return Pos;
			}
        [param: In]
		set {
            // The guard stops PosSV's own write back to NetworkPos from calling the hook again.
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                PosSV (value);
                syncVarHookGuard = false;
            }
            // Bit 1u must match the bit tested for Pos in OnSerialize and OnDeserialize.
            SetSyncVar(value, ref Pos, 1u);
		}

    }

	public Vector3 NetworkRot
    {
        get {
			return Rot;
			}
        [param: In]
		set {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                RotSV (value);
                syncVarHookGuard = false;
            }
            // Bit 2u pairs with Rot in OnSerialize and OnDeserialize.
            SetSyncVar(value, ref Rot, 2u);
		}
		
    }

	public Vector3 NetworkVel
    {
        get {
			return Vel;
			}
        [param: In]
		set {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                VelSV (value);
                syncVarHookGuard = false;
            }
            // Bit 4u pairs with Vel in OnSerialize and OnDeserialize.
            SetSyncVar(value, ref Vel, 4u);
		}
		
    }





	void UNetVersion()
	{

	}

    public override int GetNetworkChannel()
    {
        // Matches the channel given in the NetworkSettings attribute.
        return 1;
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll) // For the purpose of saving load states
        {
            // The full state is always Pos, Rot and Vel in that order, with no dirty mask.
            // OnDeserialize reads the initial state the same way.
            writer.Write(Pos);
            writer.Write(Rot);
            writer.Write(Vel);
            return true;
        }

        bool wroteSyncVar = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!wroteSyncVar)
            {
                // The mask is written once, before the first dirty value. For dirty bits 5 the
                // stream is 5, Pos, Vel.
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
          	writer.Write(Pos); // the dirty bit number must correspond to the method syncing ID
        }

        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
          	writer.Write(Rot); // the dirty bit number must correspond to the method syncing ID
        }

        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
          	writer.Write(Vel); // the dirty bit number must correspond to the method syncing ID
        }

        if (!wroteSyncVar)
        {
            // With nothing dirty, a zero mask is still written so the reader finds one. Returning
            // false reports that no value changed.
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }

        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState) // Deserialize or "Decompress" the data sent to us at the client
    {
        if (initialState)
        {
            // The initial state is assigned straight to the fields, so the hooks do not run.
            Pos = reader.ReadVector3();
            Rot = reader.ReadVector3();
            Vel = reader.ReadVector3();
            return;
        }

        // Values must be read in the same 1, 2, 4 order that OnSerialize wrote them, or later
        // vectors are misread.
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            PosSV(reader.ReadVector3());
        }

        if ((dirtyBits & 2) != 0)
        {
            RotSV(reader.ReadVector3());
        }

        if ((dirtyBits & 4) != 0)
        {
            VelSV(reader.ReadVector3());
        }
    }
}
