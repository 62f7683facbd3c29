using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A biplane with a pilot and a co-pilot seat. Its health is lowered by the server's bullet
/// command, which destroys the plane at 0.
/// </summary>
public class Biplane : MonoBehaviour
{
    public Transform pilotPos;
    public Transform coPilotPos;

    public int health = 100;

    void Start()
    {
        // Planes are found by name: the netId is the same on every peer, so every copy of this plane gets the same name.
        gameObject.name = "Biplane " + GetComponent<NetworkIdentity>().netId.ToString();
    }

    public void ExitPlane(string _playerName)
    {
        GameObject player = GameObject.Find(_playerName);
        if (player == null)
        {
            return;
        }

        player.transform.parent = null;

        Player_Vehicles vehiclesScript = player.GetComponent<Player_Vehicles>();
        vehiclesScript.isBiplanePilot = false;
        ClearPlane(vehiclesScript);
    }

    public void ExitPlaneCoPilot(string _playerName)
    {
        GameObject player = GameObject.Find(_playerName);
        if (player == null)
        {
            return;
        }

        player.transform.parent = null;

        Player_Vehicles vehiclesScript = player.GetComponent<Player_Vehicles>();
        vehiclesScript.isBiplaneCoPilot = false;
        ClearPlane(vehiclesScript);
    }

    void ClearPlane(Player_Vehicles _vehiclesScript)
    {
        _vehiclesScript.biplane = null;
        _vehiclesScript.biplaneScript = null;
        _vehiclesScript.biplaneRB = null;
    }
}
