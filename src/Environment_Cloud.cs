/*
 * Carries a cloud's size and drift speed in four synced variables, applies the size as local scale
 * on clients at Start, and pushes the cloud along x every frame. The Network-prefixed properties
 * send writes through SetSyncVar, each setting its own dirty bit. OnSerialize writes either all
 * four values for a full state, or a dirty mask followed by only the changed values. OnDeserialize
 * reads them back in the same order, so the two methods must change together.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A cloud whose size and drift speed the server picks when it spawns it; the values reach every
/// peer as synced variables.
/// </summary>
public class Environment_Cloud : NetworkBehaviour
{
    [SyncVar]
    public int cloudScaleX;
    [SyncVar]
    public int cloudScaleY;
    [SyncVar]
    public int cloudScaleZ;
    [SyncVar]
    public float cloudSpeed;

    void Start()
    {
        // The server applied the size before spawning; a client applies the values it received.
        if (!isServer)
        {
            ApplySizeValues();
        }
    }

    void Update()
    {
        // Speed is added per frame with no delta time, so drift depends on frame rate: 0.05 at 60
        // frames per second gives 3 units per second.
        transform.position += new Vector3(cloudSpeed, 0f, 0f);
    }

    public void ApplySizeValues()
    {
        // Each whole-number field becomes a scale factor; a 0 flattens the cloud along that axis.
        transform.localScale = new Vector3(cloudScaleX, cloudScaleY, cloudScaleZ);
    }

    public int NetworkcloudScaleX
    {
        get
        {
            return cloudScaleX;
        }
        [param: In]
        set
        {
            // The bits 1, 2, 4 and 8 name the four variables and must match the masks that
            // OnSerialize and OnDeserialize test.
            SetSyncVar(value, ref cloudScaleX, 1u);
        }
    }

    public int NetworkcloudScaleY
    {
        get
        {
            return cloudScaleY;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref cloudScaleY, 2u);
        }
    }

    public int NetworkcloudScaleZ
    {
        get
        {
            return cloudScaleZ;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref cloudScaleZ, 4u);
        }
    }

    public float NetworkcloudSpeed
    {
        get
        {
            return cloudSpeed;
        }
        [param: In]
        set
        {
            SetSyncVar(value, ref cloudSpeed, 8u);
        }
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            // A full state carries no mask; ints pass as packed uints, so -1 goes out as
            // 4294967295 and the int cast on read restores -1.
            writer.WritePackedUInt32((uint)cloudScaleX);
            writer.WritePackedUInt32((uint)cloudScaleY);
            writer.WritePackedUInt32((uint)cloudScaleZ);
            writer.Write(cloudSpeed);
            return true;
        }
        bool wroteSyncVar = false;
        if ((base.syncVarDirtyBits & 1u) != 0)
        {
            if (!wroteSyncVar)
            {
                // The mask goes out once, ahead of the first changed value.
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.WritePackedUInt32((uint)cloudScaleX);
        }
        if ((base.syncVarDirtyBits & 2u) != 0)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.WritePackedUInt32((uint)cloudScaleY);
        }
        if ((base.syncVarDirtyBits & 4u) != 0)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.WritePackedUInt32((uint)cloudScaleZ);
        }
        if ((base.syncVarDirtyBits & 8u) != 0)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(cloudSpeed);
        }
        if (!wroteSyncVar)
        {
            // With nothing dirty the mask is still written, so the reader finds a zero mask and
            // reads no values.
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            cloudScaleX = (int)reader.ReadPackedUInt32();
            cloudScaleY = (int)reader.ReadPackedUInt32();
            cloudScaleZ = (int)reader.ReadPackedUInt32();
            cloudSpeed = reader.ReadSingle();
            return;
        }
        // Example: a mask of 5 reads cloudScaleX, then cloudScaleZ, and leaves the other two
        // unchanged.
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            cloudScaleX = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 2) != 0)
        {
            cloudScaleY = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 4) != 0)
        {
            cloudScaleZ = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 8) != 0)
        {
            cloudSpeed = reader.ReadSingle();
        }
    }
}
