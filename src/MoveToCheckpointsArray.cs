using UnityEngine;

/// <summary>
/// Once started, moves this platform through its checkpoints in order, then stops at the last one
/// until it is started again. Every peer moves its own copy; nothing is networked.
/// </summary>
public class MoveToCheckpointsArray : MonoBehaviour
{
    public Transform[] checkpointTransforms;

    public float speed = 7;

    //set by the platform's trigger when a player steps on
    public bool StartPlatform;

    int checkpointIndex;

    void FixedUpdate()
    {
        if (!StartPlatform)
        {
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, checkpointTransforms[checkpointIndex].position, speed * Time.fixedDeltaTime);

        if (Vector3.Distance(transform.position, checkpointTransforms[checkpointIndex].position) < 0.001f)
        {
            checkpointIndex++;

            // After the last checkpoint the index returns to 0 and the platform waits for the next start.
            if (checkpointIndex == checkpointTransforms.Length)
            {
                checkpointIndex = 0;
                StartPlatform = false;
            }
        }
    }
}
