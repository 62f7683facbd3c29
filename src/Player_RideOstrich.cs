/*
 * The server calls CallRpcEnter with an ostrich's name. On each client, RpcEnter finds that
 * ostrich, puts the player under its attach point, snaps the player onto it, and records the
 * ostrich and its rigidbody in the three riding fields. Exit undoes the parenting and clears those
 * fields on whichever peer calls it. CmdExit runs Exit on the server.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Seats the player on an ostrich at its attach point, and takes it off again.
/// </summary>
public class Player_RideOstrich : NetworkBehaviour
{
    public bool isRidingOstrich;
    public GameObject ostrichGM;
    public Rigidbody ostrichRB;

    [ClientRpc]
    public void RpcEnter(string _ostrichName)
    {
        // The ostrich is looked up by name on each client; if it isn't found, the player stays as
        // it was and nothing is recorded.
        GameObject ostrich = GameObject.Find(_ostrichName);
        if (ostrich == null)
        {
            DebugConsole.Log("RpcEnter couldn't find ostrich by name " + _ostrichName);
            return;
        }

        // playterAttachTrans is used as named. The player is then moved onto it explicitly,
        // because setting the parent alone keeps the old world position and rotation.
        Transform attachTrans = ostrich.GetComponent<Animal_Ostrich>().playterAttachTrans;
        transform.parent = attachTrans;
        transform.position = attachTrans.position;
        transform.rotation = attachTrans.rotation;

        isRidingOstrich = true;
        ostrichGM = ostrich;
        ostrichRB = ostrich.GetComponent<Rigidbody>();
    }

    public void Exit()
    {
        // Unparenting keeps the current world pose, so the player is left wherever the ostrich
        // carried it.
        transform.parent = null;
        isRidingOstrich = false;
        ostrichGM = null;
        ostrichRB = null;
    }

    [Command]
    public void CmdExit()
    {
        Exit();
    }

    protected static void InvokeRpcRpcEnter(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEnter called on server.");
            return;
        }
        ((Player_RideOstrich)obj).RpcEnter(reader.ReadString());
    }

    public void CallRpcEnter(string _ostrichName)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEnter called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEnter);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_ostrichName);
        this.SendRPCInternal(networkWriter, 0, "RpcEnter");
    }

    static Player_RideOstrich()
    {
        kRpcRpcEnter = 391422822;
        RegisterRpcDelegate(typeof(Player_RideOstrich), kRpcRpcEnter, new CmdDelegate(InvokeRpcRpcEnter));
        NetworkCRC.RegisterBehaviour("Player_RideOstrich", 0);
    }

    private static int kRpcRpcEnter;
}
