using UnityEngine;

/// <summary>
/// A co-op enemy; a bullet marks it dead.
/// </summary>
public class AI_CoopEnemy : MonoBehaviour
{
    public bool isDead;
}
