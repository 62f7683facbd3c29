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

    int i;

    void FixedUpdate()
    {
        if (!StartPlatform)
        {
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, checkpointTransforms[i].position, speed * Time.fixedDeltaTime);

        if (Vector3.Distance(transform.position, checkpointTransforms[i].position) < 0.001f)
        {
            i++;

            // After the last checkpoint the index returns to 0 and the platform waits for the next start.
            if (i == checkpointTransforms.Length)
            {
                i = 0;
                StartPlatform = false;
            }
        }
    }
}
