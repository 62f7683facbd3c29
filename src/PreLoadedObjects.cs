/*
 * Builds fixed-size pools of scene objects once in Awake and hands out laser blasts from them in
 * round-robin order. Awake spawns 100 bot player instances in a grid, 10 disabled lights, and
 * three separate laser blast pools for the local player, remote dummies and server bots, tagging
 * each blast with its role. UseALazerBlast takes the next blast from the pool chosen by its mode
 * argument, then moves and activates it. It also attaches the next light from a single light pool
 * that all three modes share. The three pool cursors and the light cursor are the only state
 * carried between calls.
 */
using UnityEngine;


public class PreLoadedObjects : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Awake runs, because the server-bot blast setup reads its
    /// nsmBotsScript.
    /// </summary>
    public NetworkSceneMaster netSceneMasterScript;

    public GameObject playerPrefab;
    public int playerSelectorItterator;
    public GameObject[] playersPLO;
    public playerPlugInScript[] playerPLO_PIPScripts;

    public Light[] lightsPLO;
    public Light lightPloPrefab;

    //Effects
    public GameObject[] muzzleFlashsMediumPLO, bulletShellsMediumPLO;

    //Projectiles
    public GameObject bulletLocalPlayerPrefab, bulletsDummyPLO_Prefab;
    public GameObject[] bulletsLocalPlayerPLO;
    public GameObject[] bulletsDummysPLO;
    public GameObject lazerBlastPrefab;
    public GameObject[] lazerBlastsLocalPlayer, lazerBlastsDummys, lazerBlastsServerBots;

    //Items
    public GameObject[] itemDropBazookaPLO, itemDropM4PLO, itemDropAKPLO, itemDropSniperPLO, itemDropCoinPLO;

    //Intergers
    int lazerBlastsServerBotIttorator, lazerBlastsLocalPlayerIttorator, lazerBlastsDummyIttorator, lightIttorator;

    /// <summary>
    /// These sizes are private and fixed here, and each array is allocated at exactly this length,
    /// so a pool hands out its first object again on the call after its last one.
    /// </summary>
    int numOfPlayers = 100, numOfLights = 10, numOfLazerBlastsLocalPlayer = 30, numOfLazerBlastsDummys = 200, numOfLazerBlastsServerBots = 100;

    void Awake()
    {
        // Running in Awake means the pools exist before any Start method or later call asks for a
        // blast.
        PopulateArrays_ConsistantSize();
    }

    void PopulateArrays_ConsistantSize()
    {
        //Character Inits
        playerPLO_PIPScripts = new playerPlugInScript[numOfPlayers];
        playersPLO = new GameObject[numOfPlayers];
        // x and z walk a grid 10 wide: x counts 0 to 9 and then wraps, bumping z. So id 23 lands
        // at (3, 0, 2), and the 100 players fill a 10 by 10 square with y always 0.
        int id = 0, x = 0, y = 0, z = 0;
        // The array is freshly allocated and holds only nulls, so the loop variable is ignored;
        // foreach just runs once per slot, and id does the indexing.
        foreach (GameObject player in playersPLO)
        {
            GameObject newPlayer = Instantiate(playerPrefab, new Vector3(x, 0, z), Quaternion.Euler(Vector3.zero));
            playerPLO_PIPScripts[id] = newPlayer.GetComponent<playerPlugInScript>();
            // Each instance gets a reference back to this component and its slot index, which
            // equals its position in playersPLO.
            playerPLO_PIPScripts[id].ploScript = this;
            playerPLO_PIPScripts[id].isBot = true;
            playerPLO_PIPScripts[id].playerArrayID = id;
            newPlayer.name = "playerPLO" + id;
            playersPLO[id] = newPlayer;
            id++;
            x++;
            if (x == 10)
            {
                x = 0;
                z++;
            }
        }

        //Light Inits
        lightsPLO = new Light[numOfLights];
        id = 0;
        foreach (Light light in lightsPLO)
        {
            Light newLight = Instantiate(lightPloPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
            // Lights start disabled and are switched on only when UseALazerBlast attaches one to a
            // blast.
            newLight.enabled = false;
            lightsPLO[id] = newLight;
            id++;
        }

        //Projectile Inits
        //local player keeps dummys sake so that dummys and local player can have own non conflicting lights
        lazerBlastsDummys = new GameObject[numOfLazerBlastsDummys];
        lazerBlastsLocalPlayer = new GameObject[numOfLazerBlastsLocalPlayer];
        lazerBlastsServerBots = new GameObject[numOfLazerBlastsServerBots];
        id = 0;
        foreach (GameObject blast in lazerBlastsDummys)
        {
            GameObject newProjectile = Instantiate(lazerBlastPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
            // Role flags differ by pool: dummies get isDummy, local-player blasts get neither
            // flag, and server-bot blasts get isServerBot plus the bot script reference.
            newProjectile.GetComponent<ploProjectileLazerBlast>().isDummy = true;
            newProjectile.GetComponent<ploProjectileLazerBlast>().isServerBot = false;
            lazerBlastsDummys[id] = newProjectile;
            id++;
        }
        id = 0;
        foreach (GameObject blast in lazerBlastsLocalPlayer)
        {
            GameObject newProjectile = Instantiate(lazerBlastPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
            newProjectile.GetComponent<ploProjectileLazerBlast>().isDummy = false;
            newProjectile.GetComponent<ploProjectileLazerBlast>().isServerBot = false;
            lazerBlastsLocalPlayer[id] = newProjectile;
            id++;
        }
        id = 0;
        foreach (GameObject blast in lazerBlastsServerBots)
        {
            GameObject newProjectile = Instantiate(lazerBlastPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
            newProjectile.GetComponent<ploProjectileLazerBlast>().isDummy = false;
            newProjectile.GetComponent<ploProjectileLazerBlast>().isServerBot = true;
            newProjectile.GetComponent<ploProjectileLazerBlast>().nsmBotsScript = netSceneMasterScript.nsmBotsScript;
            lazerBlastsServerBots[id] = newProjectile;
            id++;
        }
    }
    
    //Lazer Blasts
    public void UseALazerBlast(Vector3 _pos, Vector3 _rotEular, int _id_0localplayer_1dummy_2serverbot)
    {
        //local player
        if (_id_0localplayer_1dummy_2serverbot == 0)
        {
            // The cursor is checked for wrap before use rather than after the increment. After 30
            // local shots it sits at 30, so the 31st call resets it to 0 and reuses the first
            // blast, whatever that blast is doing.
            if (lazerBlastsLocalPlayerIttorator == lazerBlastsLocalPlayer.Length)
            {
                lazerBlastsLocalPlayerIttorator = 0;
            }
            // One light cursor serves all three modes, so with 10 lights the 11th blast of any
            // mode takes light 0 and reparents it away from the blast it was lighting.
            if (lightIttorator == lightsPLO.Length)
            {
                lightIttorator = 0;
            }
            //set light
            lightsPLO[lightIttorator].shadows = LightShadows.None;
            // Parenting the light before moving the blast makes the light travel with it, and a
            // zero local position centres the light on the blast.
            lightsPLO[lightIttorator].transform.parent = lazerBlastsLocalPlayer[lazerBlastsLocalPlayerIttorator].transform;
            lightsPLO[lightIttorator].transform.localPosition = Vector3.zero;
            lightsPLO[lightIttorator].enabled = true;

            lazerBlastsLocalPlayer[lazerBlastsLocalPlayerIttorator].transform.position = _pos;
            lazerBlastsLocalPlayer[lazerBlastsLocalPlayerIttorator].transform.eulerAngles = _rotEular;
            lazerBlastsLocalPlayer[lazerBlastsLocalPlayerIttorator].SetActive(true);
            // Both cursors advance only after use, which is why the wrap checks come first.
            lazerBlastsLocalPlayerIttorator++;
            lightIttorator++;
        }
        //remote non localplayer
        if (_id_0localplayer_1dummy_2serverbot == 1)
        {
            // Same steps as mode 0, but drawing from the 200-blast dummy pool with its own cursor.
            if (lazerBlastsDummyIttorator == lazerBlastsDummys.Length)
            {
                lazerBlastsDummyIttorator = 0;
            }
            if (lightIttorator == lightsPLO.Length)
            {
                lightIttorator = 0;
            }
            //set light
            lightsPLO[lightIttorator].shadows = LightShadows.None;
            lightsPLO[lightIttorator].transform.parent = lazerBlastsDummys[lazerBlastsDummyIttorator].transform;
            lightsPLO[lightIttorator].transform.localPosition = Vector3.zero;
            lightsPLO[lightIttorator].enabled = true;

            lazerBlastsDummys[lazerBlastsDummyIttorator].transform.position = _pos;
            lazerBlastsDummys[lazerBlastsDummyIttorator].transform.eulerAngles = _rotEular;
            lazerBlastsDummys[lazerBlastsDummyIttorator].SetActive(true);
            lazerBlastsDummyIttorator++;
            lightIttorator++;
        }

        //server bots
        if (_id_0localplayer_1dummy_2serverbot == 2)
        {
            // Server-bot mode draws from the 100-blast pool. A mode value other than 0, 1 or 2
            // matches no branch, and the call does nothing.
            if (lazerBlastsServerBotIttorator == lazerBlastsServerBots.Length)
            {
                lazerBlastsServerBotIttorator = 0;
            }
            if (lightIttorator == lightsPLO.Length)
            {
                lightIttorator = 0;
            }
            //set light
            lightsPLO[lightIttorator].shadows = LightShadows.None;
            lightsPLO[lightIttorator].transform.parent = lazerBlastsServerBots[lazerBlastsServerBotIttorator].transform;
            lightsPLO[lightIttorator].transform.localPosition = Vector3.zero;
            lightsPLO[lightIttorator].enabled = true;

            lazerBlastsServerBots[lazerBlastsServerBotIttorator].transform.position = _pos;
            lazerBlastsServerBots[lazerBlastsServerBotIttorator].transform.eulerAngles = _rotEular;
            lazerBlastsServerBots[lazerBlastsServerBotIttorator].SetActive(true);
            lazerBlastsServerBotIttorator++;
            lightIttorator++;
        }
    }
}
