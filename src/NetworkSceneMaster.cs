using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Scene-wide state of the pre-loaded-objects prototype: player and kill counts, the send-rate gate
/// for pMove, and damage to the pooled characters.
/// </summary>
public class NetworkSceneMaster : NetworkBehaviour
{
    public NetworkSceneMasterBots nsmBotsScript;

    public int numOfPlayers;
    public int totalNumOfKills;

    PreLoadedObjects ploScript;

    float maxNetUpdatesSentEachSec = 20;
    float lastNetUpdatesSentTime;

    void Start()
    {
        ploScript = FindObjectOfType<PreLoadedObjects>();
    }

    /// <summary>
    /// True at most maxNetUpdatesSentEachSec times a second; only a send that gets through resets
    /// the timer.
    /// </summary>
    public bool IsReadyToSendNetUpdate()
    {
        if (Mathf.Abs(Time.time - lastNetUpdatesSentTime) < 1.0f / maxNetUpdatesSentEachSec)
        {
            return false;
        }
        lastNetUpdatesSentTime = Time.time;
        return true;
    }

    /// <summary>
    /// Server side: counts the net players and sends every existing binding again, so a newcomer
    /// binds the players that joined before it.
    /// </summary>
    public void SyncPlayers()
    {
        pMaster[] players = FindObjectsOfType<pMaster>();
        numOfPlayers = players.Length;

        foreach (pMaster player in players)
        {
            if (player.PIPScript != null)
            {
                player.RpcConnectNetPlayerToPloCharacter(player.PIPScript.playerArrayID);
            }
        }
    }

    /// <summary>
    /// Server side, for players and bots alike. A living character brought to 0 dies on every peer
    /// with the same seed, so all of them respawn it at the same spot.
    /// </summary>
    public void DamagePlayer(int _targetPlayerID, int _attackerPlayerID, int _damage, int _damageType)
    {
        ploPlayerHealth victimHealthScript = ploScript.playerPLO_PIPScripts[_targetPlayerID].ploPlayerHealthScript;
        victimHealthScript.health -= _damage;

        if (victimHealthScript.health <= 0 && !victimHealthScript.isDead)
        {
            RpcPlayerDie(_targetPlayerID, Random.Range(0, int.MaxValue));
        }
    }

    [ClientRpc]
    void RpcPlayerDie(int _targetPlayerID, int _randSpawnPosSeed)
    {
        ploScript.playerPLO_PIPScripts[_targetPlayerID].ploPlayerHealthScript.PlayerDie(_randSpawnPosSeed);
        totalNumOfKills++;
    }
}
