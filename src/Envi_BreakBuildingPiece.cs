using UnityEngine;

/// <summary>
/// A building piece that breaks away after enough damage. Each peer damages its own copy.
/// </summary>
public class Envi_BreakBuildingPiece : MonoBehaviour
{
    public int health = 100;

    public void DamagePiece(int _damage)
    {
        health -= _damage;

        if (health <= 0)
        {
            Destroy(gameObject);
        }
    }
}
