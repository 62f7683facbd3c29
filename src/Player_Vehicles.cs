/*
 * Seats a player in a plane on every client. The server calls CallRpcEnterVehicle or
 * CallRpcEnterVehicleCoPilot with the player's and plane's GameObject names, and each client
 * unpacks them in the matching Invoke handler. SeatPlayer then finds both objects, fills in the
 * player's plane references and role flags, and parents the player to the chosen seat. The public
 * fields hold the seating state that SeatPlayer writes.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The plane the player sits in, as pilot or co-pilot, with the plane's references and the mouse
/// sensitivity used while flying.
/// </summary>
public class Player_Vehicles : NetworkBehaviour
{
    /// <summary>
    /// SeatPlayer sets exactly one of these two to true, matching the seat it chose.
    /// </summary>
    public bool isBiplanePilot;
    public bool isBiplaneCoPilot;
    /// <summary>
    /// Cleared by SeatPlayer on every seating, so a value left true from before does not carry into
    /// the new seating.
    /// </summary>
    public bool shouldExitPlane;

    /// <summary>
    /// The plane, its Biplane component and its Rigidbody are all set together by SeatPlayer from
    /// the same found object.
    /// </summary>
    public GameObject biplane;
    public Biplane biplaneScript;
    public Rigidbody biplaneRB;

    public float biplaneMouseSensitivity;

    /// <summary>
    /// Runs on each client; the two RPCs differ only in the seat flag they pass to SeatPlayer.
    /// </summary>
    [ClientRpc]
    public void RpcEnterVehicle(string _playerName, string _vehicleName)
    {
        SeatPlayer(_playerName, _vehicleName, false);
    }

    [ClientRpc]
    public void RpcEnterVehicleCoPilot(string _playerName, string _vehicleName)
    {
        SeatPlayer(_playerName, _vehicleName, true);
    }

    /// <summary>
    /// Parents the named player at the plane's pilot or co-pilot position and records the plane.
    /// </summary>
    void SeatPlayer(string _playerName, string _vehicleName, bool _coPilot)
    {
        // Both objects are found by GameObject name, so player and plane names must be unique in
        // the scene.
        GameObject player = GameObject.Find(_playerName);
        GameObject plane = GameObject.Find(_vehicleName);
        // If either lookup fails, the player stays where it is and that client only writes a log
        // line.
        if (player == null || plane == null)
        {
            DebugConsole.Log("EnterVehicle couldn't find " + _playerName + " or " + _vehicleName + " by name");
            return;
        }

        // The fields are written on the named player's component, not on this one, so the RPC
        // works whichever player object sends it.
        Player_Vehicles seated = player.GetComponent<Player_Vehicles>();
        seated.biplane = plane;
        seated.biplaneScript = plane.GetComponent<Biplane>();
        seated.biplaneRB = plane.GetComponent<Rigidbody>();
        seated.isBiplanePilot = !_coPilot;
        seated.isBiplaneCoPilot = _coPilot;
        seated.shouldExitPlane = false;

        // With _coPilot true the player goes to coPilotPos, otherwise to pilotPos, in line with
        // the flags set above.
        Transform seat = _coPilot ? seated.biplaneScript.coPilotPos : seated.biplaneScript.pilotPos;
        // Parenting first and then moving to the seat's world pose leaves the player at zero
        // offset from the seat, so it then moves and turns with the plane.
        player.transform.parent = seat;
        player.transform.position = seat.position;
        player.transform.rotation = seat.rotation;
    }

    protected static void InvokeRpcRpcEnterVehicle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEnterVehicle called on server.");
            return;
        }
        ((Player_Vehicles)obj).RpcEnterVehicle(reader.ReadString(), reader.ReadString());
    }

    protected static void InvokeRpcRpcEnterVehicleCoPilot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEnterVehicleCoPilot called on server.");
            return;
        }
        ((Player_Vehicles)obj).RpcEnterVehicleCoPilot(reader.ReadString(), reader.ReadString());
    }

    /// <summary>
    /// Only the server may send this; on a client it logs an error and sends nothing.
    /// </summary>
    public void CallRpcEnterVehicle(string _playerName, string _vehicleName)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEnterVehicle called on client.");
            return;
        }
        // The names follow the netId in the same order that InvokeRpcRpcEnterVehicle reads them.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEnterVehicle);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerName);
        networkWriter.Write(_vehicleName);
        this.SendRPCInternal(networkWriter, 0, "RpcEnterVehicle");
    }

    public void CallRpcEnterVehicleCoPilot(string _playerName, string _vehicleName)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEnterVehicleCoPilot called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEnterVehicleCoPilot);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerName);
        networkWriter.Write(_vehicleName);
        this.SendRPCInternal(networkWriter, 0, "RpcEnterVehicleCoPilot");
    }

    /// <summary>
    /// Maps each RPC id to its Invoke handler so incoming messages reach the right method. The ids
    /// written in the Call methods must match these.
    /// </summary>
    static Player_Vehicles()
    {
        kRpcRpcEnterVehicle = 939947547;
        RegisterRpcDelegate(typeof(Player_Vehicles), kRpcRpcEnterVehicle, new CmdDelegate(InvokeRpcRpcEnterVehicle));
        kRpcRpcEnterVehicleCoPilot = -1796606815;
        RegisterRpcDelegate(typeof(Player_Vehicles), kRpcRpcEnterVehicleCoPilot, new CmdDelegate(InvokeRpcRpcEnterVehicleCoPilot));
        NetworkCRC.RegisterBehaviour("Player_Vehicles", 0);
    }

    private static int kRpcRpcEnterVehicle;

    private static int kRpcRpcEnterVehicleCoPilot;
}
