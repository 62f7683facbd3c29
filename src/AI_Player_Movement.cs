/*
 * Moves a bot toward a followed transform on every peer, finding that transform by its synced name
 * when no reference is set. The name's sync is written out by hand: OnSerialize and OnDeserialize
 * must read and write the same fields in the same order, and the Network property setter marks the
 * dirty bit they check.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Moves a bot toward the transform it follows, on every peer. The server sets the reference; the
/// target's name is synced so other peers can find it themselves.
/// </summary>
public class AI_Player_Movement : NetworkBehaviour
{
    public Transform moveToTargetTrans;

    [SyncVar]
    public string nameOfTransToFollow = "";

    public float moveSpeed = 5f;

    void Update()
    {
        // Once a reference is found it is kept, so a later name change has no effect until the
        // reference is null again.
        if (moveToTargetTrans == null)
        {
            if (string.IsNullOrEmpty(nameOfTransToFollow))
            {
                return;
            }
            // If no active object has that name yet, the lookup is retried on the next frame.
            GameObject target = GameObject.Find(nameOfTransToFollow);
            if (target == null)
            {
                return;
            }
            moveToTargetTrans = target.transform;
        }

        // The bot keeps its own height and walks toward the target over the ground.
        Vector3 targetPos = new Vector3(moveToTargetTrans.position.x, transform.position.y, moveToTargetTrans.position.z);
        // MoveTowards never overshoots; at speed 5 and a 0.02 s frame, the bot moves at most 0.1
        // units.
        transform.position = Vector3.MoveTowards(transform.position, targetPos, moveSpeed * Time.deltaTime);
    }

    public string NetworknameOfTransToFollow
    {
        get
        {
            return nameOfTransToFollow;
        }
        [param: In]
        set
        {
            // Bit 1u is the bit that OnSerialize and OnDeserialize test for this field.
            SetSyncVar(value, ref nameOfTransToFollow, 1u);
        }
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(nameOfTransToFollow);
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
            writer.Write(nameOfTransToFollow);
        }
        // The dirty bits are written even when nothing changed, because OnDeserialize always reads
        // them first.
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
            nameOfTransToFollow = reader.ReadString();
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            nameOfTransToFollow = reader.ReadString();
        }
    }
}
