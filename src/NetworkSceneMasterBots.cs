using UnityEngine;

/// <summary>
/// The server bots' side of the scene master: their blasts report hits here.
/// </summary>
public class NetworkSceneMasterBots : MonoBehaviour
{
    NetworkSceneMaster netSceneMasterScript;

    void Start()
    {
        netSceneMasterScript = FindObjectOfType<NetworkSceneMaster>();
    }

    public void BotDamagePlayer(int _targetPlayerID, int _attackerPlayerID, int _damage, int _damageType)
    {
        netSceneMasterScript.DamagePlayer(_targetPlayerID, _attackerPlayerID, _damage, _damageType);
    }
}
