using UnityEngine;

/// <summary>
/// What the death path leaves on the player: when it last died, and the head that a headshot
/// knocks off.
/// </summary>
public class Player_Death : MonoBehaviour
{
    public float timeOfLastDeath;

    public GameObject Head;
}
