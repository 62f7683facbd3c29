/*
 * Keeps a player's worn head item and held item model matched across the network, and turns a held
 * item into a physics pickup when it is shot away. EquipItem switches the held models by name and
 * records equippedItem. The server reaches EquipItem on every client through CallRpcEquipItem,
 * both when a new character is fitted out and after an item is knocked loose.
 * CmdItemShotOutOfHands runs on the server: it finds the holder by name, spawns the drop prefab
 * that DropPrefabFor maps from the holder's equippedItem, then empties the holder's hands. The
 * Call methods pack arguments into messages under IDs that the static constructor binds to the
 * Invoke methods that unpack them.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// What the player wears on its head and holds in its hands, its tree seeds, and the drop prefabs
/// that a held item turns into when it is shot out of the player's hands.
/// </summary>
public class Player_PickupItems : NetworkBehaviour
{
    //drop prefabs, one for each item that can be held
    public GameObject dropBazookaGM;
    public GameObject dropGrenadeGM;
    public GameObject dropAKGM;
    public GameObject dropM4GM;
    public GameObject dropSniperGM;

    //head items, one shown at a time
    public GameObject helmet;
    public GameObject supHat;

    // Held item models, each named after its item ("Bazooka", "Grenade", "AK", "M4", "Sniper").
    public GameObject[] heldItems;

    /// <summary>
    /// Name of the held item last passed to EquipItem. It starts as "None", which matches no model
    /// name, and DropPrefabFor turns it into the drop to spawn.
    /// </summary>
    public string equippedItem = "None";

    /// <summary>
    /// Written by CmdSupTreeSeeds, which sets only the copy of this component on the server;
    /// nothing in this class sends the value anywhere else.
    /// </summary>
    public int numOfTreeSeeds;

    /// <summary>
    /// Either of these two calls leaves exactly one of the pair helmet and supHat active, whatever
    /// was showing before.
    /// </summary>
    public void EquipHelmet()
    {
        helmet.SetActive(true);
        supHat.SetActive(false);
    }

    public void EquipSupHat()
    {
        supHat.SetActive(true);
        helmet.SetActive(false);
    }

    /// <summary>
    /// Shows the held item of that name and hides the others; "None" hides them all.
    /// </summary>
    public void EquipItem(string _item)
    {
        // Every model is visited, so the previous item is hidden without needing to know which one
        // it was. The comparison is exact, so "ak" would match no model and hide them all.
        foreach (GameObject item in heldItems)
        {
            item.SetActive(item.name == _item);
        }
        // Recorded even when no model matched, as with "None", so later DropPrefabFor lookups see
        // the same string.
        equippedItem = _item;
    }

    /// <summary>
    /// Maps an item name to its drop prefab. Any other name, including "None", gives null, and
    /// CmdItemShotOutOfHands reads null as nothing to drop.
    /// </summary>
    GameObject DropPrefabFor(string _item)
    {
        if (_item == "Bazooka") { return dropBazookaGM; }
        if (_item == "Grenade") { return dropGrenadeGM; }
        if (_item == "AK") { return dropAKGM; }
        if (_item == "M4") { return dropM4GM; }
        if (_item == "Sniper") { return dropSniperGM; }
        return null;
    }

    [Command]
    public void CmdEquipItemsForNewlySpawnedCharacter(string _weapon)
    {
        // Runs on the server and only relays the weapon name. The RPC then calls EquipItem on this
        // player's object on each client.
        CallRpcEquipItem(_weapon);
    }

    [ClientRpc]
    public void RpcEquipItem(string _item)
    {
        EquipItem(_item);
    }

    [Command]
    public void CmdSupTreeSeeds(int _numOfSeeds)
    {
        numOfTreeSeeds = _numOfSeeds;
    }

    [Command]
    public void CmdItemShotOutOfHands(string _holderName, Vector3 _force, Vector3 _point)
    {
        // The holder is found by GameObject name, so it can be a different player from the one
        // that sent the command. An unknown name logs and stops before any drop or unequip.
        GameObject holder = GameObject.Find(_holderName);
        if (holder == null)
        {
            DebugConsole.Log("CmdItemShotOutOfHands couldn't find player on server by name " + _holderName);
            return;
        }
        // Assumes the named object carries Player_PickupItems; without it holderItems is null and
        // the next use throws.
        Player_PickupItems holderItems = holder.GetComponent<Player_PickupItems>();

        // The held item becomes its pickup where it was hit, pushed by the bullet.
        GameObject dropPrefab = DropPrefabFor(holderItems.equippedItem);
        if (dropPrefab != null)
        {
            // Placed at the hit point but turned like the holder. The prefab must carry a
            // Rigidbody for the next line.
            GameObject drop = Instantiate(dropPrefab, _point, holder.transform.rotation);
            // Impulse applies the force at once, as a change of momentum, and it lands on the
            // server's body before Spawn sends the object to the clients.
            drop.GetComponent<Rigidbody>().AddForce(_force, ForceMode.Impulse);
            NetworkServer.Spawn(drop);
        }

        // Sent on the holder's component, not on the caller's, so the holder's hands are emptied
        // on every client even when nothing was dropped.
        holderItems.CallRpcEquipItem("None");
    }

    protected static void InvokeCmdCmdEquipItemsForNewlySpawnedCharacter(NetworkBehaviour obj, NetworkReader reader)
    {
        // Invoke methods run when a message with their registered ID arrives; this guard refuses
        // to run a command wherever the server isn't active.
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdEquipItemsForNewlySpawnedCharacter called on client.");
            return;
        }
        ((Player_PickupItems)obj).CmdEquipItemsForNewlySpawnedCharacter(reader.ReadString());
    }

    /// <summary>
    /// The seed count arrives as a packed unsigned value and is cast back to int, so a negative
    /// count comes back with the same bits.
    /// </summary>
    protected static void InvokeCmdCmdSupTreeSeeds(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSupTreeSeeds called on client.");
            return;
        }
        ((Player_PickupItems)obj).CmdSupTreeSeeds((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the string and two vectors in the same order CallCmdItemShotOutOfHands writes them; a
    /// change on one side must be made on the other.
    /// </summary>
    protected static void InvokeCmdCmdItemShotOutOfHands(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdItemShotOutOfHands called on client.");
            return;
        }
        ((Player_PickupItems)obj).CmdItemShotOutOfHands(reader.ReadString(), reader.ReadVector3(), reader.ReadVector3());
    }

    protected static void InvokeRpcRpcEquipItem(NetworkBehaviour obj, NetworkReader reader)
    {
        // RPC messages are only acted on where a client is active, so a server with no local
        // client logs and ignores them.
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEquipItem called on server.");
            return;
        }
        ((Player_PickupItems)obj).RpcEquipItem(reader.ReadString());
    }

    /// <summary>
    /// Entry point for the command. A caller with no active client is refused, a host runs the
    /// command body directly, and a plain client writes message type, command ID, this object's
    /// netId and the argument, then sends them on channel 0.
    /// </summary>
    public void CallCmdEquipItemsForNewlySpawnedCharacter(string _weapon)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdEquipItemsForNewlySpawnedCharacter called on server.");
            return;
        }
        // On a host the server runs in this same process, so the body is called directly and no
        // message is built.
        if (isServer)
        {
            CmdEquipItemsForNewlySpawnedCharacter(_weapon);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdEquipItemsForNewlySpawnedCharacter);
        // The netId tells the receiving side which object's component should run the command.
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_weapon);
        this.SendCommandInternal(networkWriter, 0, "CmdEquipItemsForNewlySpawnedCharacter");
    }

    public void CallCmdSupTreeSeeds(int _numOfSeeds)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSupTreeSeeds called on server.");
            return;
        }
        if (isServer)
        {
            CmdSupTreeSeeds(_numOfSeeds);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSupTreeSeeds);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Goes out as a packed uint; InvokeCmdCmdSupTreeSeeds casts it back to int.
        networkWriter.WritePackedUInt32((uint)_numOfSeeds);
        this.SendCommandInternal(networkWriter, 0, "CmdSupTreeSeeds");
    }

    public void CallCmdItemShotOutOfHands(string _holderName, Vector3 _force, Vector3 _point)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdItemShotOutOfHands called on server.");
            return;
        }
        if (isServer)
        {
            CmdItemShotOutOfHands(_holderName, _force, _point);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdItemShotOutOfHands);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Written as name, force, point; InvokeCmdCmdItemShotOutOfHands reads them in exactly this
        // order.
        networkWriter.Write(_holderName);
        networkWriter.Write(_force);
        networkWriter.Write(_point);
        this.SendCommandInternal(networkWriter, 0, "CmdItemShotOutOfHands");
    }

    /// <summary>
    /// Only callable where the server is active. There is no direct call here, so RpcEquipItem runs
    /// only where the message is received and unpacked by InvokeRpcRpcEquipItem.
    /// </summary>
    public void CallRpcEquipItem(string _item)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEquipItem called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEquipItem);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_item);
        this.SendRPCInternal(networkWriter, 0, "RpcEquipItem");
    }

    /// <summary>
    /// Runs once, before the type is first used, and binds each ID to its Invoke method. An
    /// incoming message is routed by the ID it carries, so these numbers must stay the same as the
    /// ones the Call methods write.
    /// </summary>
    static Player_PickupItems()
    {
        kCmdCmdEquipItemsForNewlySpawnedCharacter = 2004249412;
        RegisterCommandDelegate(typeof(Player_PickupItems), kCmdCmdEquipItemsForNewlySpawnedCharacter, new CmdDelegate(InvokeCmdCmdEquipItemsForNewlySpawnedCharacter));
        kCmdCmdSupTreeSeeds = -2138737353;
        RegisterCommandDelegate(typeof(Player_PickupItems), kCmdCmdSupTreeSeeds, new CmdDelegate(InvokeCmdCmdSupTreeSeeds));
        kCmdCmdItemShotOutOfHands = -1662260101;
        RegisterCommandDelegate(typeof(Player_PickupItems), kCmdCmdItemShotOutOfHands, new CmdDelegate(InvokeCmdCmdItemShotOutOfHands));
        kRpcRpcEquipItem = -930447871;
        RegisterRpcDelegate(typeof(Player_PickupItems), kRpcRpcEquipItem, new CmdDelegate(InvokeRpcRpcEquipItem));
        NetworkCRC.RegisterBehaviour("Player_PickupItems", 0);
    }

    /// <summary>
    /// Set in the static constructor and read by the matching Call method when it writes the
    /// message ID.
    /// </summary>
    private static int kCmdCmdEquipItemsForNewlySpawnedCharacter;

    private static int kCmdCmdSupTreeSeeds;

    private static int kCmdCmdItemShotOutOfHands;

    private static int kRpcRpcEquipItem;
}
