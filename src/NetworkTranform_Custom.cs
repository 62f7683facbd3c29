/*
 * Mirrors the server's transform into two synced fields and copies them onto clients only when
 * told to. On the server, Update writes changed values through NetworksyncPos and NetworksyncRot,
 * which mark dirty bits 1 and 2. OnSerialize then sends the mask and only the flagged values, and
 * OnDeserialize stores them on each client. Receiving values never moves a client's transform.
 * That happens only when the server calls CallRpcSetTransToSyncVarsForClientStart, and each client
 * then copies the values it last received.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The server keeps the object's position and rotation in synced variables; on request, clients
/// snap the transform to the values last synced.
/// </summary>
public class NetworkTranform_Custom : NetworkBehaviour
{
    [SyncVar]
    public Vector3 syncPos;
    [SyncVar]
    public Quaternion syncRot = Quaternion.identity;

    void Update()
    {
        // Only the server produces values; clients just receive them.
        if (!isServer)
        {
            return;
        }
        if (transform.position != syncPos)
        {
            // Writing through the property marks bit 1 dirty so the next serialize sends it;
            // assigning syncPos directly would stay local.
            NetworksyncPos = transform.position;
        }
        // Rotation is compared through Euler angles, so bit 2 is marked only when those angles
        // differ.
        if (transform.eulerAngles != syncRot.eulerAngles)
        {
            NetworksyncRot = transform.rotation;
        }
    }

    [ClientRpc]
    public void RpcSetTransToSyncVarsForClientStart()
    {
        // The server's transform is the source of the values, so only clients snap.
        if (isServer)
        {
            return;
        }
        transform.position = syncPos;
        transform.rotation = syncRot;
    }

    public Vector3 NetworksyncPos
    {
        get
        {
            return syncPos;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref syncPos, 1u);
        }
    }

    public Quaternion NetworksyncRot
    {
        get
        {
            return syncRot;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref syncRot, 2u);
        }
    }

    /// <summary>
    /// A host's client also runs this, but the isServer check in the RPC leaves the host's
    /// transform unchanged.
    /// </summary>
    protected static void InvokeRpcRpcSetTransToSyncVarsForClientStart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetTransToSyncVarsForClientStart called on server.");
            return;
        }
        ((NetworkTranform_Custom)obj).RpcSetTransToSyncVarsForClientStart();
    }

    /// <summary>
    /// Server only: the RPC carries no arguments, just its id and this object's netId.
    /// </summary>
    public void CallRpcSetTransToSyncVarsForClientStart()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetTransToSyncVarsForClientStart called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetTransToSyncVarsForClientStart);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendRPCInternal(networkWriter, 0, "RpcSetTransToSyncVarsForClientStart");
    }

    static NetworkTranform_Custom()
    {
        // The RPC is sent under this id and looked up by it, so it must match on every peer.
        kRpcRpcSetTransToSyncVarsForClientStart = -1966735841;
        RegisterRpcDelegate(typeof(NetworkTranform_Custom), kRpcRpcSetTransToSyncVarsForClientStart, new CmdDelegate(InvokeRpcRpcSetTransToSyncVarsForClientStart));
        NetworkCRC.RegisterBehaviour("NetworkTranform_Custom", 0);
    }

    /// <summary>
    /// forceAll writes both values with no mask, matching the initialState branch of OnDeserialize.
    /// Otherwise the mask goes first, then only the flagged values. Example: if only the rotation
    /// changed, the mask is 2, then the quaternion is written and the method returns true.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(syncPos);
            writer.Write(syncRot);
            return true;
        }
        bool wroteSyncVar = false;
        if ((base.syncVarDirtyBits & 1u) != 0)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(syncPos);
        }
        if ((base.syncVarDirtyBits & 2u) != 0)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(syncRot);
        }
        // With nothing flagged the mask is still written, so the reader always finds one; false
        // reports no change.
        if (!wroteSyncVar)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            syncPos = reader.ReadVector3();
            syncRot = reader.ReadQuaternion();
            return;
        }
        // The mask decides which values follow, in the writer's order: bit 1 is the position, bit
        // 2 the rotation.
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            syncPos = reader.ReadVector3();
        }
        if ((dirtyBits & 2) != 0)
        {
            syncRot = reader.ReadQuaternion();
        }
    }

    private static int kRpcRpcSetTransToSyncVarsForClientStart;
}
