using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Answers the server's connection test: the level asks one player at a time, and drops a player
/// whose owning client has not answered within 3 seconds.
/// </summary>
public class Player_TestForConnection : NetworkBehaviour
{
    [ClientRpc]
    public void RpcTestConn()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        // The level records which player it is testing right after sending this RPC; over the
        // network the answer always arrives after that, so the answer goes out after this call too.
        Invoke("AnswerConnTest", 0f);
    }

    void AnswerConnTest()
    {
        CallCmdConnPass();
    }

    [Command]
    public void CmdConnPass()
    {
        FindObjectOfType<_LevelSettingsToPlayer>().playerBeingTestedForConn = "Pass";
    }

    protected static void InvokeCmdCmdConnPass(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdConnPass called on client.");
            return;
        }
        ((Player_TestForConnection)obj).CmdConnPass();
    }

    protected static void InvokeRpcRpcTestConn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTestConn called on server.");
            return;
        }
        ((Player_TestForConnection)obj).RpcTestConn();
    }

    public void CallCmdConnPass()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdConnPass called on server.");
            return;
        }
        if (isServer)
        {
            CmdConnPass();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdConnPass);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendCommandInternal(networkWriter, 0, "CmdConnPass");
    }

    public void CallRpcTestConn()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTestConn called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcTestConn);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendRPCInternal(networkWriter, 0, "RpcTestConn");
    }

    static Player_TestForConnection()
    {
        kCmdCmdConnPass = 1426650701;
        RegisterCommandDelegate(typeof(Player_TestForConnection), kCmdCmdConnPass, new CmdDelegate(InvokeCmdCmdConnPass));
        kRpcRpcTestConn = -1404326473;
        RegisterRpcDelegate(typeof(Player_TestForConnection), kRpcRpcTestConn, new CmdDelegate(InvokeRpcRpcTestConn));
        NetworkCRC.RegisterBehaviour("Player_TestForConnection", 0);
    }

    private static int kCmdCmdConnPass;

    private static int kRpcRpcTestConn;
}
