/*
 * Spawns copies of a platform around this object and keeps giving them new target positions in one
 * of four formation patterns. The server drives the movement, and clients rebuild the same layout
 * from a shared random seed. The server starts either in Start or, when isStarted is off, once a
 * Player-tagged object enters the trigger; after that, SetPlatformTargets repeats on a timer and
 * sends a seed through RpcFormation. Each Formation call reseeds UnityEngine.Random, so the same
 * seed, platform count, formation name and master position give the same targets on every machine.
 * A client that has not started builds its platforms on the first RPC it receives.
 */
using UnityEngine;

using UnityEngine.Networking;

public class ProcedurallyMovePlatformArray : NetworkBehaviour
{
    public GameObject platformPrefab;

    public int numOfPlatforms = 10;

    public Transform[] platformsTrans;
    public ProceduralPlatform[] platformsScript;
    public float platformMoveSpeed = 1f;
    /// <summary>
    /// Interval in seconds for the repeating retarget; 0 turns off both the timer and the
    /// distance-based speed adjustment.
    /// </summary>
    public int setNewTargetsEveryXSeconds;
    public float insideRandSphereRadius = 20, outsideRandSphereRadius = 20;

    /// <summary>
    /// Integer bounds for MoveMaster: x and z are drawn from minus to plus the value, and y from
    /// Ymin to Ymax. With the defaults, Ymin equals Ymax at 200, so y is always 200.
    /// </summary>
    public int masterRandPosX = 200, masterRandPosYmax = 200, masterRandPosYmin = 200, masterRandPosZ = 200;
    public Vector3 randDistMax, randDistMin;
    /// <summary>
    /// The value sent in each RPC is the one drawn on the previous tick.
    /// </summary>
    public int seed = 1;
    public string formaion = "Rand";
    public bool adjustSpeedBasedOnTargetDistFromObj = true, snapToPosTargetOnStart = true;
    /// <summary>
    /// Clients always clear this in Start. Leaving it off in the inspector makes the server wait
    /// for the trigger instead of starting at once.
    /// </summary>
    public bool isStarted = true;

    // Use this for initialization
    void Start ()
    {
        //only server updates
        if (!isServer)
        {
            isStarted = false;
            return;
        }
        if (isStarted)
        {
            SetNumOfPlatforms(numOfPlatforms, formaion, snapToPosTargetOnStart);
            if (setNewTargetsEveryXSeconds != 0)
            {
                // The method is looked up by its name string, so renaming SetPlatformTargets stops
                // the timer without any compile error.
                InvokeRepeating("SetPlatformTargets", setNewTargetsEveryXSeconds, setNewTargetsEveryXSeconds);
            }
        }
    }

