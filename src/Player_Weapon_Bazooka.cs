/*
 * Spawns the bazooka's explosion effect and carries the shooting down of a flying rocket from a
 * client, through the server, to the clients. CallCmdShootLiveRocketOutOfAir runs the command in
 * place on a host, or else sends it as a message. The server runs CmdShootLiveRocketOutOfAir,
 * which broadcasts RpcShootLiveRocketOutOfAir, and each client then finds the rocket by name and
 * destroys it. The static constructor maps each message id to the invoker that reads the two names
 * back.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The bazooka's explosion, and a rocket shot down in flight on every peer.
/// </summary>
public class Player_Weapon_Bazooka : NetworkBehaviour
{
    public GameObject explosionPrefab;

    public void Explode(Vector3 _pos, string _hitName, string _shooterName)
    {
        Instantiate(explosionPrefab, _pos, Quaternion.Euler(Vector3.zero));
    }

    [Command]
    public void CmdShootLiveRocketOutOfAir(string _rocketName, string _shooterName)
    {
        // Runs on the server and passes the same two names on to the clients.
        CallRpcShootLiveRocketOutOfAir(_rocketName, _shooterName);
    }

    [ClientRpc]
    public void RpcShootLiveRocketOutOfAir(string _rocketName, string _shooterName)
    {
        // GameObject.Find matches only active objects by name. A rocket that is already gone is
        // skipped by the null check, and when names repeat, the first match is destroyed.
        GameObject rocket = GameObject.Find(_rocketName);
        if (rocket != null)
        {
            rocket.GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
        }
    }

    protected static void InvokeCmdCmdShootLiveRocketOutOfAir(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdShootLiveRocketOutOfAir called on client.");
            return;
        }
        ((Player_Weapon_Bazooka)obj).CmdShootLiveRocketOutOfAir(reader.ReadString(), reader.ReadString());
    }

    protected static void InvokeRpcRpcShootLiveRocketOutOfAir(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShootLiveRocketOutOfAir called on server.");
            return;
        }
        ((Player_Weapon_Bazooka)obj).RpcShootLiveRocketOutOfAir(reader.ReadString(), reader.ReadString());
    }

    public void CallCmdShootLiveRocketOutOfAir(string _rocketName, string _shooterName)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdShootLiveRocketOutOfAir called on server.");
            return;
        }
        // On a host the client is also the server, so the command runs directly with no message
        // sent.
        if (isServer)
        {
            CmdShootLiveRocketOutOfAir(_rocketName, _shooterName);
            return;
        }
        // Fields go in the order the receiver expects: a zero short, the message type, the packed
        // id and this object's netId, then the rocket name before the shooter name, to match the
        // invoker's two ReadString calls.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdShootLiveRocketOutOfAir);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_rocketName);
        networkWriter.Write(_shooterName);
        this.SendCommandInternal(networkWriter, 0, "CmdShootLiveRocketOutOfAir");
    }

    public void CallRpcShootLiveRocketOutOfAir(string _rocketName, string _shooterName)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShootLiveRocketOutOfAir called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcShootLiveRocketOutOfAir);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_rocketName);
        networkWriter.Write(_shooterName);
        this.SendRPCInternal(networkWriter, 0, "RpcShootLiveRocketOutOfAir");
    }

    static Player_Weapon_Bazooka()
    {
        // These ids are what the writers put into messages and what the registrations map back to
        // invokers, so the sender and the receiver must use the same values.
        kCmdCmdShootLiveRocketOutOfAir = -494994376;
        RegisterCommandDelegate(typeof(Player_Weapon_Bazooka), kCmdCmdShootLiveRocketOutOfAir, new CmdDelegate(InvokeCmdCmdShootLiveRocketOutOfAir));
        kRpcRpcShootLiveRocketOutOfAir = 604432290;
        RegisterRpcDelegate(typeof(Player_Weapon_Bazooka), kRpcRpcShootLiveRocketOutOfAir, new CmdDelegate(InvokeRpcRpcShootLiveRocketOutOfAir));
        NetworkCRC.RegisterBehaviour("Player_Weapon_Bazooka", 0);
    }

    private static int kCmdCmdShootLiveRocketOutOfAir;

    private static int kRpcRpcShootLiveRocketOutOfAir;
}
