using UnityEngine;

/// <summary>
/// One platform of a ProcedurallyMovePlatformArray: moves toward the target the array gives it, at
/// the speed the array sets.
/// </summary>
public class ProceduralPlatform : MonoBehaviour
{
    public Vector3 targetPos;

    public bool isMovingTowardsTarget;

    public float platformMoveSpeed = 1f;

    void FixedUpdate()
    {
        if (!isMovingTowardsTarget)
        {
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, targetPos, platformMoveSpeed * Time.fixedDeltaTime);

        if (transform.position == targetPos)
        {
            isMovingTowardsTarget = false;
        }
    }
}
