using UnityEngine;

/// <summary>
/// A flying bazooka rocket.
/// </summary>
public class Weapon_Rocket : MonoBehaviour
{
    public void DestroyRocketShotInAir()
    {
        Destroy(gameObject);
    }
}
