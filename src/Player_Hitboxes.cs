using UnityEngine;

/// <summary>
/// Sits on each hitbox collider: which player it belongs to, how much a hit on it counts, and which
/// body part it is.
/// </summary>
public class Player_Hitboxes : MonoBehaviour
{
    public GameObject playerID;

    public float DamageMultiplier = 1f;

    public bool isHead;

    public bool isFootL;
    public bool isFootR;

    public bool isLegLowL;
    public bool isLegLowR;

    public bool isLegUpL;
    public bool isLegUpR;
}
