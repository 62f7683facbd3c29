/*
 * Reads the local player's mouse look and movement keys each frame and mirrors that player's pose
 * and animation state to every other copy over UNet. The owning client writes rotation and move
 * flags into the shared player components. When the scene master allows a send, it pushes
 * position, rotation and pitch through a Command to the server, which relays each one as a
 * ClientRpc. Remote copies store the relayed values in fields and apply them in their own Update.
 * Animation changes take the same Command-then-Rpc route as small integer IDs, sent only when an
 * Animator bool actually flips. The Call*, Invoke* methods and the static constructor build,
 * dispatch and register those messages by fixed integer IDs.
 */
using UnityEngine;
using UnityEngine.Networking;

public class pMove : NetworkBehaviour
{
    /// <summary>
    /// Link to this player's master script. Update reads its PIPScript (the controlled body) and
    /// netSceneMasterScript (the send gate) every frame.
    /// </summary>
    public pMaster pmScript;

    /// <summary>
    /// Last position relayed by the server, used only on remote copies. It stays zero until the
    /// first RpcSendPos arrives, so a remote body sits at its parent's origin until then.
    /// </summary>
    Vector3 netLocalPos = Vector3.zero;
    /// <summary>
    /// Last relayed local Euler rotation of the body, written by RpcSendRot and applied by Update.
    /// </summary>
    Vector3 netLocalRotEAngles = Vector3.zero;
    /// <summary>
    /// Last relayed Euler angles of RotateX_Trans, written by RpcSendXRot. They are applied as
    /// world angles, the same way the sender reads them.
    /// </summary>
    Vector3 netXRotEulerAngles = Vector3.zero;

    /// <summary>
    /// Degrees per second per unit of mouse axis, shared by yaw and pitch. Example: a Mouse X of
    /// 0.5 over a 0.02 s frame turns 50 × 0.5 × 0.02 = 0.5 degrees.
    /// </summary>
    float rotateSpeed = 50f;

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {

        // Until a body is attached there is nothing to drive or mirror, so no input is read and no
        // sync message goes out.
        if (pmScript.PIPScript == null)
        {
            return;
        }

        // Only the owning client reads input and sends. Every other copy just applies the last
        // values relayed to it.
        if (isLocalPlayer)
        {
            PlayerRotate();
            PlayerMove();


            // The scene master sets the pose send rate, so pose goes out only on frames it
            // approves. Animation messages from PlayerMove are not gated this way and go out on
            // the frame a bool flips.
            if (pmScript.netSceneMasterScript.IsReadyToSendNetUpdate())
            {
                // Position and body rotation are sent as local values and pitch as world angles.
                // The remote branch below writes each back in the same space.
                CallCmdSendPos(pmScript.PIPScript.trans.localPosition);
                CallCmdSendRot(pmScript.PIPScript.trans.localEulerAngles);
                CallCmdSendXRot(pmScript.PIPScript.ploPlayerMoveScript.RotateX_Trans.eulerAngles);
            }
        }
        else
        {
            // Overwritten every frame, so anything else that moves a remote copy is replaced by
            // the last relayed pose. The values change only when an Rpc lands.
            pmScript.PIPScript.trans.localPosition = netLocalPos;
            pmScript.PIPScript.trans.localEulerAngles = netLocalRotEAngles;
            pmScript.PIPScript.ploPlayerMoveScript.RotateX_Trans.eulerAngles = netXRotEulerAngles;
        }
    }

