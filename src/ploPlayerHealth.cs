/*
 * Switches a player between animated and ragdoll states on death and respawn. Start records each
 * hitbox's local pose and begins sampling the body's velocity every 0.1 s. PlayerDie hands that
 * sampled velocity to the ragdoll parts. PlayerRespawn restores the saved poses and places the
 * player at a point drawn from the seed given to PlayerDie. Bots respawn on their own after 3 s.
 */
using UnityEngine;

public class ploPlayerHealth : MonoBehaviour
{
    public playerPlugInScript PIPScript;
    public int health = 100;
    public bool isDead = false;

    //ragdoll
    public Collider[] hitboxCols;
    public Vector3[] hitboxLocalStartPosCols;
    public Vector3[] hitboxLocalStartEularAnglesCols;
    public Rigidbody[] hitboxRBs;
    public Vector3 velBeforeImpact;

    /// <summary>
    /// Seed stored by PlayerDie and used by PlayerRespawn, so copies given the same seed draw the
    /// same spawn point.
    /// </summary>
    int randSpanPosSeed;


    // Use this for initialization
    void Start()
    {
        // Sampled on a timer, so the value PlayerDie uses can be up to 0.1 s old.
        InvokeRepeating("CalculateVelBeforeImbact", 0, 0.1f);
        
        // Both arrays are sized from hitboxCols and filled in its order, which Ragdoll(false)
        // relies on when restoring by index.
        hitboxLocalStartPosCols = new Vector3[hitboxCols.Length];
        hitboxLocalStartEularAnglesCols = new Vector3[hitboxCols.Length];

        int c = 0;
        foreach (Collider Col in hitboxCols)
        {
            hitboxLocalStartPosCols[c] = Col.transform.localPosition;
            hitboxLocalStartEularAnglesCols[c] = Col.transform.localEulerAngles;
            c++;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayerDie(int _randSpanPosSeed)
    {
        randSpanPosSeed = _randSpanPosSeed;
        Ragdoll(true);
        isDead = true;
        // The main body is frozen and its move collider turned off, so only the ragdoll parts
        // simulate.
        PIPScript.rb.isKinematic = true;
        PIPScript.ploPlayerMoveScript.playerMoveCol.enabled = false;

        if(PIPScript.isBot)
        {
            Invoke("PlayerRespawn", 3);
        }
    }

    public void PlayerRespawn()
    {
        Ragdoll(false);
        isDead = false;
        PIPScript.rb.isKinematic = false;
        PIPScript.ploPlayerMoveScript.playerMoveCol.enabled = true;

        // InitState reseeds Unity's global Random. With int arguments, Range(-10, 10) yields -10
        // to 9, while the height uses floats between 1.8 and 2.5.
        Random.InitState(randSpanPosSeed);
        transform.position = new Vector3(Random.Range(-10, 10), Random.Range(1.8f, 2.5f), Random.Range(-10, 10));
        transform.eulerAngles = new Vector3(0, Random.Range(-200, 200), 0);
    }

    public void Ragdoll(bool on_or_off)
    {
        if (on_or_off)
        {
            foreach (Rigidbody rb in hitboxRBs)
            {
                rb.isKinematic = false;
                // Added to, not replacing, each part's current velocity.
                rb.velocity += velBeforeImpact;
            }
            foreach (Collider Col in hitboxCols)
            {
                Col.gameObject.layer = 26;
            }
            PIPScript.ploPlayerAnimScript.anim.enabled = false;
        }
        else
        {
            foreach (Rigidbody rb in hitboxRBs)
            {
                rb.isKinematic = true;
            }
            int c = 0;
            foreach (Collider Col in hitboxCols)
            {
                Col.gameObject.layer = 11;
                // Restores each part by index from the poses recorded in Start.
                Col.transform.localPosition = hitboxLocalStartPosCols[c];
                Col.transform.localEulerAngles = hitboxLocalStartEularAnglesCols[c];
                c++;
            }
            PIPScript.ploPlayerAnimScript.anim.enabled = true;
        }
    }

    void CalculateVelBeforeImbact()
    {
        velBeforeImpact = PIPScript.rb.velocity;
    }

}
