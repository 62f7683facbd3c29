using UnityEngine;

/// <summary>
/// On a flying rocket's hit collider: the rocket it belongs to and the player who fired it.
/// </summary>
public class ShootLiveRocketOutOfAir : MonoBehaviour
{
    public GameObject RocketGM;

    public Player_ScriptsRef pScripts;
}