    /// <summary>
    /// Maps held buttons to the move script's flags and mirrors each one to an Animator bool. A
    /// play or stop message goes out only when the bool differs from the button state, so holding a
    /// key sends one play message and releasing it sends one stop. The IDs used here must match the
    /// table in RpcAnimPlay and RpcAnimStop: Walk 1, WalkBackwards 2, StrafeLeft 3, StrafeRight 4,
    /// Run 7.
    /// </summary>
    void PlayerMove()
    {
        // Jump fires once, on the press frame, and sends no animation message from here.
        if (Input.GetButtonDown("Jump"))
        {
            pmScript.PIPScript.ploPlayerMoveScript.PlayerJump();
        }

        if (Input.GetButton("Forward"))
        {
            pmScript.PIPScript.ploPlayerMoveScript.isForward = true;

            //no need to send unless value changed
            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("Walk") == false)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("Walk", true);
                // ID 1 maps back to "Walk" on remote copies.
                CallCmdAnimPlay(1);
            }
        }
        else
        {
            // While released, the flag is cleared every frame, but the stop message is sent only
            // once, on the frame the bool was still set.
            pmScript.PIPScript.ploPlayerMoveScript.isForward = false;
            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("Walk") == true)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("Walk", false);
                CallCmdAnimStop(1);
            }
        }

        // Backwards is checked independently of Forward, so holding both keys sets both flags and
        // both Animator bools.
        if (Input.GetButton("Backwards"))
        {
            pmScript.PIPScript.ploPlayerMoveScript.isBackwards = true;

            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("WalkBackwards") == false)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("WalkBackwards", true);
                CallCmdAnimPlay(2);
            }
        }
        else
        {
            pmScript.PIPScript.ploPlayerMoveScript.isBackwards = false;
            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("WalkBackwards") == true)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("WalkBackwards", false);
                CallCmdAnimStop(2);
            }
        }

        // Strafing follows the same flag, bool and single-message pattern, with IDs 3 and 4.
        if (Input.GetButton("Strafe Left"))
        {
            pmScript.PIPScript.ploPlayerMoveScript.isStrafeLeft = true;

            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("StrafeLeft") == false)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("StrafeLeft", true);
                CallCmdAnimPlay(3);
            }
        }
        else
        {
            pmScript.PIPScript.ploPlayerMoveScript.isStrafeLeft = false;
            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("StrafeLeft") == true)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("StrafeLeft", false);
                CallCmdAnimStop(3);
            }
        }

        if (Input.GetButton("Strafe Right"))
        {
            pmScript.PIPScript.ploPlayerMoveScript.isStrafeRight = true;

            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("StrafeRight") == false)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("StrafeRight", true);
                CallCmdAnimPlay(4);
            }
        }
        else
        {
            pmScript.PIPScript.ploPlayerMoveScript.isStrafeRight = false;

            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("StrafeRight") == true)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("StrafeRight", false);
                CallCmdAnimStop(4);
            }
        }

        // Run is independent of direction, so holding Forward and Run sets both flags and plays
        // both Walk and Run bools.
        if (Input.GetButton("Run"))
        {
            pmScript.PIPScript.ploPlayerMoveScript.isRuning = true;

            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("Run") == false)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("Run", true);
                // The ID is 7 because 5 and 6 are taken by Crouch and Prone in the receiving
                // table.
                CallCmdAnimPlay(7);
            }
        }
        else
        {
            pmScript.PIPScript.ploPlayerMoveScript.isRuning = false;
            if (pmScript.PIPScript.ploPlayerAnimScript.anim.GetBool("Run") == true)
            {
                pmScript.PIPScript.ploPlayerAnimScript.PlayAnim("Run", false);
                CallCmdAnimStop(7);
            }
        }


    }

    /// <summary>
    /// Yaw turns the whole rigidbody's transform around Y, while pitch lives on the separate
    /// RotateX_Trans, so the body itself only turns about Y. Yaw reads the raw mouse axis and pitch
    /// reads the smoothed one.
    /// </summary>
    void PlayerRotate()
    {
        pmScript.PIPScript.rb.transform.Rotate(0, Input.GetAxisRaw("Mouse X") * rotateSpeed * Time.deltaTime, 0);
        float x_value = pmScript.PIPScript.ploPlayerMoveScript.RotateX_Trans.localEulerAngles.x;
        // The angle reads 270..360 looking up, so it is made signed before the pitch is clamped to
        // ±90 (straight up or down).
        if (x_value > 180) { x_value -= 360; }
        // Subtracting makes a mouse movement up lower the angle, which tilts the view up. Example:
        // a stored 350 becomes -10, and with Mouse Y of 1 over 0.02 s it becomes -10 - 1 = -11,
        // inside the clamp.
        x_value = Mathf.Clamp(x_value - (Input.GetAxis("Mouse Y") * rotateSpeed * Time.deltaTime), -90, 90);
        // Building a fresh vector zeroes any Y or Z on the pitch transform, so only pitch is kept
        // there.
        pmScript.PIPScript.ploPlayerMoveScript.RotateX_Trans.localEulerAngles = new Vector3(x_value, 0, 0);
    }

    #region CmdDlgts&CliRpc

    //sync pos
    [Command]
    void CmdSendPos(Vector3 _localpos)
    {
        // Runs on the server. It does not apply the value on the server copy; it only relays it to
        // clients.
        CallRpcSendPos(_localpos);
    }

    [ClientRpc]
    void RpcSendPos(Vector3 _localpos)
    {
        // The owner drives its own pose, so taking back its echoed value would overwrite newer
        // local input.
        if (isLocalPlayer)
        {
            return;
        }
        else
        {
            // Stored only; Update applies it on the next frame.
            netLocalPos = _localpos;
        }
       
    }

    //sync rot
    [Command]
    void CmdSendRot(Vector3 _localeular)
    {
        // Same relay as CmdSendPos, for the body's local rotation.
        CallRpcSendRot(_localeular);
    }

    [ClientRpc]
    void RpcSendRot(Vector3 _localeular)
    {
        if (isLocalPlayer)
        {
            return;
        }
        // Applied to the body's localEulerAngles in the remote branch of Update.
        netLocalRotEAngles = _localeular;
    }

    //syns x spine rot
    [Command]
    void CmdSendXRot(Vector3 _eulerAngles)
    {
        // Same relay, for the pitch transform's world angles.
        CallRpcSendXRot(_eulerAngles);
    }

    [ClientRpc]
    void RpcSendXRot(Vector3 _eulerAngles)
    {
        if (isLocalPlayer)
        {
            return;
        }
        // Applied to RotateX_Trans.eulerAngles in the remote branch of Update.
        netXRotEulerAngles = _eulerAngles;
    }

    //sync anim
    [Command]
    public void CmdAnimPlay(int _animID)
    {
        // Relays the ID unchanged to all clients. The sender's own copy ignores it through the
        // isLocalPlayer check.
        CallRpcAnimPlay(_animID);
    }

    [ClientRpc]
    public void RpcAnimPlay(int _animID)
    {
        if (isLocalPlayer)
        {
            return;
        }

        // Fixed ID-to-name table, which must stay identical to the one in RpcAnimStop. A new
        // animation needs the same entry in both tables and a matching ID where it is sent. The
        // names go straight to SetBool, so they must match the Animator's bool parameters.
        string _animName = string.Empty;
        if (_animID == 1) { _animName = "Walk"; }
        if (_animID == 2) { _animName = "WalkBackwards"; }
        if (_animID == 3) { _animName = "StrafeLeft"; }
        if (_animID == 4) { _animName = "StrafeRight"; }
        if (_animID == 5) { _animName = "Crouch"; }
        if (_animID == 6) { _animName = "Prone"; }
        if (_animID == 7) { _animName = "Run"; }
        if (_animID == 8) { _animName = "Jump"; }
        if (_animID == 9) { _animName = "RunJump"; }
        if (_animID == 10) { _animName = "Reload"; }
        if (_animID == 11) { _animName = "Falling"; }

        // Only sets the bool; any transition depends on the Animator controller.
        pmScript.PIPScript.ploPlayerAnimScript.PlayAnim(_animName, true);
    }

    [Command]
    public void CmdAnimStop(int _animID)
    {
        // Stop counterpart of CmdAnimPlay, relayed the same way.
        CallRpcAnimStop(_animID);
    }

    [ClientRpc]
    public void RpcAnimStop(int _animID)
    {
        if (isLocalPlayer)
        {
            return;
        }

        // Must mirror the table in RpcAnimPlay, or a stop would clear a different bool than the
        // matching play set.
        string _animName = string.Empty;
        if (_animID == 1) { _animName = "Walk"; }
        if (_animID == 2) { _animName = "WalkBackwards"; }
        if (_animID == 3) { _animName = "StrafeLeft"; }
        if (_animID == 4) { _animName = "StrafeRight"; }
        if (_animID == 5) { _animName = "Crouch"; }
        if (_animID == 6) { _animName = "Prone"; }
        if (_animID == 7) { _animName = "Run"; }
        if (_animID == 8) { _animName = "Jump"; }
        if (_animID == 9) { _animName = "RunJump"; }
        if (_animID == 10) { _animName = "Reload"; }
        if (_animID == 11) { _animName = "Falling"; }

        // Clears the bool that RpcAnimPlay set for the same ID.
        pmScript.PIPScript.ploPlayerAnimScript.PlayAnim(_animName, false);
    }
    #endregion

    #region ComanLineCmdFix

    void UNetVersion()
    {

    }

    /// <summary>
    /// Server-side handler for an incoming CmdSendPos message. It reads the Vector3 payload written
    /// after the netId in CallCmdSendPos and runs the command on the target instance.
    /// </summary>
    protected static void InvokeCmdCmdSendPos(NetworkBehaviour obj, NetworkReader reader)
    {
        // Where no server is active it logs and returns instead of running the command.
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendPos called on client.");
            return;
        }
        ((pMove)obj).CmdSendPos(reader.ReadVector3());
    }

    /// <summary>
    /// Same pattern as InvokeCmdCmdSendPos, for the rotation payload.
    /// </summary>
    protected static void InvokeCmdCmdSendRot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendRot called on client.");
            return;
        }
        ((pMove)obj).CmdSendRot(reader.ReadVector3());
    }

    /// <summary>
    /// Same pattern, for the pitch payload.
    /// </summary>
    protected static void InvokeCmdCmdSendXRot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendXRot called on client.");
            return;
        }
        ((pMove)obj).CmdSendXRot(reader.ReadVector3());
    }

    /// <summary>
    /// Reads with ReadPackedUInt32 to match the WritePackedUInt32 in CallCmdAnimPlay, then casts
    /// back to int.
    /// </summary>
    protected static void InvokeCmdCmdAnimPlay(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAnimPlay called on client.");
            return;
        }
        ((pMove)obj).CmdAnimPlay((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same read as InvokeCmdCmdAnimPlay, feeding the stop command.
    /// </summary>
    protected static void InvokeCmdCmdAnimStop(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAnimStop called on client.");
            return;
        }
        ((pMove)obj).CmdAnimStop((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Client-side sender for CmdSendPos. On a host, where this instance is also the server, the
    /// command body runs directly with no message; otherwise it builds a Command message and sends
    /// it on channel 0.
    /// </summary>
    public void CallCmdSendPos(Vector3 _localpos)
    {
        // With no active client there is no connection to send through, so it logs and stops.
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendPos called on server.");
            return;
        }
        // Host shortcut: calling the command directly runs the server relay in the same frame.
        if (isServer)
        {
            CmdSendPos(_localpos);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        // Two shorts form the message header: the first is a placeholder and the second is the
        // message type.
        networkWriter.Write((short)0);
        // After the header come the command ID, the object's netId and the payload. Registration
        // maps the ID to its Invoke handler and the netId selects the instance, so the Invoke
        // method reads only the payload.
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSendPos);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localpos);
        this.SendCommandInternal(networkWriter, 0, "CmdSendPos");
    }

    /// <summary>
    /// Same layout and host shortcut as CallCmdSendPos, with the rotation as payload.
    /// </summary>
    public void CallCmdSendRot(Vector3 _localeular)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendRot called on server.");
            return;
        }
        if (isServer)
        {
            CmdSendRot(_localeular);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSendRot);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localeular);
        this.SendCommandInternal(networkWriter, 0, "CmdSendRot");
    }

    /// <summary>
    /// Same layout and host shortcut, with the pitch angles as payload.
    /// </summary>
    public void CallCmdSendXRot(Vector3 _eulerAngles)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendXRot called on server.");
            return;
        }
        if (isServer)
        {
            CmdSendXRot(_eulerAngles);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSendXRot);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_eulerAngles);
        this.SendCommandInternal(networkWriter, 0, "CmdSendXRot");
    }

    /// <summary>
    /// Same layout and host shortcut, with the animation ID as payload.
    /// </summary>
    public void CallCmdAnimPlay(int _animID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAnimPlay called on server.");
            return;
        }
        if (isServer)
        {
            CmdAnimPlay(_animID);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAnimPlay);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // The ID is written as a packed unsigned int, so InvokeCmdCmdAnimPlay must read it with
        // ReadPackedUInt32.
        networkWriter.WritePackedUInt32((uint)_animID);
        this.SendCommandInternal(networkWriter, 0, "CmdAnimPlay");
    }

    /// <summary>
    /// Same as CallCmdAnimPlay but for the stop command.
    /// </summary>
    public void CallCmdAnimStop(int _animID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAnimStop called on server.");
            return;
        }
        if (isServer)
        {
            CmdAnimStop(_animID);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAnimStop);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_animID);
        this.SendCommandInternal(networkWriter, 0, "CmdAnimStop");
    }

    /// <summary>
    /// Client-side handler for RpcSendPos. A host passes the check too, because its client is
    /// active, and RpcSendPos then filters the owner out.
    /// </summary>
    protected static void InvokeRpcRpcSendPos(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendPos called on server.");
            return;
        }
        ((pMove)obj).RpcSendPos(reader.ReadVector3());
    }

    /// <summary>
    /// Same pattern, for the rotation Rpc.
    /// </summary>
    protected static void InvokeRpcRpcSendRot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendRot called on server.");
            return;
        }
        ((pMove)obj).RpcSendRot(reader.ReadVector3());
    }

    /// <summary>
    /// Same pattern, for the pitch Rpc.
    /// </summary>
    protected static void InvokeRpcRpcSendXRot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendXRot called on server.");
            return;
        }
        ((pMove)obj).RpcSendXRot(reader.ReadVector3());
    }

    /// <summary>
    /// Packed read matching CallRpcAnimPlay's WritePackedUInt32.
    /// </summary>
    protected static void InvokeRpcRpcAnimPlay(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAnimPlay called on server.");
            return;
        }
        ((pMove)obj).RpcAnimPlay((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Packed read matching CallRpcAnimStop.
    /// </summary>
    protected static void InvokeRpcRpcAnimStop(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAnimStop called on server.");
            return;
        }
        ((pMove)obj).RpcAnimStop((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Server-side sender that broadcasts RpcSendPos to clients. It is reached from CmdSendPos,
    /// which itself runs only behind a server check or on a host.
    /// </summary>
    public void CallRpcSendPos(Vector3 _localpos)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendPos called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        // MsgType.Rpc rather than MsgType.Command is what marks this message for the client-side
        // Invoke handlers.
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendPos);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localpos);
        this.SendRPCInternal(networkWriter, 0, "RpcSendPos");
    }

    /// <summary>
    /// Same layout as CallRpcSendPos, with the rotation as payload.
    /// </summary>
    public void CallRpcSendRot(Vector3 _localeular)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendRot called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendRot);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localeular);
        this.SendRPCInternal(networkWriter, 0, "RpcSendRot");
    }

    /// <summary>
    /// Same layout, with the pitch angles as payload.
    /// </summary>
    public void CallRpcSendXRot(Vector3 _eulerAngles)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendXRot called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendXRot);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_eulerAngles);
        this.SendRPCInternal(networkWriter, 0, "RpcSendXRot");
    }

    /// <summary>
    /// Same layout, with the animation ID packed.
    /// </summary>
    public void CallRpcAnimPlay(int _animID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAnimPlay called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAnimPlay);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_animID);
        this.SendRPCInternal(networkWriter, 0, "RpcAnimPlay");
    }

    /// <summary>
    /// Same layout as CallRpcAnimPlay, for the stop Rpc.
    /// </summary>
    public void CallRpcAnimStop(int _animID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAnimStop called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAnimStop);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_animID);
        this.SendRPCInternal(networkWriter, 0, "RpcAnimStop");
    }

    /// <summary>
    /// Registers each Command and Rpc ID with its Invoke handler once for the type, before any
    /// instance runs. The IDs the Call* senders write come from these same fields, so sender and
    /// handler stay paired.
    /// </summary>
    static pMove()
    {
        kCmdCmdSendPos = -596334133;
        RegisterCommandDelegate(typeof(pMove), kCmdCmdSendPos, new CmdDelegate(InvokeCmdCmdSendPos));
        kCmdCmdSendRot = -596332210;
        RegisterCommandDelegate(typeof(pMove), kCmdCmdSendRot, new CmdDelegate(InvokeCmdCmdSendRot));
        kCmdCmdSendXRot = -1306278488;
        RegisterCommandDelegate(typeof(pMove), kCmdCmdSendXRot, new CmdDelegate(InvokeCmdCmdSendXRot));
        kCmdCmdAnimPlay = 945424550;
        RegisterCommandDelegate(typeof(pMove), kCmdCmdAnimPlay, new CmdDelegate(InvokeCmdCmdAnimPlay));
        kCmdCmdAnimStop = 945522036;
        RegisterCommandDelegate(typeof(pMove), kCmdCmdAnimStop, new CmdDelegate(InvokeCmdCmdAnimStop));
        kRpcRpcSendPos = -2122012363;
        RegisterRpcDelegate(typeof(pMove), kRpcRpcSendPos, new CmdDelegate(InvokeRpcRpcSendPos));
        kRpcRpcSendRot = -2122010440;
        RegisterRpcDelegate(typeof(pMove), kRpcRpcSendRot, new CmdDelegate(InvokeRpcRpcSendRot));
        kRpcRpcSendXRot = -1357663362;
        RegisterRpcDelegate(typeof(pMove), kRpcRpcSendXRot, new CmdDelegate(InvokeRpcRpcSendXRot));
        kRpcRpcAnimPlay = 894039676;
        RegisterRpcDelegate(typeof(pMove), kRpcRpcAnimPlay, new CmdDelegate(InvokeRpcRpcAnimPlay));
        kRpcRpcAnimStop = 894137162;
        RegisterRpcDelegate(typeof(pMove), kRpcRpcAnimStop, new CmdDelegate(InvokeRpcRpcAnimStop));
        NetworkCRC.RegisterBehaviour("pMove", 0);
    }

    /// <summary>
    /// No state sync here: returning false reports nothing to send, and all data moves through the
    /// Commands and Rpcs above.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    /// <summary>
    /// Left empty to match OnSerialize, which writes nothing.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }

    /// <summary>
    /// Message IDs assigned in the static constructor; each one pairs a sender with its Invoke
    /// handler.
    /// </summary>
    private static int kCmdCmdSendPos;

    private static int kRpcRpcSendPos;

    private static int kCmdCmdSendRot;

    private static int kRpcRpcSendRot;

    private static int kCmdCmdSendXRot;

    private static int kRpcRpcSendXRot;

    private static int kCmdCmdAnimPlay;

    private static int kRpcRpcAnimPlay;

    private static int kCmdCmdAnimStop;

    private static int kRpcRpcAnimStop;

    #endregion
}
