/*
 * Names the player object and announces its arrival. On each peer, Start sets the name from the
 * netId; the owning peer then passes that name and its chosen name to the level-settings command.
 * The join message goes from the client through CmdTellServerToSayIJoined to the server. The
 * server broadcasts its own synced playerCustomName through CallRpcSayIJoined, and every client
 * shows it through RpcSayIJoined. playerCustomName travels in the usual mask-then-values format
 * under bit 1.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Gives every copy of a player the same unique GameObject name on each peer, since objects are found
/// by name everywhere, and holds the custom name the player chose.
/// </summary>
public class Player_ID : NetworkBehaviour
{
    [SyncVar]
    public string playerCustomName = "Player";

    Player_ScriptsRef pScripts;

    void Start()
    {
        // RpcSayIJoined reads this reference, so it relies on Start having run on the receiving
        // copy.
        pScripts = GetComponent<Player_ScriptsRef>();

        // The netId is the same on every peer, so every copy of this player gets the same name.
        gameObject.name = "Player " + GetComponent<NetworkIdentity>().netId.ToString();

        // Only the owning peer sends the name change, so it goes out once per player rather than
        // once from each copy.
        if (isLocalPlayer)
        {
            // The level's command finds this player by the name just set.
            pScripts.levelSettingsToPlayerScript.CallCmdChangePlayerName(pScripts.levelSettingsToPlayerScript.playerName, gameObject.name);
        }
    }

    [Command]
    public void CmdTellServerToSayIJoined()
    {
        // The server announces the name it holds in playerCustomName; the caller sends no name of
        // its own.
        CallRpcSayIJoined(playerCustomName);
    }

    [ClientRpc]
    public void RpcSayIJoined(string _playerName)
    {
        // This runs on every client, host included.
        pScripts.levelSettingsToPlayerScript.ToolTip(_playerName + " joined", 4f, 1, true);
    }

    /// <summary>
    /// Assignments that must reach clients go through this setter, which marks bit 1 dirty; direct
    /// writes to the field stay local.
    /// </summary>
    public string NetworkplayerCustomName
    {
        get
        {
            return playerCustomName;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref playerCustomName, 1u);
        }
    }

    protected static void InvokeCmdCmdTellServerToSayIJoined(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTellServerToSayIJoined called on client.");
            return;
        }
        ((Player_ID)obj).CmdTellServerToSayIJoined();
    }

    /// <summary>
    /// Reads the one string argument written by CallRpcSayIJoined.
    /// </summary>
    protected static void InvokeRpcRpcSayIJoined(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSayIJoined called on server.");
            return;
        }
        ((Player_ID)obj).RpcSayIJoined(reader.ReadString());
    }

    public void CallCmdTellServerToSayIJoined()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTellServerToSayIJoined called on server.");
            return;
        }
        // On a host the command runs in place without a message.
        if (isServer)
        {
            CmdTellServerToSayIJoined();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdTellServerToSayIJoined);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendCommandInternal(networkWriter, 0, "CmdTellServerToSayIJoined");
    }

    /// <summary>
    /// Server only: the name string follows the id and netId, in the order InvokeRpcRpcSayIJoined
    /// reads them.
    /// </summary>
    public void CallRpcSayIJoined(string _playerName)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSayIJoined called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSayIJoined);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerName);
        this.SendRPCInternal(networkWriter, 0, "RpcSayIJoined");
    }

    static Player_ID()
    {
        kCmdCmdTellServerToSayIJoined = 1634410576;
        // The command and the RPC are registered under separate ids, and each handler is found by
        // its own id.
        RegisterCommandDelegate(typeof(Player_ID), kCmdCmdTellServerToSayIJoined, new CmdDelegate(InvokeCmdCmdTellServerToSayIJoined));
        kRpcRpcSayIJoined = -1554091798;
        RegisterRpcDelegate(typeof(Player_ID), kRpcRpcSayIJoined, new CmdDelegate(InvokeRpcRpcSayIJoined));
        NetworkCRC.RegisterBehaviour("Player_ID", 0);
    }

    /// <summary>
    /// forceAll writes the name without a mask, matching the initialState branch of OnDeserialize;
    /// otherwise the mask comes first.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(playerCustomName);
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
            writer.Write(playerCustomName);
        }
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
            playerCustomName = reader.ReadString();
            return;
        }
        // Bit 1 set means a new name follows; otherwise nothing more is read.
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            playerCustomName = reader.ReadString();
        }
    }

    private static int kCmdCmdTellServerToSayIJoined;

    private static int kRpcRpcSayIJoined;
}
