/*
 * Takes a ball name and an impulse from the client. CallCmdKickBall sends both, or runs the
 * command directly on a host. On the server, CmdKickBall finds the ball by name and applies the
 * impulse.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Pushes a ball on the server, so the push reaches every peer through the ball's own sync.
/// </summary>
public class Player_KickBall : NetworkBehaviour
{
    [Command]
    public void CmdKickBall(string _ballName, Vector3 _force)
    {
        // The ball is found by GameObject name; an unknown name drops the kick, and with duplicate
        // names the first match Find returns is pushed.
        GameObject ball = GameObject.Find(_ballName);
        if (ball == null)
        {
            return;
        }

        // Impulse mode applies _force at once as momentum, so a heavier ball moves less for the
        // same vector; the ball must have a Rigidbody.
        ball.GetComponent<Rigidbody>().AddForce(_force, ForceMode.Impulse);
    }

    protected static void InvokeCmdCmdKickBall(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdKickBall called on client.");
            return;
        }
        ((Player_KickBall)obj).CmdKickBall(reader.ReadString(), reader.ReadVector3());
    }

    public void CallCmdKickBall(string _ballName, Vector3 _force)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdKickBall called on server.");
            return;
        }
        if (isServer)
        {
            CmdKickBall(_ballName, _force);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdKickBall);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // The name is written before the force, in the order the server's reader expects.
        networkWriter.Write(_ballName);
        networkWriter.Write(_force);
        this.SendCommandInternal(networkWriter, 0, "CmdKickBall");
    }

    static Player_KickBall()
    {
        kCmdCmdKickBall = 1523768776;
        RegisterCommandDelegate(typeof(Player_KickBall), kCmdCmdKickBall, new CmdDelegate(InvokeCmdCmdKickBall));
        NetworkCRC.RegisterBehaviour("Player_KickBall", 0);
    }

    private static int kCmdCmdKickBall;
}
