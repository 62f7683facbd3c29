using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// Admins ask for a target scale by command, the server sets health and relays it by RPC, and each
/// client eases toward it in Update.
/// </summary>
public class Player_2DScaling : NetworkBehaviour {

    private int i;

    public float targetScaleFloat = 1f;
    public Vector3 targetLocalScaleVec3;
    public bool isScaling;
    private float targetMass = 50;
    private float speed = 1f;


    private Player_ScriptsRef pScripts;


    // Use this for initialization
    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();

        //randomize the target local scale
        float jitter = Random.Range(0.95f, 1.05f);
        targetLocalScaleVec3 = new Vector3(jitter, jitter, jitter);

        targetMass = pScripts.playerMovementScript.PlayerWeight;

    }




    private void Update()
    {


        //If isScaling is on lerp player to new scale (so no hacked clients scale)
        if (isScaling == true)
        {
            // Scale moves 1 unit per second, so going from 1 to 40 takes 39 s.
            pScripts.pScale = Mathf.MoveTowards(pScripts.pScale, targetScaleFloat, (speed * Time.deltaTime));

            //If player is over a certain size then make the rigidbody's mass bigger
            if (pScripts.pScale > 1.1f)
            {

                // With weight 50 and scale 2, mass is 50 × 2 × 5 = 500.
                pScripts.rb.mass = (pScripts.playerMovementScript.PlayerWeight) * pScripts.pScale * 5f;
            }
            else {

                pScripts.rb.mass = pScripts.playerMovementScript.PlayerWeight;

            }//end if

            transform.localScale = new Vector3(pScripts.pScale, pScripts.pScale, pScripts.pScale);

        }//end if isScaling 

        //If player hits F10 it sends a networked call back to the player saying to reset scale
        if (Input.GetKeyDown(KeyCode.F10) && isLocalPlayer && pScripts.levelSettingsToPlayerScript.isAdmin) {

            //Send message to Cmd ChangeScale
            CallCmdChangeScale(111f, transform.localScale);

        }




        // While F10 is held, = asks for scale 40 and - asks for 0.19.
        if (Input.GetKey(KeyCode.F10) && isLocalPlayer && pScripts.levelSettingsToPlayerScript.isAdmin)
        {

            //Bigify players
            if (Input.GetKeyDown(KeyCode.Equals))
            {

                CallCmdChangeScale(40f, transform.localScale);

            }

            if (Input.GetKeyDown(KeyCode.Minus))
            {

                CallCmdChangeScale(0.19f, transform.localScale);

            }//end if


        }







    }//end Update








    /// <summary>
    /// This only resets the local copy; nothing is sent over the network.
    /// </summary>
    public void ResetScale()
    {
        pScripts.pScale = 1.0f;
        pScripts.rb.mass = pScripts.playerMovementScript.PlayerWeight;
        transform.localScale = Vector3.one;
        isScaling = false;

    }




    [Command]
    public void CmdChangeScale(float _scale, Vector3 _currentScale) {

        //SERVER GETS MESSAGE TO LERP RIGIDBODY & HP NETWORKED MESSAGE 

        //only an admin may scale (the server repeats the key's admin check)
        if (!pScripts.levelSettingsToPlayerScript.isAdmin) { return; }

        //If client has not been updated to what the current local scale is on another client
        if (!isLocalPlayer) {

            // Copies the sender's current scale onto this copy before easing starts.
            transform.localScale = _currentScale;

        }//end if

        //only resize health if this is not a revert message
        if (_scale != 111)
        {

            //Adjust Health
            if (_scale < 1f)
            {

                // Health follows scale: 0.19 gives 19, and 40 gives 100 × 40 × 3 = 12000.
                pScripts.playerHealthScript.Networkhealth = Mathf.RoundToInt(100f * _scale);

            }
            else { //scale is larger

                pScripts.playerHealthScript.Networkhealth = Mathf.RoundToInt(100f * (_scale * 3f));

            }

        }
        
        // The RPC runs on every client, including a host, so SetScale runs everywhere.
        CallRpcChangeScale(_scale, _currentScale);
    }//end CmdChangeScale



    [ClientRpc]
    public void RpcChangeScale(float _scale, Vector3 _currentScale)
    {

        SetScale(_scale, _currentScale);

    }//end RpcChangeScale

    private void SetScale(float _scale, Vector3 _currentScale) {

        //If client has not been updated to what the current local scale is on another client
        if (!isLocalPlayer)
        {

            transform.localScale = _currentScale;

        }//end if

        if (_scale == 111)
        {

            isScaling = false;

        }
        else {

            isScaling = true;
            targetScaleFloat = _scale;

        }//end if





    }//end SetScale




    private void UNetVersion()
    {
    }

    /// <summary>
    /// The arguments are read as a float and then a Vector3, the order CallCmdChangeScale writes
    /// them.
    /// </summary>
    protected static void InvokeCmdCmdChangeScale(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdChangeScale called on client.");
            return;
        }
        ((Player_2DScaling)obj).CmdChangeScale(reader.ReadSingle(), reader.ReadVector3());
    }

    public void CallCmdChangeScale(float _scale, Vector3 _currentScale)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdChangeScale called on server.");
            return;
        }

        // On a host the command runs directly, with no message sent.
        if (isServer)
        {
            CmdChangeScale(_scale, _currentScale);
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        // The field order must match what the invoke methods read: short, message type, id, netId,
        // scale, then current scale.
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdChangeScale);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(_scale);
        writer.Write(_currentScale);
        SendCommandInternal(writer, 0, "CmdChangeScale");
    }

    protected static void InvokeRpcRpcChangeScale(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcChangeScale called on server.");
            return;
        }
        ((Player_2DScaling)obj).RpcChangeScale(reader.ReadSingle(), reader.ReadVector3());
    }

    public void CallRpcChangeScale(float _scale, Vector3 _currentScale)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcChangeScale called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcChangeScale);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(_scale);
        writer.Write(_currentScale);
        SendRPCInternal(writer, 0, "RpcChangeScale");
    }



    static Player_2DScaling()
    {
        // These ids link sent commands and RPCs to their invoke methods, so sender and
        // registration must use the same value.
        kCmdCmdChangeScale = -253347933;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_2DScaling), kCmdCmdChangeScale, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdChangeScale));
        kRpcRpcChangeScale = -2051771891;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Player_2DScaling), kRpcRpcChangeScale, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcChangeScale));
        NetworkCRC.RegisterBehaviour("Player_2DScaling", 0);
    }









    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {



        // Returning false sends no state here; scale travels only through the command and the RPC.
        return false;
    }



    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {

    }

    static int kCmdCmdChangeScale;
    static int kRpcRpcChangeScale;
}
