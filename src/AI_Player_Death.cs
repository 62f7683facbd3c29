using UnityEngine;

/// <summary>
/// A bot's death: it is marked dead and its body is pushed by the hit.
/// </summary>
public class AI_Player_Death : MonoBehaviour
{
    public bool isDead;

    public void AIPlayerDie(Vector3 _force, int _damageID)
    {
        isDead = true;
        GetComponent<Rigidbody>().AddForce(_force, ForceMode.Impulse);
    }
}
