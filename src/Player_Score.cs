using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Keeps the kill score in a synced variable, shows the local player's kill count and the last kill
/// message, and counts whole round minutes.
/// </summary>
public class Player_Score : NetworkBehaviour {
    //player score syncvar
    [SyncVar(hook = "OnScoreChange")]
    public int player_score;

    //refs
    Text playerScoreText;

    public Text causeOfDeathText;

    //cause of death variables
    //time alive
    public float timeAlive;

    //round time variables
    public float roundTime;

    //player scripts ref
    Player_ScriptsRef pscript;


    void Start(){

        //player scripts ref get component
        pscript = GetComponent<Player_ScriptsRef>();

        // Only the server stores this. It is the spawn moment in seconds since startup, not a
        // duration.
        if (isServer == true)
        {
            //time alive = time from time.time
            timeAlive = Time.time;
        }

        // Only the owning client binds the HUD kill text, so playerScoreText stays null on every
        // other copy of the player.
        if(isLocalPlayer == true)
        {
            //get the single player score text
            playerScoreText = pscript.levelSettingsToPlayerScript.killsText;

            //text set the score text to the player score
            playerScoreText.text = pscript.levelSettingsToPlayerScript.kills + " Kills";
        }

        // Relies on Player_ScriptsRef having found the level settings in its Awake, which runs
        // before any Start. If none exists, this throws.
        causeOfDeathText = pscript.levelSettingsToPlayerScript.causeOfDeathText;

        //call the round time - use a coroutine
        CallRoundTime();

    }

    void Update(){
     
    }

    //score change hook
    public void OnScoreChange(int _newScore)
    {
        //if its the owner
        if (isLocalPlayer == true)
        {
            //kill text update
            pscript.levelSettingsToPlayerScript.KillTextUpdate(1);
                                                     
            //the synced value is the new total, not a change
            Networkplayer_score = _newScore;
        }
    }


    public void PrintCauseOfDeath(string _killer, string _killed, int _timeAlive, int _bulletDist)
    {
        //the killer was (this name) by the (username)
        if(causeOfDeathText != null)
        {
            // Replaces the previous message, for example "A killed B".
            causeOfDeathText.text = _killer + " killed " + _killed;

            //if (time alive > 0)
            if (_timeAlive > 0)
            {
            }

            //if (hit by bullet)
            if (_bulletDist > 0)
            {
            }

        }
    }

    //coroutine
    IEnumerator RoundTime()
    {
        //(1 minute) wait for seconds
        yield return new WaitForSeconds(60f);

        //round time addition
        roundTime++;

        //call the round time again
        CallRoundTime();

    }

    //call the coroutine
    void CallRoundTime()
    {
        // Each pass waits 60 scaled seconds, adds one, then starts a fresh pass. After 150 s
        // roundTime is 2.
        StartCoroutine(RoundTime());
    }


    private void UNetVersion()
    {
    }

    public int Networkplayer_score
    {
        get
        {
            return player_score;
        }
        [param: In]
        set
        {
            // On a host the client never gets its own update, so the hook is called here. The
            // guard stops a hook that sets this property again from re-entering.
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                OnScoreChange(value);
                base.syncVarHookGuard = false;
            }
            // Bit 1 is this variable's only dirty bit, and OnSerialize and OnDeserialize test the
            // same bit.
            SetSyncVar(value, ref player_score, 1u);
        }
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // A full state writes the bare value with no mask. OnDeserialize's initialState branch
        // reads it the same way.
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)player_score);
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
            // Negative scores survive the uint cast, for example -1 goes out as 4294967295 and
            // reads back as -1.
            writer.WritePackedUInt32((uint)player_score);
        }
        // When nothing is dirty, the mask is still written so the reader always finds it first.
        // Returning false reports no change.
        if (!wroteSyncVar)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState == true)
        {
            player_score = (int)reader.ReadPackedUInt32();
            return;
        }
        // The order must match OnSerialize: mask first, then the value.
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            // A delta update goes only to the hook. player_score is not assigned here.
            OnScoreChange((int)reader.ReadPackedUInt32());
        }
    }

}
