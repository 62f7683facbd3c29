/*
 * Simulates a bullet as a series of raycast steps instead of a physics body. Awake scales damage
 * and force by the shooter's scale and runs the first step. After that, IterateBullet and
 * FireBullet call each other through Invoke: each step casts a ray one step long, handles what it
 * hit by collider tag, then either moves and tilts the bullet or parks it at the hit point. A
 * separate tracer object chases the bullet every frame in Update so the flight looks smooth. Once
 * bulletHitCount reaches bulletHitCountMax, or bulletDist passes maxBulletDist,
 * TellDamageDoneToplayers shows the total player damage and both objects are destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Weapon_Bullet : MonoBehaviour
{
    /// <summary>
    /// Sets both the step length and the step rate. With the defaults, each step casts 1 × 15.7 =
    /// 15.7 m, and the next step is scheduled 1 / 15.7 ≈ 0.064 s later. It also stretches the
    /// tracer mesh along Z.
    /// </summary>
    public float bulletSpeed = 15.7f;
    /// <summary>
    /// Compared with bulletDist, which is measured to the tracer rather than to the bullet. It also
    /// sets how quickly the drop tilt builds up.
    /// </summary>
    public float maxBulletDist = 600f;
    /// <summary>
    /// Degrees of downward pitch added per step, scaled by bulletDist / maxBulletDist. At 300 of
    /// 600 m that is 0.5 × 1.7 = 0.85° per step.
    /// </summary>
    public float bulletDrop = 1.7f;
    /// <summary>
    /// Used by both the flight raycast and the exit-hole raycast, so layers left out here are
    /// neither hit nor decorated.
    /// </summary>
    public LayerMask mask;
    private Vector3 bulletStartPos;
    /// <summary>
    /// Distance from bulletStartPos to the tracer, refreshed at the start of each FireBullet. It
    /// drives damage falloff, drop and the range limit.
    /// </summary>
    private float bulletDist;
    private float bulletIterDist = 1f;
    private float bulletIterWait = 1f;
    /// <summary>
    /// Set by the first tag branch that matches in a step, so the `!bulletHasHit` guards let only
    /// one branch act per raycast. It is read and cleared at the start of the next step.
    /// </summary>
    private bool bulletHasHit;
    /// <summary>
    /// Recomputed every step from startDamage and bulletDist, so the inspector value only seeds
    /// startDamage in Awake.
    /// </summary>
    public int damage = 80;
    /// <summary>
    /// The undecayed damage base. It shrinks by 1.2 on the step after every hit, and also by 0.7 on
    /// a player hit.
    /// </summary>
    private int startDamage;
    private int bulletHitCount;
    /// <summary>
    /// A bullet can register at most five impacts. Terrain hits and too-weak penetrations jump the
    /// count straight to this value, which ends the stepping.
    /// </summary>
    private int bulletHitCountMax = 5;
    public float forceMultiplier = 2f;
    /// <summary>
    /// After a hit, if the next damage divided by 1.2 rounds below this, the bullet stops instead
    /// of passing through.
    /// </summary>
    public int minDamageToPassThroughWalls = 19;
    /// <summary>
    /// Passed unchanged to CallCmdCharacterBloodEffect.
    /// </summary>
    public int bloodPrefsIndex;
    public float bloodPartcleForceMultiplier = 1f;
    /// <summary>
    /// Random.Range with ints excludes its upper bound, so the call sites add 1 to the maximum.
    /// With the defaults that yields 2 or 3 bubbles.
    /// </summary>
    public int minBloodParticlesToSpawn = 2;
    public int maxBloodParticlesToSpawn = 3;
    /// <summary>
    /// Where the bullet stood when the current step began. The post-hit Invoke delay uses it.
    /// </summary>
    private Vector3 posAtStartOfIteration;
    /// <summary>
    /// Dummy bullets only fly, play the whizz sound and stop on impact. They apply no damage,
    /// effects or network calls.
    /// </summary>
    public bool isClientTracerDummy;
    /// <summary>
    /// Server bullets keep scale 1 and skip every hit effect, but still stop at hits and count
    /// them.
    /// </summary>
    public bool isServerBullet;
    /// <summary>
    /// Tracer speed in world units per second is this × bulletSpeed × (bulletIterDist ×
    /// bulletSpeed). With the defaults that is 246.49.
    /// </summary>
    private float bulletTracerMetersPerSecond = 1f;
    private float scale = 1f;
    /// <summary>
    /// These two gate impact sounds. After the first impact they pick the silent bullet-hole prefab
    /// until the bullet is more than 14 m from the recorded spot.
    /// </summary>
    private Vector3 lastPosOfSoundPlayed = Vector3.zero;
    private bool canPlaySoundOnImpactYet = true;
    public AudioSource bulletWizzAudio;
    public GameObject Player;
    public Player_Shoot_secondAttempt ShootersPlayerScript;
    public Player_Camera playerCamScript;
    public Player_ScriptsRef pScripts;
    /// <summary>
    /// Sums DamageToDeal over every player hit so TellDamageDoneToplayers can show one total
    /// tooltip.
    /// </summary>
    int totalDamageDoneToPlayers;
    /// <summary>
    /// Set once a second, different player name is damaged. The tooltip then shows the total
    /// without naming anyone.
    /// </summary>
    bool damagedMultiplePlayers;
    string nameOfLastPlayerDamaged = "None";

    /// <summary>
    /// Cleared on the first raycast hit of a non-dummy bullet, so the bullet camera is redirected
    /// only once.
    /// </summary>
    public bool isCamStillFollowingBullet = true;
    /// <summary>
    /// Its rotation is copied to the camera's hit transform when the bullet first hits something.
    /// </summary>
    public Transform bulletCamTrans;

    //Other
    public GameObject bulletTracer;
    /// <summary>
    /// Scaled every frame in Update to scale × scale × (scale × bulletSpeed), which stretches it
    /// along the flight direction.
    /// </summary>
    [SerializeField]
    GameObject bulletTracerMesh;
    Vector3 bulletTracerTrargetPos;

    //Objexts to spawn
    [SerializeField]
    GameObject BulletHolePrefab;
    [SerializeField]
    GameObject BulletHoleNoSoundPrefab;
    [SerializeField]
    GameObject ImpactFragmentsPrefab;
    [SerializeField]
    GameObject bloodCharacterHitPrefab;

    //Other
    [SerializeField]
    Transform ExitHoleRayCastTrans;
    /// <summary>
    /// Spawned locally and requested through CallCmdMetalHitEffect when a held item is shot.
    /// </summary>
    [SerializeField]
    GameObject metalHitEffectPrefab;


    /// <summary>
    /// Non-server bullets read pScripts here, so it must already be set when the object wakes. The
    /// first FireBullet also runs inside Awake.
    /// </summary>
    void Awake()
    {

        // Copied before scaling so the public damage value is left as configured until FireBullet
        // overwrites it.
        startDamage = damage;

        if (!isServerBullet)
        {
            // Smaller shooters hit softer. For example, pScale 0.5 turns startDamage 80 into 40
            // and forceMultiplier 2 into 1.
            forceMultiplier = forceMultiplier * pScripts.pScale;
            startDamage       = Mathf.RoundToInt(startDamage * pScripts.pScale);
            scale             = pScripts.pScale;
   
   
        }
        else
        {
            scale = 1;
        }

        // Origin for all bulletDist measurements.
        bulletStartPos = this.transform.position;

        // Detached so the tracer can lag behind the stepping bullet. As a result it is not
        // destroyed with the bullet and needs its own Destroy calls.
        bulletTracer.transform.parent = null;

        // Runs the first step immediately. Every later step is queued by FireBullet through
        // Invoke.
        IterateBullet();

        // Only dummy bullets play the whizz, heard linearly up to 21 m, with a randomised volume
        // and a high pitch.
        if (isClientTracerDummy)
        {

            bulletWizzAudio.rolloffMode = AudioRolloffMode.Linear;
            bulletWizzAudio.maxDistance = 21;
            bulletWizzAudio.volume = Random.Range(0.8f, 1f);
            bulletWizzAudio.pitch = Random.Range(1.8f, 2f);

            bulletWizzAudio.Play();
        }
    }


    /// <summary>
    /// Moves the tracer toward the bullet each frame, and destroys the pair once hits are exhausted
    /// and the tracer has caught up.
    /// </summary>
    void Update()
    {
        // At 60 frames per second the tracer moves about 246.49 / 60 ≈ 4.1 m per frame, never
        // overshooting the bullet's position.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, this.transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);

        // Destruction waits until the tracer is within 1.1 m, so the visible tracer reaches the
        // last impact before disappearing.
        if (bulletHitCount >= bulletHitCountMax)
        {
            if (Vector3.Distance(bulletTracer.transform.position, this.transform.position) < 1.1)
            {
                // Called before Destroy so the damage tooltip is shown for this bullet.
                TellDamageDoneToplayers();
                Destroy(this.gameObject);
                Destroy(bulletTracer);

            }
        }

        bulletTracerMesh.transform.localScale = new Vector3(scale, scale, scale * bulletSpeed);

        // Lerp factor 20 × deltaTime eases the tracer's facing toward the bullet's current pitch
        // instead of snapping.
        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, this.transform.rotation, 20f* Time.deltaTime);
    }

    /// <summary>
    /// One simulation step: update damage, cast ahead, apply hit effects by tag, then move or park
    /// the bullet and schedule the next step.
    /// </summary>
    void FireBullet()
    {
        // Measured to the tracer, so damage and drop trail slightly behind the bullet's real
        // travel.
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);

        // Linear falloff, where startDamage / 2 is integer division. For 80: at 100 m, 80 − 100 ×
        // 0.01 × 40 = 40; at 200 m and beyond the clamp holds it at 1.
        damage = Mathf.RoundToInt(Mathf.Clamp(startDamage - (bulletDist * (.01f * (startDamage / 2))), 1f, 1000f));

        // Nudges 0.1 m past the previous hit point so the next raycast does not hit the same
        // surface again.
        if (bulletHasHit && bulletHitCount < bulletHitCountMax)
        {
            this.transform.position = this.transform.position + this.transform.forward * 0.1f;
        }

        if (bulletHasHit)
        {
            // Each impact weakens later steps. For example, 80 becomes 67 on the step after a hit.
            startDamage = Mathf.RoundToInt(startDamage / 1.2f);

            // Uses this step's damage, not the reduced base. Damage 22 gives 22 / 1.2 ≈ 18 < 19,
            // so the bullet stops here.
            if (Mathf.RoundToInt(damage / 1.2f) < minDamageToPassThroughWalls)
            {
                bulletHitCount = bulletHitCountMax;
            }
        }

        bulletHasHit = false;

        //Resolve bulletSnd Issue
        if (bulletHitCount > 0)
        {
            // Re-enables impact sounds once the bullet is more than 14 m from where the sound
            // position was last recorded.
            if (Vector3.Distance(lastPosOfSoundPlayed, this.transform.position) > 14f)
            {
                canPlaySoundOnImpactYet = true;
            }
        }

        posAtStartOfIteration = this.transform.position;


        RaycastHit hit;

        // Casts one full step ahead, 15.7 m with the defaults, against mask.
        if (Physics.Raycast(this.transform.position, this.transform.forward, out hit, bulletIterDist * bulletSpeed, mask))
        {

            // Real bullets dispatch on tag below. Dummies only stop at the hit point in the else
            // branch.
            if (!isClientTracerDummy)
            {
                // Player hit: work out damage with team rules, send it with knockback, record the
                // tally, and leave blood.
                if (!bulletHasHit && hit.collider.tag == "PlayerHitboxes") //Bullet Hits a player
                {
                    // Server bullets skip effects, but the shared tail below still parks them and
                    // counts the hit.
                    if (isServerBullet) { } //No Server Bullet
                    else
                    {

                        Player_Hitboxes playerHitboxesScript = hit.collider.GetComponent<Player_Hitboxes>();

                        Player_ScriptsRef hitPlayersScript = playerHitboxesScript.playerID.GetComponent<Player_ScriptsRef>();

                        bool isSameTeam = false;

                        // Team numbers are compared directly. The result affects both the
                        // friendly-fire check and the CTF tooltip.
                        if (pScripts.playerTeamScript.team1or2 == hitPlayersScript.playerTeamScript.team1or2)
                        {
                            isSameTeam = true;
                        }

                        bool friendlyFire = pScripts.levelSettingsToPlayerScript.friendlyFire;

                        // Falloff damage scaled by the hitbox multiplier. For example, damage 40
                        // with multiplier 2 gives 80.
                        int DamageToDeal = Mathf.RoundToInt(damage * playerHitboxesScript.DamageMultiplier);
                        // Adds to the 1.2 decay on the next step. 80 becomes 56 here, and then 47
                        // after the next step's division.
                        startDamage = Mathf.RoundToInt(startDamage * 0.7f);

                        // With friendly fire off, a teammate takes 0 damage but still gets the
                        // report, the force and the blood.
                        if (!friendlyFire)
                        {
                            if (isSameTeam)
                            {
                                DamageToDeal = 0;
                            }
                        }


                        if (pScripts.levelSettingsToPlayerScript.isCTF)
                        {
                            if (isSameTeam)
                            {
                                pScripts.levelSettingsToPlayerScript.ToolTip("Same Team!", 3f, 1, false);
                            }
                        }

                        string playerHitName = playerHitboxesScript.playerID.transform.name;


                        // Only a headshot dealing over 100 requests CallCmdHeadOff.
                        if (playerHitboxesScript.isHead && DamageToDeal > 100)
                        {
                            ShootersPlayerScript.CallCmdHeadOff(playerHitName, 50f * (this.transform.forward));

                        }

                        // Force is 50 × forward / 3 × forceMultiplier, about 33.3 along forward
                        // with multiplier 2.
                        ShootersPlayerScript.CallCmdTellServerWhoWasShot(Player.name, playerHitName, DamageToDeal, 50f * this.transform.forward / 3 * forceMultiplier);

                        // Pushes the local ragdoll straight away, independent of the network call.
                        hit.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(50f * this.transform.forward, hit.point, ForceMode.Impulse);


                        totalDamageDoneToPlayers += DamageToDeal;
                        // The "None" sentinel skips the first hit, so only a later hit on another
                        // name marks several players as damaged.
                        if (nameOfLastPlayerDamaged != "None" && nameOfLastPlayerDamaged != hitPlayersScript.playerIDScript.playerCustomName)
                        {
                            damagedMultiplePlayers = true;
                        }
                        nameOfLastPlayerDamaged = hitPlayersScript.playerIDScript.playerCustomName;


                        // Above 50 always knocks the player over. From 22 to 50 it does so only
                        // for foot or leg hitboxes. At 21 or less there is no knockdown.
                        if (DamageToDeal > 50) //Powerfully knock them over
                        {
                            ShootersPlayerScript.CallCmdKnockOverPlayerAndApplyForce(playerHitName, 50f * this.transform.forward * forceMultiplier, hit.point);
                        }
                        else if (DamageToDeal > 21) //Bullet will hurt player, then knock them over if shot in legs
                        {
                            if (playerHitboxesScript.isFootL || playerHitboxesScript.isFootR || playerHitboxesScript.isLegLowL || playerHitboxesScript.isLegLowR || playerHitboxesScript.isLegUpL || playerHitboxesScript.isLegUpR)
                            {
                                ShootersPlayerScript.CallCmdKnockOverPlayerAndApplyForce(playerHitName, 50f * this.transform.forward * forceMultiplier, hit.point);
                            }
                        }




                        //spawn some blood 
                        GameObject tempBloodHit = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                        // The decal is always created and networked. The bubble particles are
                        // added only when blood effects are on.
                        if (pScripts.levelSettingsToPlayerScript.bloodEffects)
                        { tempBloodHit.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range(minBloodParticlesToSpawn, maxBloodParticlesToSpawn + 1), bloodPartcleForceMultiplier); }
                        // Parenting makes the decal follow the hit body part, and the
                        // localPosition sent next is relative to it.
                        tempBloodHit.transform.parent = hit.collider.transform; //Set player as parent, it should rotate with player.
                        ShootersPlayerScript.CallCmdCharacterBloodEffect(tempBloodHit.transform.localPosition, hit.normal, hit.collider.transform.name, bloodPrefsIndex);

                        // These are added to the prefab's existing scale and roll, not set as
                        // absolute values.
                        float randomScale = Random.Range(0.03f, 0.032f);
                        float randomRot = Random.Range(-200f, 200f);
                        tempBloodHit.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                        tempBloodHit.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                        // With blood effects off, the local decal is removed, but the network call
                        // has already been made.
                        if (!pScripts.levelSettingsToPlayerScript.bloodEffects)
                        {
                            Destroy(tempBloodHit);
                        }
                    }

                    // Shared hit tail: park at the hit point, mark the step as hit, count it, and
                    // try an exit decal.
                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();

                }

                // Bleeding props get force and blood but no damage.
                if (!bulletHasHit && hit.collider.tag == "BleedsWhenShot")
                {
                    if (isServerBullet) { } //No Server Bullet
                    else
                    {

                        // The force is applied only when the collider has a rigidbody, and it is
                        // then mirrored by name.
                        if (hit.rigidbody != null)
                        {
                            hit.rigidbody.AddForce(this.transform.forward * 50f * forceMultiplier, ForceMode.Impulse);
                            ShootersPlayerScript.CallCmdAddForceByName(hit.collider.name, this.transform.forward * 50f * forceMultiplier);
                        }


                        //spawn some blood 
                        GameObject tempBloodHit = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                        if (pScripts.levelSettingsToPlayerScript.bloodEffects)
                        {tempBloodHit.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range(minBloodParticlesToSpawn, maxBloodParticlesToSpawn + 1), bloodPartcleForceMultiplier);}
                        tempBloodHit.transform.parent = hit.collider.transform; //Set hit object as parent, it should rotate with it.
                        ShootersPlayerScript.CallCmdCharacterBloodEffect(tempBloodHit.transform.localPosition, hit.normal, hit.collider.transform.name, bloodPrefsIndex);

                        float randomScale = Random.Range(0.03f, 0.032f);
                        float randomRot = Random.Range(-200f, 200f);
                        tempBloodHit.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                        tempBloodHit.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                        if (!pScripts.levelSettingsToPlayerScript.bloodEffects)
                        {
                            Destroy(tempBloodHit);
                        }
                    }

                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();
                }

                // A belt grenade explodes when it is hit by an enemy, or by a teammate while
                // friendly fire is on.
                if (!bulletHasHit && hit.collider.CompareTag("BeltGrenade"))
                {
                    if (isServerBullet) { } //No Server Bullet
                    else
                    {

                        // The grenade owner is found from the parent hierarchy of the collider
                        // that was hit.
                        Player_ScriptsRef hitPlayersScript = hit.collider.GetComponentInParent<Player_ScriptsRef>();

                        bool isSameTeam = false;

                        if (pScripts.playerTeamScript.team1or2 == hitPlayersScript.playerTeamScript.team1or2)
                        {
                            isSameTeam = true;
                        }

                        bool friendlyFire = pScripts.levelSettingsToPlayerScript.friendlyFire;

                        if (isSameTeam)
                        {
                            if (friendlyFire)
                            {

                                // Sends the explosion by name and also explodes locally, 0.1 m
                                // above the hit point.
                                pScripts.playerThrowGrenadeScript.CallCmdExplodeBletGrenade(pScripts.playerIDScript.playerCustomName, hitPlayersScript.name);
                                pScripts.playerThrowGrenadeScript.Explode(hit.point + new Vector3(0f, 0.1f, 0f), 0, 1f);
                                pScripts.levelSettingsToPlayerScript.ToolTip("You shot a grenade on " + hit.collider.GetComponentInParent<Player_ID>().playerCustomName + "'s belt!", 3f, 1, true);
                            }
                        }
                        else //not same team
                        {
                            pScripts.playerThrowGrenadeScript.CallCmdExplodeBletGrenade(pScripts.playerIDScript.playerCustomName, hitPlayersScript.name);
                            pScripts.playerThrowGrenadeScript.Explode(hit.point + new Vector3(0f, 0.1f, 0f), 0, 1f);
                            pScripts.levelSettingsToPlayerScript.ToolTip("You shot a grenade on " + hit.collider.GetComponentInParent<Player_ID>().playerCustomName + "'s belt!", 3f, 1, true);
                        }
                    }

                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();
                }

                // Hitting a live rocket requests its mid-air destruction by rocket and owner name.
                if (!bulletHasHit && hit.collider.CompareTag("LiveRocket"))
                {
                    if (isServerBullet) { } //No Server Bullet
                    else
                    {

                        ShootLiveRocketOutOfAir liveRocket = hit.collider.GetComponent<ShootLiveRocketOutOfAir>();
                        pScripts.playerBazookaScript.CallCmdShootLiveRocketOutOfAir(liveRocket.RocketGM.name, liveRocket.pScripts.name);
                    }

                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();
                }

                // Any hit on an AI hitbox kills that AI outright, regardless of damage, both
                // locally and through CallCmdShootAIPlayer.
                if (!bulletHasHit && hit.collider.tag == "AIHitboxes") //Bullet Hits an AI player
                {
                    if (isServerBullet) {} //No Server Bullet
                    else //Not Server Bullet
                    {
                        hit.collider.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(50f * this.transform.forward / 3, 0);
                        ShootersPlayerScript.CallCmdShootAIPlayer(hit.collider.GetComponent<Player_Hitboxes>().playerID.name, 50f * this.transform.forward / 3, 0);
                    }

                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();
                }

                // A coop enemy dies in one hit and raises the kill counter and its text.
                if (!bulletHasHit && hit.collider.tag == "CoopEnemy")
                {
                    if (isServerBullet) { } // no server bullet
                    else
                    {
                        _LevelSettingsToPlayer lvlToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
                        // The networked count is written as the current count plus one, and the
                        // text reads the count back.
                        lvlToPlayerScript.NetworkCOOPEnemiesKilledCount = lvlToPlayerScript.COOPEnemiesKilledCount + 1;
                        lvlToPlayerScript.COOP_EnemiesKilledText.text = lvlToPlayerScript.COOPEnemiesKilledCount.ToString();

                        hit.collider.GetComponentInParent<AI_CoopEnemy>().isDead = true;
                        // Untagging stops later bullets from counting this enemy again during the
                        // 5 s before its object is destroyed.
                        hit.collider.tag = "Untagged";
                        hit.collider.GetComponentInParent<Rigidbody>().AddForce(new Vector3(0, Random.Range(5, 10), 0), ForceMode.Impulse);
                        Destroy(hit.collider.gameObject, 5f);



                    }
                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();
                }

                // A held item is knocked out of its holder's hands. Unlike most branches, no exit
                // hole is attempted.
                if (!bulletHasHit && hit.collider.CompareTag("ShootPlayerItem")) //Bullet Hits an item held by a player
                {
                    if (isServerBullet) { } //No Server Bullet
                    else
                    {
                        // The holder's name comes from the PlayerMovement found in the parent
                        // hierarchy of the collider that was hit.
                        Player.GetComponent<Player_PickupItems>().CallCmdItemShotOutOfHands(hit.collider.GetComponentInParent<PlayerMovement>().gameObject.name, this.transform.forward * 50f * forceMultiplier, hit.point);

                        Instantiate(metalHitEffectPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                        ShootersPlayerScript.CallCmdMetalHitEffect(hit.point, hit.normal);

                    }
                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                }

                // Shooting the ball kicks it with 10 × forward × forceMultiplier and attempts no
                // exit hole.
                if (!bulletHasHit && hit.collider.CompareTag("Ball"))
                {
                    if (isServerBullet) { } //No Server Bullet
                    else
                    {
                        // The ball is addressed by the name of the collider's attached rigidbody.
                        pScripts.playerKickBallScript.CallCmdKickBall(hit.collider.attachedRigidbody.name, this.transform.forward * 10f * forceMultiplier);

                    }
                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                }

                // Breakable building pieces take the current falloff damage, locally and through
                // the generic breakable command.
                if (!bulletHasHit && hit.collider.tag == "BBreakPiece")
                {
                    if (isServerBullet) { } //No Server Bullet
                    else
                    {
                        //BBreakPiece = This building piece can be damaged and eventually destroyed
                        hit.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damage);
                        ShootersPlayerScript.CallCmdBreakableObjectGeneric(hit.collider.name, damage, 0);
                        GameObject tempBulletFrags = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));

                        float randomScale = Random.Range(0.8f, 1.2f);
                        float randomRot = Random.Range(-200f, 200f);

                        // The sound gate chooses between the audible and the silent hole prefab,
                        // and the same choice is sent as the bool.
                        if (canPlaySoundOnImpactYet)
                        {


                            GameObject tempBulletHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                            tempBulletHole.transform.parent = hit.collider.transform;
                            tempBulletHole.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                            tempBulletHole.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                            ShootersPlayerScript.CallCmdBulletHoles(tempBulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);


                        }
                        else
                        {

                            GameObject tempBulletHole = Instantiate(BulletHoleNoSoundPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                            tempBulletHole.transform.parent = hit.collider.transform;
                            tempBulletHole.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                            tempBulletHole.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);
                            ShootersPlayerScript.CallCmdBulletHoles(tempBulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, false);
                        }

                        tempBulletFrags.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                        tempBulletFrags.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                        // Pushes the piece and mirrors the push by collider name.
                        hit.rigidbody.AddForceAtPosition(50f * this.transform.forward * forceMultiplier, hit.point, ForceMode.Impulse);
                        ShootersPlayerScript.CallCmdAddForceByName(hit.collider.gameObject.name, 50f * this.transform.forward * forceMultiplier);

                    }

                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();

                }


                // Trees always get the audible hole prefab, and damage is sent to the
                // Environment_Tree found in the parent hierarchy.
                if (!bulletHasHit && hit.collider.tag == "Tree")
                {

                    if (isServerBullet) {} //No Server Bullet
                    else
                    {
                        GameObject tempBulletHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                        GameObject tempBulletFrags = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));

                        tempBulletHole.transform.parent = hit.collider.transform;
                        ShootersPlayerScript.CallCmdBulletHoles(tempBulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);

                        float randomScale = Random.Range(0.8f, 1.2f);
                        float randomRot = Random.Range(-200f, 200f);

                        tempBulletHole.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                        tempBulletHole.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                        tempBulletFrags.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                        tempBulletFrags.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                        ShootersPlayerScript.CallCmdDamageTree(hit.collider.GetComponentInParent<Environment_Tree>().gameObject.name, damage);
    
                    }

                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();
                }



                // Fallback for every other tag. Weapon and Animal colliders match no branch, so
                // the bullet keeps its full step through them.
                if (!bulletHasHit && hit.collider.tag != "Weapon" && hit.collider.tag != "Animal")
                {
                    //Bullet may hit this and have some effects on it

                    if (hit.collider.tag == "Vehicle")
                    {
                        // Vehicle hits add speed to damage, rounded. For example, damage 40 at 20
                        // m/s sends 40 + 30 = 70.
                        if (isServerBullet) { }
                        else //Not the server bullet
                        {
                            string vehicleName = hit.collider.transform.name;
                            int vehiclespeed = Mathf.RoundToInt(hit.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.5f);
                            ShootersPlayerScript.CallCmdTellServerBiplaneWasShot(vehicleName, Mathf.RoundToInt(damage + vehiclespeed));
                        }
                    }





                    // After any vehicle report, every fallback surface also gets force, a hole and
                    // fragments.
                    if (isServerBullet) {} //No Server Bullet
                    else
                    {
                        
                        // Static surfaces have no rigidbody, so only movable ones are pushed.
                        if (hit.rigidbody != null)
                        {
                            hit.rigidbody.AddForceAtPosition(50f * this.transform.forward * forceMultiplier, hit.point, ForceMode.Impulse);
                            ShootersPlayerScript.CallCmdAddForceByName(hit.collider.gameObject.name, 50f * this.transform.forward * forceMultiplier);

                        }



                        float randomScale = Random.Range(0.8f, 1.2f);
                        float randomRot = Random.Range(-200f, 200f);

                        if (canPlaySoundOnImpactYet)
                        {
                            //hit something like a wall or rock

                            GameObject tempBulletHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                            tempBulletHole.transform.parent = hit.collider.transform; //Set collider as parent 
                            tempBulletHole.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                            tempBulletHole.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);
                            ShootersPlayerScript.CallCmdBulletHoles(tempBulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);
                        }
                        else //bullet hit something without playing another sound
                        {
                            //hit something like a wall or rock

                            GameObject tempBulletHole = Instantiate(BulletHoleNoSoundPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                            tempBulletHole.transform.parent = hit.collider.transform; //Set collider as parent 
                            tempBulletHole.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                            tempBulletHole.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);
                            ShootersPlayerScript.CallCmdBulletHoles(tempBulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, false);
                        }

                        //Bullet effect dirt and inpacts likes explosive
                        GameObject tempBulletFrags = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                        tempBulletFrags.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                        tempBulletFrags.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                    }
                    // Terrain counts as an impact here and then ends the bullet at once instead of
                    // letting it pass through.
                    this.transform.position = hit.point;
                    bulletHasHit = true;
                    bulletHitCount++;
                    RayCastExitHole();

                    if (hit.collider.tag == "Terrain")
                    {
                        bulletHitCount = bulletHitCountMax;
                    }
                }


                // The first hit of a real bullet redirects the player's bullet camera to a spot 2
                // m back along the flight line.
                if (isCamStillFollowingBullet && !isServerBullet) //This bullet hit something
                {
                    // The camera is moved only if it is still targeting a bullet. The flag is
                    // cleared either way.
                    if (playerCamScript.BulletCamTargetTrans != null)
                    {
                        playerCamScript.playersPermBulletCamHitTrans.position = this.transform.position + (-this.transform.forward * 2f);
                        playerCamScript.playersPermBulletCamHitTrans.rotation = bulletCamTrans.rotation;
                        playerCamScript.BulletCamTargetTrans = playerCamScript.playersPermBulletCamHitTrans;
                        playerCamScript.SetBulletCamHit();
                    }
                    isCamStillFollowingBullet = false;
                } 

            }
            else
            {
                // Dummies only stop and count, and Terrain ends them as it does real bullets.
                this.transform.position = hit.point;
                bulletHasHit = true;
                bulletHitCount++;

                if (hit.collider.tag == "Terrain")
                {
                    bulletHitCount = bulletHitCountMax;
                }
            }


        } //END if (Physics.Raycast)



        // Runs on every step while exactly one hit is counted, so the recorded position follows
        // the bullet and sounds stay muted until the next check.
        if (!isClientTracerDummy && bulletHitCount == 1)
        {
            lastPosOfSoundPlayed = this.transform.position;
            canPlaySoundOnImpactYet = false;
        }


        // With no hit, the bullet advances a full step and pitches down by the drop before the
        // next step is queued.
        if (!bulletHasHit)
        {
            bulletTracerTrargetPos = this.transform.position;

            // Translate uses local space, so the step follows the bullet's current pitch.
            this.transform.Translate(0f, 0, bulletIterDist * bulletSpeed);

            // The tilt grows with distance. At 150 of 600 m it adds 0.25 × 1.7 = 0.425° per step.
            this.transform.localEulerAngles += new Vector3((1f * (bulletDist / maxBulletDist)) * bulletDrop, 0, 0);

            // Invoke looks the method up by its name, so renaming IterateBullet silently stops the
            // chain.
            Invoke("IterateBullet", (bulletIterWait / bulletSpeed));
        }
        else //bulletHasHit
        {
            // After a hit, the next delay comes from how far the bullet moved this step relative
            // to bulletSpeed.
            float distFromLastIter = Vector3.Distance(posAtStartOfIteration, this.transform.position);
            Invoke("IterateBullet", (bulletIterWait / bulletSpeed) / (distFromLastIter - bulletSpeed)); 
        }



        // The range check uses the bulletDist from the start of this step, so the bullet can end
        // up to one step past maxBulletDist.
        if (bulletDist > maxBulletDist)
        {
          
            TellDamageDoneToplayers();
            Destroy(this.gameObject);
            Destroy(bulletTracer);
        }
    }

    /// <summary>
    /// The target of every Invoke. It stops the chain once the hit limit is reached.
    /// </summary>
    void IterateBullet()
    {
        if (bulletHitCount < bulletHitCountMax)
        {
            FireBullet();
        }
    }


    /// <summary>
    /// Looks up to 2 m ahead from ExitHoleRayCastTrans for the far side of the surface just hit,
    /// and decorates it.
    /// </summary>
    void RayCastExitHole()
    {
        // Skipped once the limit is reached, so a bullet that has just been stopped leaves no exit
        // mark.
        if (bulletHitCount < bulletHitCountMax)
        {

            RaycastHit hit;

            if (Physics.Raycast(ExitHoleRayCastTrans.position, ExitHoleRayCastTrans.forward, out hit, 2f, mask))
            {

                // Character surfaces get more blood, handled as at the entry hit. Every other
                // surface gets a hole and fragments.
                if (hit.collider.tag == "PlayerHitboxes" || hit.collider.tag == "BleedsWhenShot") //hit a character body mesh. Don't create bullet hole, create more blood
                {
                    //Means this side of character has been shot and we don't need to render exit hole. 
                    //spawn dome more blood 
                    GameObject tempBloodHit = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                    if (pScripts.levelSettingsToPlayerScript.bloodEffects)
                    {tempBloodHit.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range(minBloodParticlesToSpawn, maxBloodParticlesToSpawn + 1), bloodPartcleForceMultiplier);}
                    tempBloodHit.transform.parent = hit.collider.transform; //Set project decal as parent, it should rotate with player skin.
                    ShootersPlayerScript.CallCmdCharacterBloodEffect(tempBloodHit.transform.localPosition, hit.normal, hit.collider.transform.name, bloodPrefsIndex);

                    float randomScale = Random.Range(0.03f, 0.032f);
                    float randomRot = Random.Range(-200f, 200f);
                    tempBloodHit.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                    tempBloodHit.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                    if (!pScripts.levelSettingsToPlayerScript.bloodEffects)
                    {
                        Destroy(tempBloodHit);
                    }
                }
                else
                {
                    // Exit holes always use the audible prefab locally, but send false as the bool
                    // to CallCmdBulletHoles.
                    GameObject tempBulletHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                    GameObject tempBulletHoleDirt = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                    tempBulletHole.transform.parent = hit.collider.transform;
                    ShootersPlayerScript.CallCmdBulletHoles(tempBulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, false);

                    // The same random scale and roll are applied to both the hole and the
                    // fragments.
                    float randomScale = Random.Range(0.8f, 1.2f);
                    float randomRot = Random.Range(-200f, 200f);

                    tempBulletHole.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                    tempBulletHole.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                    tempBulletHoleDirt.transform.localScale += new Vector3(randomScale, randomScale, randomScale);
                    tempBulletHoleDirt.transform.localEulerAngles += new Vector3(0f, 0f, randomRot);

                }
            }
        }

    }


    /// <summary>
    /// Called from both destruction paths. Server bullets and bullets that dealt no player damage
    /// show nothing.
    /// </summary>
    void TellDamageDoneToplayers()
    {
        if (!isServerBullet)
        {
            if (totalDamageDoneToPlayers > 0)
            {
                // The message names the player only when all damage went to one player; otherwise
                // it shows just the total.
                if (damagedMultiplePlayers)
                {
                    pScripts.levelSettingsToPlayerScript.ToolTip(totalDamageDoneToPlayers.ToString() + " damage done to players!", 2.5f, 1, true);
                }
                else
                {
                    pScripts.levelSettingsToPlayerScript.ToolTip(totalDamageDoneToPlayers.ToString() + " damage done to " + nameOfLastPlayerDamaged + "!", 2.5f, 1, true);
                }
            }
        }
    }
}
