/*
 * Sets off a grenade on a player's belt on every peer. A client's CallCmdExplodeBletGrenade
 * reaches the server as a command, and the server's handler broadcasts CallRpcExplodeBletGrenade.
 * Each client then finds the wearer by GameObject name, spawns the explosion prefab at the
 * wearer's position and shows a tooltip on the wearer's own client. The Call methods build their
 * messages by hand, and the static constructor maps the message ids to the Invoke handlers that
 * unpack them.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Grenade explosions, and a grenade on a player's belt that a bullet sets off on every peer.
/// </summary>
public class Player_ThrowGrenade : NetworkBehaviour
{
    /// <summary>
    /// Must be assigned for Explode to work, since every explosion is an instance of it.
    /// </summary>
    public GameObject explosionPrefab;

    public void Explode(Vector3 _pos, int _type, float _scale)
    {
        GameObject explosion = Instantiate(explosionPrefab, _pos, Quaternion.Euler(Vector3.zero));
        // Multiplies the prefab's own scale on each axis: a prefab at 1 with _scale 2 becomes 2.
        // The belt grenade passes 1, so it keeps the prefab's size.
        explosion.transform.localScale = explosion.transform.localScale * _scale;
    }

    [Command]
    public void CmdExplodeBletGrenade(string _shooterName, string _wearerName)
    {
        // Runs on the server and only relays the two names to every client; nothing is spawned at
        // this step.
        CallRpcExplodeBletGrenade(_shooterName, _wearerName);
    }

    [ClientRpc]
    public void RpcExplodeBletGrenade(string _shooterName, string _wearerName)
    {
        // Each peer looks up the wearer by GameObject name, so player objects need unique names. A
        // peer that can't find the name shows nothing.
        GameObject wearer = GameObject.Find(_wearerName);
        if (wearer == null)
        {
            return;
        }

        Explode(wearer.transform.position, 0, 1f);

        // The level keeps this message up while the wearer is dead.
        Player_ScriptsRef wearerScripts = wearer.GetComponent<Player_ScriptsRef>();
        // Only the wearer's own client gets the tooltip; other peers see just the explosion.
        if (wearerScripts.isLocalPlayer)
        {
            wearerScripts.levelSettingsToPlayerScript.ToolTip("A grenade on your belt was shot!", 3f, 1, true);
        }
    }

    /// <summary>
    /// Reads the shooter and wearer names in the order CallCmdExplodeBletGrenade wrote them;
    /// swapping the reads would swap the names.
    /// </summary>
    protected static void InvokeCmdCmdExplodeBletGrenade(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdExplodeBletGrenade called on client.");
            return;
        }
        ((Player_ThrowGrenade)obj).CmdExplodeBletGrenade(reader.ReadString(), reader.ReadString());
    }

    protected static void InvokeRpcRpcExplodeBletGrenade(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcExplodeBletGrenade called on server.");
            return;
        }
        ((Player_ThrowGrenade)obj).RpcExplodeBletGrenade(reader.ReadString(), reader.ReadString());
    }

    public void CallCmdExplodeBletGrenade(string _shooterName, string _wearerName)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdExplodeBletGrenade called on server.");
            return;
        }
        // On a host the command runs directly, with no message sent.
        if (isServer)
        {
            CmdExplodeBletGrenade(_shooterName, _wearerName);
            return;
        }
        // Message layout is a leading short, the message type, the command id, this object's
        // netId, then the two names. The server's Invoke handler depends on this order.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdExplodeBletGrenade);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_shooterName);
        networkWriter.Write(_wearerName);
        this.SendCommandInternal(networkWriter, 0, "CmdExplodeBletGrenade");
    }

    public void CallRpcExplodeBletGrenade(string _shooterName, string _wearerName)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcExplodeBletGrenade called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcExplodeBletGrenade);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_shooterName);
        networkWriter.Write(_wearerName);
        this.SendRPCInternal(networkWriter, 0, "RpcExplodeBletGrenade");
    }

    /// <summary>
    /// Registers each command and RPC id with its Invoke handler, so an incoming message carrying
    /// that id reaches it. The ids the Call methods write must equal the ones registered here.
    /// </summary>
    static Player_ThrowGrenade()
    {
        kCmdCmdExplodeBletGrenade = -326710534;
        RegisterCommandDelegate(typeof(Player_ThrowGrenade), kCmdCmdExplodeBletGrenade, new CmdDelegate(InvokeCmdCmdExplodeBletGrenade));
        kRpcRpcExplodeBletGrenade = -77601456;
        RegisterRpcDelegate(typeof(Player_ThrowGrenade), kRpcRpcExplodeBletGrenade, new CmdDelegate(InvokeRpcRpcExplodeBletGrenade));
        NetworkCRC.RegisterBehaviour("Player_ThrowGrenade", 0);
    }

    private static int kCmdCmdExplodeBletGrenade;

    private static int kRpcRpcExplodeBletGrenade;
}