    void SetPlatformArray()
    {
        //set plats
        int id = 0;
        foreach (Transform plat in platformsTrans)
        {
            // Each clone is created at the world origin and then moved onto this object, so all
            // platforms begin stacked at the master position before Formation runs.
            GameObject newPlatform = Instantiate(platformPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
            newPlatform.transform.position = this.transform.position;
            platformsTrans[id] = newPlatform.transform;
            platformsScript[id] = newPlatform.GetComponent<ProceduralPlatform>();
            platformsScript[id].platformMoveSpeed = platformMoveSpeed;
            id++;
        }
        // Deactivates the object platformPrefab refers to once all clones exist. Instantiate
        // copies the active state, so clones made from it after this point start inactive.
        platformPrefab.SetActive(false);
    }

    void SetNumOfPlatforms(int _numOfPlatforms, string _formationName, bool _jumpToPos)
    {
        // Line spacing in Formation reads the numOfPlatforms field, not this argument; every
        // caller shown passes that field.
        platformsTrans = new Transform[_numOfPlatforms];
        platformsScript = new ProceduralPlatform[_numOfPlatforms];
        SetPlatformArray();
        Formation(_formationName, _jumpToPos, seed);
    }
    
    /// <summary>
    /// Moves this object to a random spot within the integer bounds. The int overload of
    /// Random.Range excludes its max, so with the defaults x runs from -200 to 199.
    /// </summary>
    void MoveMaster()
    {
        //moves master ctrl
        this.transform.position = new Vector3(Random.Range(-masterRandPosX, masterRandPosX), Random.Range(masterRandPosYmin,masterRandPosYmax), Random.Range(-masterRandPosZ, masterRandPosZ));
    }

    void Formation(string _formationName, bool _jumpToPos, int _seed)
    {
        // Reseeding first makes every draw below depend only on the seed and the order of draws.
        // Because the snap loop draws before the target loop, snapping changes which draws become
        // targets.
        Random.InitState(_seed);
        int id = 0;
        // Formation names are matched exactly. A name matching none of the four branches leaves
        // positions, targets and speeds unchanged.
        if (_formationName == "Line")
        {
            // With 10 platforms this is 2.5. For id 1, 1 / 2.5 rounds to 0, so y is 0; for id 5
            // the bound is 2, so y is 0 or 1; for id 9 it rounds to 4, so y is 0 to 3. The z draw
            // Random.Range(-1, 1) gives -1 or 0.
            float yDifference = numOfPlatforms * 0.25f;

            if (_jumpToPos)
            {
                //snap to targets
                foreach (Transform plat in platformsTrans)
                {
                    // Platform id sits at x = id, so the platforms stand one unit apart along x
                    // from the master.
                    plat.position = this.transform.position + new Vector3(id, Random.Range(0, Mathf.RoundToInt(id / yDifference)), Random.Range(-1, 1));
                    id++;
                }
                id = 0;
            }

            foreach (ProceduralPlatform platScript in platformsScript)
            {
                platScript.targetPos = this.transform.position + new Vector3(id, Random.Range(0, Mathf.RoundToInt(id / yDifference)), Random.Range(-1, 1));
                platScript.isMovingTowardsTarget = true;
                if (adjustSpeedBasedOnTargetDistFromObj && setNewTargetsEveryXSeconds != 0)
                {
                    // Example with base speed 2 and interval 5: a 20-unit gap gives 2 * 4 = 8,
                    // which is clamped down to 20 / 5 = 4. A 4-unit gap gives 1.6, which is below
                    // the min, so the speed becomes 2. Mathf.Clamp tests the min first, so when
                    // the max ends up below the min the result can be either bound.
                    float dist = Vector3.Distance(platScript.transform.position, platScript.targetPos);
                    platScript.platformMoveSpeed = Mathf.Clamp(platformMoveSpeed * (dist / setNewTargetsEveryXSeconds), platformMoveSpeed, dist / setNewTargetsEveryXSeconds);
                }
                else
                {
                    platScript.platformMoveSpeed = platformMoveSpeed;
                }
                id++;
            }
        }
        if (_formationName == "Rand")
        {

            if (_jumpToPos)
            {
                //snap to targets
                foreach (Transform plat in platformsTrans)
                {
                    // Each axis is drawn independently and uniformly between randDistMin and
                    // randDistMax, so targets fill a box offset from the master.
                    plat.position = this.transform.position + new Vector3(Random.Range(randDistMin.x, randDistMax.x), Random.Range(randDistMin.y, randDistMax.y), Random.Range(randDistMin.z, randDistMax.z));
                    id++;
                }
                id = 0;
            }

            foreach (ProceduralPlatform platScript in platformsScript)
            {
                platScript.targetPos = this.transform.position + new Vector3(Random.Range(randDistMin.x, randDistMax.x), Random.Range(randDistMin.y, randDistMax.y), Random.Range(randDistMin.z, randDistMax.z));
                platScript.isMovingTowardsTarget = true;
                if (adjustSpeedBasedOnTargetDistFromObj && setNewTargetsEveryXSeconds != 0)
                {
                    float dist = Vector3.Distance(platScript.transform.position, platScript.targetPos);
                    platScript.platformMoveSpeed = Mathf.Clamp(platformMoveSpeed * (dist / setNewTargetsEveryXSeconds), platformMoveSpeed, dist / setNewTargetsEveryXSeconds);
                }
                else
                {
                    platScript.platformMoveSpeed = platformMoveSpeed;
                }
                id++;
            }
        }
        if (_formationName == "RandInsideSphere")
        {

            if (_jumpToPos)
            {
                //snap to targets
                foreach (Transform plat in platformsTrans)
                {
                    // Targets lie anywhere within insideRandSphereRadius of the master.
                    plat.position = this.transform.position + Random.insideUnitSphere * insideRandSphereRadius;
                    id++;
                }
                id = 0;
            }

            foreach (ProceduralPlatform platScript in platformsScript)
            {
                platScript.targetPos = this.transform.position + Random.insideUnitSphere * insideRandSphereRadius;
                platScript.isMovingTowardsTarget = true;
                if (adjustSpeedBasedOnTargetDistFromObj && setNewTargetsEveryXSeconds != 0)
                {
                    float dist = Vector3.Distance(platScript.transform.position, platScript.targetPos);
                    platScript.platformMoveSpeed = Mathf.Clamp(platformMoveSpeed * (dist / setNewTargetsEveryXSeconds), platformMoveSpeed, dist / setNewTargetsEveryXSeconds);
                }
                else
                {
                    platScript.platformMoveSpeed = platformMoveSpeed;
                }
                id++;
            }
        }
        if (_formationName == "RandOutsideSphere")
        {

            if (_jumpToPos)
            {
                //snap to targets
                foreach (Transform plat in platformsTrans)
                {
                    // onUnitSphere returns a point on the surface, so every target here sits
                    // exactly outsideRandSphereRadius from the master.
                    plat.position = this.transform.position + Random.onUnitSphere * outsideRandSphereRadius;
                    id++;
                }
                id = 0;
            }

            foreach (ProceduralPlatform platScript in platformsScript)
            {
                platScript.targetPos = this.transform.position + Random.onUnitSphere * outsideRandSphereRadius;
                platScript.isMovingTowardsTarget = true;
                if (adjustSpeedBasedOnTargetDistFromObj && setNewTargetsEveryXSeconds != 0)
                {
                    float dist = Vector3.Distance(platScript.transform.position, platScript.targetPos);
                    platScript.platformMoveSpeed = Mathf.Clamp(platformMoveSpeed * (dist / setNewTargetsEveryXSeconds), platformMoveSpeed, dist / setNewTargetsEveryXSeconds);
                }
                else
                {
                    platScript.platformMoveSpeed = platformMoveSpeed;
                }
                id++;
            }
        }
    }

    void SetPlatformTargets()
    {
        if (isStarted)
        {
            // The current seed is sent before the next one is drawn, so clients get the seed
            // picked on the previous tick (1 on the first tick after Start). Random.Range(0, 99)
            // yields 0 to 98.
            RpcFormation(seed);
            //vars
            seed = Random.Range(0, 99);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // Only the server reacts, only before the platforms have started, and only to objects
        // tagged Player.
        if (isServer && !isStarted && col.CompareTag("Player"))
        {
            //start here
            StartPlatforms();
        }
    }

    /// <summary>
    /// Runs with the server's seed. A client that has not started first builds its platforms,
    /// snapping them if snapToPosTargetOnStart is set; every call then retargets without snapping.
    /// </summary>
    [ClientRpc]
    void RpcFormation(int _seed)
    {
        if (!isStarted)
        {
            seed = _seed;
            SetNumOfPlatforms(numOfPlatforms, formaion, snapToPosTargetOnStart);
            isStarted = true;
        }
        //no jump to pos
        Formation(formaion,false, _seed);
    }

    public void StartPlatforms()
    {
        if (!isServer)
        {
            return;
        }
        //pushes to clients who prob dont need any update
        seed = Random.Range(0, 99);
        // Clients that have already started just retarget from this seed; those that have not
        // build their platforms from it.
        RpcFormation(seed);

        if (setNewTargetsEveryXSeconds != 0)
        {
            InvokeRepeating("SetPlatformTargets", setNewTargetsEveryXSeconds, setNewTargetsEveryXSeconds);
        }
    }
}
