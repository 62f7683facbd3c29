using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Player-side admin and page helpers: the donations link, the level buttons for a non-server admin,
/// and the spank that launches a player upward.
/// </summary>
public class Player_Admin : NetworkBehaviour
{
    Player_ScriptsRef pScripts;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    /// <summary>
    /// Every copy of a player can walk into the donations trigger; only the local player shows the link.
    /// </summary>
    public void DisplayDonationsLink(bool _on)
    {
        if (!isLocalPlayer)
        {
            return;
        }
        FindObjectOfType<DonationsPageOnTriggerEnter>().DisplayDonationLink(_on);
    }

    public void SetButtonsForAdmin()
    {
        pScripts.levelSettingsToPlayerScript.buttonLoadLobby.gameObject.SetActive(true);
        pScripts.levelSettingsToPlayerScript.buttonLoadDesertTownCTF.gameObject.SetActive(true);
    }

    [ClientRpc]
    public void RpcSpank()
    {
        GetComponent<Rigidbody>().AddForce(Vector3.up * 1000f, ForceMode.Impulse);
    }

    protected static void InvokeRpcRpcSpank(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSpank called on server.");
            return;
        }
        ((Player_Admin)obj).RpcSpank();
    }

    public void CallRpcSpank()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSpank called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSpank);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendRPCInternal(networkWriter, 0, "RpcSpank");
    }

    static Player_Admin()
    {
        kRpcRpcSpank = 1665053122;
        RegisterRpcDelegate(typeof(Player_Admin), kRpcRpcSpank, new CmdDelegate(InvokeRpcRpcSpank));
        NetworkCRC.RegisterBehaviour("Player_Admin", 0);
    }

    private static int kRpcRpcSpank;
}
