/*
 * Carries one damage report from a client to the server. CallCmdDamagePlayer packs the four ints
 * into a command message. On the server, InvokeCmdCmdDamagePlayer reads them back in the same
 * order and runs CmdDamagePlayer, which hands them to the scene master reached through pmScript. A
 * host skips the message and calls CmdDamagePlayer directly. The static constructor registers the
 * handler under kCmdCmdDamagePlayer, so every peer must use the same id.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A net player's attacks: its blasts' hits go to the server, which applies the damage to the
/// pooled character.
/// </summary>
public class NetPlayer_Attack : NetworkBehaviour
{
    public pMaster pmScript;

    [Command]
    public void CmdDamagePlayer(int _targetPlayerID, int _attackerPlayerID, int _damage, int _damageType)
    {
        // This runs on the server's copy of the object, so pmScript must be assigned there, not
        // only on the sender.
        pmScript.netSceneMasterScript.DamagePlayer(_targetPlayerID, _attackerPlayerID, _damage, _damageType);
    }

    /// <summary>
    /// The int casts restore negative values, which the sender wrote as their uint bit pattern, for
    /// example -5 as 4294967291.
    /// </summary>
    protected static void InvokeCmdCmdDamagePlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDamagePlayer called on client.");
            return;
        }
        ((NetPlayer_Attack)obj).CmdDamagePlayer((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    public void CallCmdDamagePlayer(int _targetPlayerID, int _attackerPlayerID, int _damage, int _damageType)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDamagePlayer called on server.");
            return;
        }
        // On a host the client is also the server, so the command runs in place without a message.
        if (isServer)
        {
            CmdDamagePlayer(_targetPlayerID, _attackerPlayerID, _damage, _damageType);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        // After the message type come the command id and this object's netId, which the server
        // uses to find the receiving behaviour; the arguments follow in the order the reader
        // expects.
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdDamagePlayer);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_targetPlayerID);
        networkWriter.WritePackedUInt32((uint)_attackerPlayerID);
        networkWriter.WritePackedUInt32((uint)_damage);
        networkWriter.WritePackedUInt32((uint)_damageType);
        this.SendCommandInternal(networkWriter, 0, "CmdDamagePlayer");
    }

    static NetPlayer_Attack()
    {
        kCmdCmdDamagePlayer = -1155069590;
        RegisterCommandDelegate(typeof(NetPlayer_Attack), kCmdCmdDamagePlayer, new CmdDelegate(InvokeCmdCmdDamagePlayer));
        NetworkCRC.RegisterBehaviour("NetPlayer_Attack", 0);
    }

    private static int kCmdCmdDamagePlayer;
}
