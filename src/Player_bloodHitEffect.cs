using UnityEngine;

/// <summary>
/// On a blood hit decal: sprays blood bubbles from the hit.
/// </summary>
public class Player_bloodHitEffect : MonoBehaviour
{
    public GameObject bloodBubblePrefab;

    public void SpawnBloodBubbles(int _count, float _forceMultiplier)
    {
        for (int i = 0; i < _count; i++)
        {
            GameObject bubble = Instantiate(bloodBubblePrefab, transform.position, transform.rotation);

            // The blood-off toggle destroys everything tagged "Blood".
            bubble.tag = "Blood";
            bubble.GetComponent<Rigidbody>().AddForce(Random.insideUnitSphere * _forceMultiplier, ForceMode.Impulse);
        }
    }
}
