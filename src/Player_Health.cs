using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player's health, synced from the server, and the one death path for being shot and for
/// suicide (the kill floor, a team change).
/// </summary>
public class Player_Health : NetworkBehaviour
{
    [SyncVar]
    public int health = 100;

    public bool isDead;

    [Command]
    public void CmdSuicide()
    {
        // The kill floor fires for every copy of the player, so a dead player is left alone.
        if (isDead)
        {
            return;
        }

        Die("");
    }

    /// <summary>
    /// Server side. _killerName is the killer's GameObject name, "" for none. A kill by another
    /// player scores for the killer and prints "A killed B".
    /// </summary>
    public void Die(string _killerName)
    {
        Networkhealth = 0;
        isDead = true;
        GetComponent<Player_Death>().timeOfLastDeath = Time.time;
        GetComponent<Player_Ragdoll>().enableRagdoll(true);

        if (_killerName == "" || _killerName == gameObject.name)
        {
            return;
        }

        GameObject killer = GameObject.Find(_killerName);
        if (killer == null)
        {
            return;
        }

        Player_Score killerScore = killer.GetComponent<Player_Score>();
        killerScore.Networkplayer_score = killerScore.player_score + 1;

        // timeAlive holds the spawn time, so the seconds alive are counted from it.
        int secondsAlive = Mathf.RoundToInt(Time.time - GetComponent<Player_Score>().timeAlive);
        killerScore.PrintCauseOfDeath(killer.GetComponent<Player_ID>().playerCustomName, GetComponent<Player_ID>().playerCustomName, secondsAlive, 0);
    }

    public int Networkhealth
    {
        get
        {
            return health;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref health, 1u);
        }
    }

    protected static void InvokeCmdCmdSuicide(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSuicide called on client.");
            return;
        }
        ((Player_Health)obj).CmdSuicide();
    }

    public void CallCmdSuicide()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSuicide called on server.");
            return;
        }
        if (isServer)
        {
            CmdSuicide();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSuicide);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendCommandInternal(networkWriter, 0, "CmdSuicide");
    }

    static Player_Health()
    {
        kCmdCmdSuicide = 1435400212;
        RegisterCommandDelegate(typeof(Player_Health), kCmdCmdSuicide, new CmdDelegate(InvokeCmdCmdSuicide));
        NetworkCRC.RegisterBehaviour("Player_Health", 0);
    }

    private static int kCmdCmdSuicide;

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)health);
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
            writer.WritePackedUInt32((uint)health);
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
            health = (int)reader.ReadPackedUInt32();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            health = (int)reader.ReadPackedUInt32();
        }
    }
}
