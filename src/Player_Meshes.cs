/*
 * Keeps each copy of a player showing the body named by playerModel. A client asks the server
 * through CallCmdTellServerOfModelChange. The server sets NetworkplayerModel on the named player.
 * That marks bit 1 and, on a host, runs OnPlayerModelChange at once. Other clients receive the new
 * value in OnDeserialize, which hands it to the same hook. Any value other than "US" or "Rebel",
 * including "", hides both bodies.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Which body the player wears, "US" or "Rebel", synced from the server; the hook shows the matching
/// body and hides the other.
/// </summary>
public class Player_Meshes : NetworkBehaviour
{
    [SyncVar(hook = "OnPlayerModelChange")]
    public string playerModel = "";

    public GameObject usBodyGM;
    public GameObject rebelBodyGM;

    void OnPlayerModelChange(string _model)
    {
        // On a pure client this setter call stores the received value in the field, since the
        // delta branch of OnDeserialize passes it here without assigning it. On a host the
        // re-entry is stopped by syncVarHookGuard.
        NetworkplayerModel = _model;
        usBodyGM.SetActive(_model == "US");
        rebelBodyGM.SetActive(_model == "Rebel");
    }

    [Command]
    public void CmdTellServerOfModelChange(string _playerName, string _model)
    {
        // The target is found by GameObject name, such as "Player " plus netId from Player_ID, so
        // it need not be the object the command came through.
        GameObject playerObj = GameObject.Find(_playerName);
        if (playerObj == null)
        {
            DebugConsole.Log("CmdTellServerOfModelChange couldn't find player on server by name " + _playerName);
            return;
        }
        playerObj.GetComponent<Player_Meshes>().NetworkplayerModel = _model;
    }

    public string NetworkplayerModel
    {
        get
        {
            return playerModel;
        }
        [param: In]
        set
        {
            // Host trace: the setter sets the guard and calls the hook. The hook calls this setter
            // again, which now skips the hook and stores the value. The bodies are switched, the
            // guard is cleared, and the outer SetSyncVar sees no change.
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnPlayerModelChange(value);
                base.syncVarHookGuard = false;
            }
            SetSyncVar(value, ref playerModel, 1u);
        }
    }

    protected static void InvokeCmdCmdTellServerOfModelChange(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTellServerOfModelChange called on client.");
            return;
        }
        ((Player_Meshes)obj).CmdTellServerOfModelChange(reader.ReadString(), reader.ReadString());
    }

    public void CallCmdTellServerOfModelChange(string _playerName, string _model)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTellServerOfModelChange called on server.");
            return;
        }
        if (isServer)
        {
            CmdTellServerOfModelChange(_playerName, _model);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdTellServerOfModelChange);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerName);
        networkWriter.Write(_model);
        this.SendCommandInternal(networkWriter, 0, "CmdTellServerOfModelChange");
    }

    static Player_Meshes()
    {
        kCmdCmdTellServerOfModelChange = 1178850660;
        RegisterCommandDelegate(typeof(Player_Meshes), kCmdCmdTellServerOfModelChange, new CmdDelegate(InvokeCmdCmdTellServerOfModelChange));
        NetworkCRC.RegisterBehaviour("Player_Meshes", 0);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(playerModel);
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
            writer.Write(playerModel);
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
            // The initial state is read straight into the field.
            playerModel = reader.ReadString();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            // The new model is read only when bit 1 is set, and the hook both stores it and
            // switches the bodies.
            OnPlayerModelChange(reader.ReadString());
        }
    }

    private static int kCmdCmdTellServerOfModelChange;
}
