/*
 * Holds the player's team number as a networked value and writes and reads it by hand in the Unity
 * Networking sync format. After the first full send, each update is a dirty mask followed by the
 * packed value.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player's team, synced from the server: 1 is green (US), 2 is red (Rebel).
/// </summary>
public class Player_Team : NetworkBehaviour
{
    [SyncVar]
    public int team1or2;

    /// <summary>
    /// This setter calls SetSyncVar with dirty bit 1, which queues the value for the next
    /// OnSerialize. Assigning team1or2 directly sets no bit, so that change is not sent.
    /// </summary>
    public int Networkteam1or2
    {
        get
        {
            return team1or2;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref team1or2, 1u);
        }
    }

    /// <summary>
    /// The first send (forceAll) writes only the value. Later sends write the dirty mask first and
    /// add the value only when bit 1 is set. The return value says whether the value went out.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)team1or2);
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
            writer.WritePackedUInt32((uint)team1or2);
        }
        if (!wroteSyncVar)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return wroteSyncVar;
    }

    /// <summary>
    /// Reads in the same order OnSerialize writes: a bare value for the initial state, otherwise a
    /// mask. For example, mask 1 reads one more number, and mask 0 leaves team1or2 unchanged.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            team1or2 = (int)reader.ReadPackedUInt32();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            team1or2 = (int)reader.ReadPackedUInt32();
        }
    }
}
