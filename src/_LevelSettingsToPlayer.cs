/*
 * Runs one networked level controller per scene. It loads saved player and server settings from
 * PlayerPrefs into the menu widgets, spawns the local player according to the mode flags, and
 * keeps the HUD, escape menu, round timer, CTF score and end-of-game screen in step between host
 * and clients. Eight SyncVars are serialized with one dirty bit each, and their hooks write back
 * through the Network-prefixed setters. Commands and RPCs go through Call wrappers, which run in
 * place on the host and otherwise serialize the arguments. Start wires the UI and schedules the
 * repeating timers, and settings saved by the sliders are re-read on each level change.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using UnityEngine.UI;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System;
using System.Runtime.InteropServices;
using System.Runtime;
public class _LevelSettingsToPlayer : NetworkBehaviour {
    /// <summary>
    /// Located in Start with FindObjectOfType. Used to stop the client or host, to read numPlayers
    /// and to change scene on the server.
    /// </summary>
    public NetManagerPlayerSelector netManager;
    /// <summary>
    /// Sibling component fetched in Start. CmdEmail calls it only when the isDedicatedServer pref
    /// is 1.
    /// </summary>
    private EmailTextComments emailScript;
    /// <summary>
    /// Start hides these three renderers. RayCastForPlayerSpawnPos reads their bounds as the
    /// sampling box for the team0, team1 and team2 keys.
    /// </summary>
    public MeshRenderer spawnBoundsTeam0MeshRend;
    public MeshRenderer spawnBoundsTeam1MeshRend;
    public MeshRenderer spawnBoundsTeam2MeshRend;
    private string server_ip;
    /// <summary>
    /// Created on the first StartBroadcast call, which joins group_address and aims remote_end at
    /// startup_port. OnDestroy closes it. startBrodcastHasRun guards that setup, so the half-second
    /// repeat only sends.
    /// </summary>
    private UdpClient udp_client;
    private IPEndPoint remote_end;
    private bool startBrodcastHasRun;
    private int server_port = 5000;
    private int startup_port = 5100;
    private IPAddress group_address = IPAddress.Parse("224.0.0.224");
    private bool clientStartHasRun;
    /// <summary>
    /// isDevMode and isAdmin are flipped together in Update by holding 7, 8 and 9 and pressing 0.
    /// isAdmin is read by LoadLevelLobby.
    /// </summary>
    public bool isDevMode;
    public bool isAdmin;
    public Transform[] spawnPointsTeam0;
    public Transform[] spawnPointsTeam1;
    public Transform[] spawnPointsTeam2;
    public Transform spawnPointBiplane1;
    public Transform spawnPointBiplane2;
    public Transform[] spawnPointTreeSeeds;
    public Camera SceneCamera;
    public GameObject JeepPrefab;
    public GameObject OstrichPrefab;
    public GameObject biplanePrefab;
    public GameObject parachutePrefab;
    public GameObject aviatorPrefab;
    public GameObject cloudPrefab;
    private int numOfClouds;
    private int maxNumOfClouds = 6;
    public GameObject ParaCratePrefab;
    /// <summary>
    /// Counts crates requested by ParaCratepawner and is compared against maxNumOfParaCrate. It is
    /// only ever incremented here.
    /// </summary>
    private int numOfParaCrate;
    private int maxNumOfParaCrate = 20;
    [HideInInspector]
    public Button spawnButtonDM;
    //Levels
    public bool isLobby;
    /// <summary>
    /// Mode flags for the scene. Start tests each one in its own if, so the lobby, DM, CoOp and CTF
    /// branches run independently. Each branch decides friendly fire, the team and whether the
    /// local player is added.
    /// </summary>
    public bool isDM;
    public bool isTeamDM;
    public bool isCTF;
    public bool isCoOp;
    //
    [SyncVar]
    public string gameMode = "";

    //Turn These On For Lobby**************
    public bool isSpawningBiplanes;
    public bool isSpawningClounds;
    public bool isSpawningParaCrates;
    public bool isSpawningTrees;
    /// <summary>
    /// Crate spawn box and delay range. They go through the integer Random.Range, whose upper bound
    /// is exclusive. With X from -10 to 10, a crate lands on a whole X from -10 to 9, and the
    /// default delay is 10 to 14 seconds.
    /// </summary>
    public int paraCrateXmin = -10;
    public int paraCrateXmax = 10;
    public int paraCrateYmin = 10;
    public int paraCrateYmax = 15;
    public int paraCrateZmin = -10;
    public int paraCrateZmax = 10;
    public int paraCratetSpawnTimeMin = 10;
    public int paraCratetSpawnTimeMax = 15;
    /// <summary>
    /// Cap on live Biplane objects, checked by ShouldServerRespawnAnotherAirplane before every
    /// spawn.
    /// </summary>
    public int MaxNumOfBiplanes = 2;
    /// <summary>
    /// Which spawn point the alternating branch used last. Any value other than 1, including the
    /// initial 0, makes the next alternating spawn use point 1.
    /// </summary>
    private int biplaneLastSpawn1or2;
    //************************


    [SyncVar(hook = "flagCapsToWinSV")]
    public int flagCapsToWin;
    /// <summary>
    /// True while the escape menu should be shown. Escape toggles it, holding Tab forces it, and
    /// the lobby name prompt and name entry set it.
    /// </summary>
    [HideInInspector]
    public bool escapePressed;
    [HideInInspector]
    public GameObject CanvasEscapeMenu;
    [HideInInspector]
    public Text ammoText;
    [HideInInspector]
    public Text ammoInClipText;
    public GameObject AmmoHudSet;
    [HideInInspector]
    public GameObject CoinHudSet;
    [HideInInspector]
    public Text CoinText;
    public GameObject TreeSeedHudSet;
    public Text TreeSeedText;
    public Text GrenadeText;
    public GameObject GrenadeHudSet;
    [HideInInspector]
    public Text serverIpText;
    [HideInInspector]
    public GameObject localPlayer;
    [HideInInspector]
    public Slider playerMouseSensitivity;
    [HideInInspector]
    public Slider biplaneMouseSensitivity;
    public Slider audioVolumeSlider;
    [HideInInspector]
    public Text playerMouseText;
    [HideInInspector]
    public Text biplaneMouseText;
    /// <summary>
    /// Local team: 1 is Green and 2 is Red, matching the score hook messages. Lobby and DM pick 1
    /// or 2 at random, CoOp forces 1, and CTF sets it from the team buttons.
    /// </summary>
    [HideInInspector]
    public int team1or2;
    [HideInInspector]
    public GameObject GreenTeamButton;
    [HideInInspector]
    public GameObject RedTeamButton;
    [HideInInspector]
    public GameObject PlayerHUD;
    [HideInInspector]
    public GameObject CtfHUD;
    [HideInInspector]
    public Text playerListGreenText;
    [HideInInspector]
    public Text playerListRedText;
    [HideInInspector]
    public int kills;
    [HideInInspector]
    public Text killsText;

    /// <summary>
    /// CTF scores, on dirty bit 4 for team 1 and bit 8 for team 2. Their hooks refresh the score
    /// text and play the win or loss sound for the local team.
    /// </summary>
    [SyncVar(hook = "OnTeam1Score")]
    public int CTF_SCORE_TEAM1;
    [SyncVar(hook = "OnTeam2Score")]
    [HideInInspector]
    public int CTF_SCORE_TEAM2;
    [HideInInspector]
    private Text team1ScoreText;
    [HideInInspector]
    private Text team2ScoreText;
    /// <summary>
    /// Round length in minutes. Update ends the round when Time.time - startTime reaches
    /// serverRoundTime * 60, so 10 gives 600 seconds. The 99 default holds until prefs are read on
    /// the server.
    /// </summary>
    [HideInInspector]
    public float serverRoundTime = 99f;
    [HideInInspector]
    private Text roundTimeText;
    /// <summary>
    /// minutesRemaining and secondsCounter are the clock that RoundTimer displays.
    /// SetServerSettingsFromPlayerPrefs sets minutesRemaining to the rounded round time minus one.
    /// Clients that join late get both values from RpcSyncHUDServerSettingsForNewClients.
    /// </summary>
    [HideInInspector]
    public int minutesRemaining = 99;
    [HideInInspector]
    public int secondsCounter = 60;
    [HideInInspector]
    private bool isGameEnding;
    [HideInInspector]
    public Text causeOfDeathText;
    [HideInInspector]
    public Text respawnCountdownText;
    [HideInInspector]
    public bool isFirstTimeSpawning = true;
    [HideInInspector]
    public Text healthText;
    [HideInInspector]
    public Text reloadingText;
    [HideInInspector]
    public Text latencyText;
    [HideInInspector]
    public Text fpsText;
    [HideInInspector]
    public GameObject CanvasDM;
    [HideInInspector]
    public GameObject CanvasCOOP;
    [HideInInspector]
    public Text COOP_EnemiesKilledText;
    /// <summary>
    /// Capture limit that CTFChangeScore compares against, read from the serverFlagCapLimit pref.
    /// It is separate from the synced flagCapsToWin shown in the HUD.
    /// </summary>
    [HideInInspector]
    public int serverFlagCaptureLimit = 99;
    [HideInInspector]
    public string serverGameMode = "";
    /// <summary>
    /// Written only by RpcSyncHUDServerSettingsForNewClients on clients.
    /// </summary>
    [HideInInspector]
    public int CTF_CAPSTOWIN = 3;
    /// <summary>
    /// DelayCapPoint clears this for five seconds after each accepted capture, so a second capture
    /// in that window adds no points.
    /// </summary>
    [HideInInspector]
    private bool canScoreAgain = true;
    [HideInInspector]
    public bool SpawnPlayerWhenThisObejctIsNullBool;
    [HideInInspector]
    public GameObject SpawnPlayerWhenThisObejctIsNull;
    [HideInInspector]
    public GameObject CanvasDebug;
    public GameObject CanvasToolTip;
    public Text toolTipText;
    public Text ServerRestartText;
    [HideInInspector]
    public Text DebugText1;
    [HideInInspector]
    public Text DebugText2;
    [HideInInspector]
    public Text DebugText3;
    [HideInInspector]
    public Text DebugText4;
    /// <summary>
    /// Synced CoOp kill count on dirty bit 16. Its hook writes the count text.
    /// </summary>
    [SyncVar(hook = "OnCOOPEnemiesKilledCountChange")]
    public int COOPEnemiesKilledCount;
    /// <summary>
    /// Set in Start. The server measures the elapsed round time from this point.
    /// </summary>
    private float startTime;
    /// <summary>
    /// Exponentially smoothed frame time, used for the FPS readout in EscapeMenu.
    /// </summary>
    private float deltaTime;
    public bool isFirstTimeLoading;
    public InputField inputFieldPlayerName;
    public Toggle toggleBloodEffects;
    public Button buttonFirstTimeLoadOk;
    public Toggle toggleToolTips;
    public Text pingText;
    public NetworkClient nClient;
    public Button exitToMenuButton;
    public GameObject serverSettingsButtonSet;
    public Text serverIPText;
    public Button buttonLoadLobby;
    public Button buttonLoadDesertTownCTF;
    public Text textflagCapsToWin;
    public Text textRoundTime;
    public Slider sliderRoundTime;
    public Slider sliderFlagCapsToWin;
    public Toggle toggleFriedlyFire;
    /// <summary>
    /// Set by the level-load methods after they request a scene change, so a repeated request on
    /// this instance does nothing.
    /// </summary>
    private bool isLoadingLevel;
    public ParticleSystem particleSysGenImpact;
    public GameObject canvasEndGame;
    public GameObject endGameGreenWinsText;
    public GameObject endGameRedWinsText;
    public GameObject endGameTieText;
    public Text flagsToWinText;
    public Text playerListTextPrefab;
    /// <summary>
    /// Synced display name on dirty bit 32. The lobby treats the default "Player", as well as
    /// "Player Name" and an empty name, as not chosen yet.
    /// </summary>
    [SyncVar(hook = "playerNameSV")]
    public string playerName = "Player";
    public bool bloodEffects = true;
    /// <summary>
    /// Synced friendly-fire flag on dirty bit 64. The server sets it from the toggle and prefs;
    /// lobby and DM force it on and CoOp forces it off.
    /// </summary>
    [SyncVar(hook = "friendlyFireSV")]
    public bool friendlyFire = true;

    // Use this for initialization
    void Start() {
        // Every GameObject.Find lookup in Start runs before the SetActive(false) calls further
        // down, because Find returns only active objects. Moving those lookups after the hiding
        // would leave the fields null. Server prefs load first, then client prefs, then the mode
        // branches.
        ServerRestartText.text = "";

        netManager = FindObjectOfType<NetManagerPlayerSelector>();
        emailScript = GetComponent<EmailTextComments>();

        spawnBoundsTeam0MeshRend.enabled = false;
        spawnBoundsTeam1MeshRend.enabled = false;
        spawnBoundsTeam2MeshRend.enabled = false;

        //in editor, on 3rd machine with neither server nor client, nClient is null
        //NullReferenceException: Object reference not set to an instance of an object 
        nClient = FindObjectOfType<NetManagerPlayerSelector>().client;

        // Listeners are attached before the prefs are applied. Setting a slider or toggle below to
        // a different value therefore also runs its handler, which saves the same pref again.
        inputFieldPlayerName.onEndEdit.AddListener(OnInputFieldPlayerNameChange);
        buttonFirstTimeLoadOk.onClick.AddListener(OnButtonOk);
        exitToMenuButton.onClick.AddListener(OnExitToMenuClick);

        sliderRoundTime.onValueChanged.AddListener(OnSliderRoundTimeChanged);
        sliderFlagCapsToWin.onValueChanged.AddListener(OnSliderFlagCaptureLimitChange);

        buttonLoadLobby.onClick.AddListener(LoadLevelLobby);
        buttonLoadDesertTownCTF.onClick.AddListener(LoadLevelDesertTownCTF);
        toggleBloodEffects.onValueChanged.AddListener(OnToggleBloodEffectsChange);
        toggleToolTips.onValueChanged.AddListener(OnToggleToolTipChange);

        audioVolumeSlider.onValueChanged.AddListener(OnAudioVolumeSliderChanged);
        toggleFriedlyFire.onValueChanged.AddListener(OnToggleFriedlyFireChanged);

        // Server only. Each setting is read from its pref when present; otherwise the current
        // widget value is saved as the pref so later level loads find it. Friendly fire defaults
        // to on (1) when no pref exists.
        if (isServer) {
            if (PlayerPrefs.HasKey("serverFlagCapLimit")) {
                // On a host, setting the Network property also runs flagCapsToWinSV, which
                // rewrites the "Flags To Win" label.
                NetworkflagCapsToWin = PlayerPrefs.GetInt("serverFlagCapLimit");
                sliderFlagCapsToWin.value = PlayerPrefs.GetInt("serverFlagCapLimit");
                textflagCapsToWin.text = ("Flag Capture Limit: " + PlayerPrefs.GetInt("serverFlagCapLimit").ToString());
                flagsToWinText.text = (flagCapsToWin.ToString() + " Flags To Win");
            } else {
                PlayerPrefs.SetInt("serverFlagCapLimit", Mathf.RoundToInt(sliderFlagCapsToWin.value));
                textflagCapsToWin.text = ("Flag Capture Limit: " + Mathf.RoundToInt(sliderFlagCapsToWin.value).ToString());
                flagsToWinText.text = (flagCapsToWin.ToString() + " Flags To Win");
            }
            if (PlayerPrefs.HasKey("serverRoundTime")) {
                serverRoundTime = PlayerPrefs.GetFloat("serverRoundTime");
                sliderRoundTime.value = (PlayerPrefs.GetFloat("serverRoundTime"));
                textRoundTime.text = ("Round Time: " + PlayerPrefs.GetFloat("serverRoundTime").ToString() + " Minutes");
            } else {
                PlayerPrefs.SetFloat("serverRoundTime", sliderRoundTime.value);
                textRoundTime.text = ("Round Time: " + sliderRoundTime.value.ToString() + " Minutes");
            }

            if (PlayerPrefs.HasKey("FriendlyFire_0off_1on")) {
                if (PlayerPrefs.GetInt("FriendlyFire_0off_1on") == 1) {
                    toggleFriedlyFire.isOn = true;
                    NetworkfriendlyFire = true;
                }
                if (PlayerPrefs.GetInt("FriendlyFire_0off_1on") == 0) {
                    toggleFriedlyFire.isOn = false;
                    NetworkfriendlyFire = false;
                }
            } else {
                PlayerPrefs.SetInt("FriendlyFire_0off_1on", 1);
                toggleFriedlyFire.isOn = true;
                NetworkfriendlyFire = true;
            }
        }

        //tool tips
        if (PlayerPrefs.HasKey("ToolTip")) {
            // The tooltip canvas is shown for a stored value of 1 and hidden for any other value.
            // A missing key is created as 1.
            if (PlayerPrefs.GetInt("ToolTip") == 1) {
                CanvasToolTip.SetActive(true);
            }
            if (PlayerPrefs.GetInt("ToolTip") != 1) {
                CanvasToolTip.SetActive(false);
            }
        } else {
            PlayerPrefs.SetInt("ToolTip", 1);
            CanvasToolTip.SetActive(true);
        }
        //player name
        if (PlayerPrefs.HasKey("Player Name")) {
            // A saved name is pushed into the synced playerName and into the input field's text.
            // CmdChangePlayerName is sent only if a local player object is already known.
            NetworkplayerName = PlayerPrefs.GetString("Player Name");
            inputFieldPlayerName.GetComponentInChildren<Text>().text = (PlayerPrefs.GetString("Player Name"));
            inputFieldPlayerName.GetComponentInChildren<Text>().fontSize = 14;
            if (localPlayer != null) {
                CallCmdChangePlayerName(playerName, localPlayer.name);
            }
        } else {
            PlayerPrefs.SetString("Player Name", playerName);
        }
        //blood effects
        if (PlayerPrefs.HasKey("BloodEffects_0off_1on")) {
            // Blood effects: a stored 1 turns them on, any other stored value turns them off, and
            // a missing key is written as 1.
            if (PlayerPrefs.GetInt("BloodEffects_0off_1on") == 1) {
                toggleBloodEffects.isOn = true;
                bloodEffects = true;
            }
            if (PlayerPrefs.GetInt("BloodEffects_0off_1on") != 1) {
                toggleBloodEffects.isOn = false;
                bloodEffects = false;
            }
        } else {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 1);
            toggleBloodEffects.isOn = true;
            bloodEffects = true;
        }

        startTime = Time.time;
        CanvasDebug = GameObject.Find("CanvasDebug");
        latencyText = GameObject.Find("Ping Text").GetComponent<Text>();
        fpsText = GameObject.Find("Text FPS").GetComponent<Text>();
        CoinHudSet = GameObject.Find("Coin set");
        CoinText = GameObject.Find("Coin Text").GetComponent<Text>();
        TreeSeedHudSet = GameObject.Find("TreeSeed set");
        TreeSeedText = GameObject.Find("TreeSeed Text").GetComponent<Text>();
        CanvasDM = GameObject.Find("CanvasDM");
        CanvasCOOP = GameObject.Find("CanvasCOOP");
        COOP_EnemiesKilledText = GameObject.Find("Text COOPEnemiesKilledCount").GetComponent<Text>();

        spawnButtonDM = GameObject.Find("Button SpawnDM").GetComponent<Button>();
        reloadingText = GameObject.Find("Reloading Text").GetComponent<Text>();
        healthText = GameObject.Find("Health Text").GetComponent<Text>();
        respawnCountdownText = GameObject.Find("Reloading Text").GetComponent<Text>();
        causeOfDeathText = GameObject.Find("CaseOfDeath Text").GetComponent<Text>();
        CtfHUD = GameObject.Find("CanvasCTF");
        playerListGreenText = GameObject.Find("Player List Green Text").GetComponent<Text>();
        playerListRedText = GameObject.Find("Player List Red Text").GetComponent<Text>();
        PlayerHUD = GameObject.Find("CanvasHUD");
        GreenTeamButton = GameObject.Find("Green Team");
        RedTeamButton = GameObject.Find("Red Team");
        GrenadeHudSet = GameObject.Find("Grenade HUD Set");
        ammoText = GameObject.Find("Ammo Text").GetComponent<Text>();
        ammoInClipText = GameObject.Find("Clips Text").GetComponent<Text>();
        AmmoHudSet.SetActive(false);
        biplaneMouseText = GameObject.Find("Text biplane mouse").GetComponent<Text>();
        playerMouseText = GameObject.Find("Text player mouse").GetComponent<Text>();
        killsText = GameObject.Find("Kills Text").GetComponent<Text>();
        CanvasEscapeMenu = GameObject.Find("CanvasEscapeMenu");
        playerMouseSensitivity = GameObject.Find("Slider player sens").GetComponent<Slider>();
        biplaneMouseSensitivity = GameObject.Find("Slider biplane sens").GetComponent<Slider>();
        playerMouseSensitivity.onValueChanged.AddListener(OnPlayerMouseSliderChanged);
        biplaneMouseSensitivity.onValueChanged.AddListener(OnBiplaneMouseSliderChanged);
        // Mouse sensitivities are applied only when a pref exists. Volume also writes a default of
        // 1 when the pref is missing. Setting a slider's value triggers its listener, which saves
        // the value back.
        if (PlayerPrefs.HasKey("biplaneMouseSensitivity")) {
            biplaneMouseSensitivity.value = PlayerPrefs.GetFloat("biplaneMouseSensitivity");
            biplaneMouseText.text = ("Biplane Mouse Sensitivity " + PlayerPrefs.GetFloat("biplaneMouseSensitivity").ToString("F2"));
        }
        if (PlayerPrefs.HasKey("AudioVolume")) {
            audioVolumeSlider.value = PlayerPrefs.GetFloat("AudioVolume");
            AudioListener.volume = PlayerPrefs.GetFloat("AudioVolume");
        } else {
            PlayerPrefs.SetFloat("AudioVolume", 1f);
            audioVolumeSlider.value = 1f;
        }
        if (PlayerPrefs.HasKey("playerMouseSensitivity")) {
            playerMouseSensitivity.value = PlayerPrefs.GetFloat("playerMouseSensitivity");
            playerMouseText.text = ("Player Mouse Sensitivity " + PlayerPrefs.GetFloat("playerMouseSensitivity").ToString("F2"));
        }
        //isFirstTimeSpawning
        if (PlayerPrefs.HasKey("isFirstTimeSpawning")) {
            // A stored value other than 1 leaves isFirstTimeSpawning at its initial true.
            if (PlayerPrefs.GetInt("isFirstTimeSpawning") == 1) {
                isFirstTimeSpawning = true;
            }
        }
        //isFirstTimeLoading
        if (PlayerPrefs.HasKey("isFirstTimeLoading")) {
            if (PlayerPrefs.GetInt("isFirstTimeLoading") == 1) {
                isFirstTimeLoading = true;
            }
            // When the key exists, SetIsFirstTimeLoadingFalse clears isFirstTimeLoading one second
            // later, whatever the stored value was.
            Invoke("SetIsFirstTimeLoadingFalse", 1f);
        }
        GrenadeHudSet.SetActive(false);

        // The biplane respawn check runs every 5 seconds on the server, starting after 5 seconds.
        if (isServer && isSpawningBiplanes) {
            InvokeRepeating("ShouldServerRespawnAnotherAirplane", 5f, 5);
        }

        GreenTeamButton.GetComponent<Button>().onClick.AddListener(SpawnPlayerGreen);
        RedTeamButton.GetComponent<Button>().onClick.AddListener(SpawnPlayerRed);

        PlayerHUD.GetComponent<Canvas>().enabled = false;

        // Team lists refresh every 0.2 seconds until a team button cancels this repeat.
        InvokeRepeating("UpdatePlayerLists", 0.2f, 0.2f);
        roundTimeText = GameObject.Find("Text RoundTime").GetComponent<Text>();
        team1ScoreText = GameObject.Find("Text Team1").GetComponent<Text>();
        team2ScoreText = GameObject.Find("Text Team2").GetComponent<Text>();
        // Reads the server prefs after the widgets above are set. On clients it does nothing.
        SetServerSettingsFromPlayerPrefs();

        InvokeRepeating("RoundTimer", 1.0f, 1.0f);
        roundTimeText.text = ("");

        // The HUD canvas component is re-enabled here, but the whole HUD object is deactivated
        // just below. It becomes visible when a later SetActive(true) runs, for example in
        // SpawnPlayerDM or in DisplayEscapeMenu(false) in CTF.
        PlayerHUD.GetComponent<Canvas>().enabled = true;

        PlayerHUD.SetActive(false);
        GrenadeHudSet.SetActive(false);
        CanvasEscapeMenu.SetActive(false);
        CtfHUD.SetActive(false);
        CanvasDM.SetActive(false);
        CanvasDebug.SetActive(false);
        CanvasCOOP.SetActive(false);
        canvasEndGame.SetActive(false);
        endGameGreenWinsText.SetActive(false);
        endGameRedWinsText.SetActive(false);
        endGameTieText.SetActive(false);

        // The server-settings buttons are shown on the server. The dev-mode key combination in
        // Update can also show them on an admin client.
        if (isServer) {
            serverSettingsButtonSet.SetActive(true);
        }
        if (!isServer) {
            serverSettingsButtonSet.SetActive(false);
        }

        // ParaCratepawner reschedules itself, so this one call starts the crate loop.
        if (isSpawningParaCrates && isServer) {
            CallParaCratepawner();
        }


        // Each spawn point that is set gets an initial biplane through CallCmdSpawnBiplane, which
        // on the host spawns directly.
        if (isSpawningBiplanes) {
            if (spawnPointBiplane1 != null) {
                CallCmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
            }
            if (spawnPointBiplane2 != null) {
                CallCmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
            }
        }

        if (isLobby) {
            //allow friendly fire on lobby 
            if (isServer) {
                NetworkfriendlyFire = true;
            }

            // Integer Random.Range excludes the upper bound, so Range(1, 3) yields 1 or 2.
            team1or2 = UnityEngine.Random.Range(1, 3);
            if (team1or2 == 3) {
                Debug.LogError("team 3 selected");
            }

            // The scene camera and its listener are turned off before the player is added, so the
            // player's own camera takes over. The player is added only when the client scene is
            // ready and the isDedicatedServer pref is 0; a missing key also reads as 0.
            SceneCamera.GetComponent<AudioListener>().enabled = false;
            SceneCamera.enabled = false;
            if (ClientScene.ready && (PlayerPrefs.GetInt("isDedicatedServer") == 0)) {
                ClientScene.AddPlayer(ClientScene.readyConnection, 0);
            }

            // An unchosen name opens the escape menu with an enlarged, focused name field.
            // OnInputFieldPlayerNameChange restores the scale and closes the menu when editing
            // ends.
            if (playerName == "Player" || playerName == "Player Name" || playerName == "") {
                escapePressed = true;
                DisplayEscapeMenu(escapePressed);
                inputFieldPlayerName.GetComponent<RectTransform>().localScale = new Vector3(2.5f, 2.5f, 2.5f);
                inputFieldPlayerName.ActivateInputField();
            }

            //override the round time on the lobby
            if (isServer) {
                serverRoundTime = 60f;//1 minute
            }
        }

        if (isDM) {
            if (isServer) {
                NetworkfriendlyFire = true;
            }

            team1or2 = UnityEngine.Random.Range(1, 3);
            if (team1or2 == 3) {
                Debug.LogError("team 3 selected");
            }

            if (ClientScene.ready && (PlayerPrefs.GetInt("isDedicatedServer") == 0)) {
                ClientScene.AddPlayer(ClientScene.readyConnection, 0);
            }
        }

        // CoOp shows its kill counter, turns friendly fire off on the server and puts the local
        // player on team 1.
        if (isCoOp) {
            CanvasCOOP.SetActive(true);
            if (isServer) {
                NetworkfriendlyFire = false;
            }

            team1or2 = 1;
            if (ClientScene.ready && (PlayerPrefs.GetInt("isDedicatedServer") == 0)) {
                ClientScene.AddPlayer(ClientScene.readyConnection, 0);
            }
        }


        // CTF finds both flag bases by object name and shows the team lists with an unlocked
        // cursor so a team button can be clicked. The player is added later, by SpawnPlayerGreen
        // or SpawnPlayerRed.
        if (isCTF) {
            flagBaseTeam1Script = GameObject.Find("FlagBaseTeam1_Prefab").GetComponent<Flag_Base_Team1>();
            flagBaseTeam2Script = GameObject.Find("FlagBaseTeam2_Prefab").GetComponent<Flag_Base_Team2>();

            playerListGreenText.enabled = true;
            playerListRedText.enabled = true;
            CtfHUD.SetActive(true);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        //cloud spawner
        if (isSpawningClounds && QualitySettings.GetQualityLevel() > 1) {
            Instantiate(cloudPrefab, Vector3.zero, Quaternion.identity);
        }



        // startTime is reset here, after all setup, so the round clock starts from the end of
        // Start.
        startTime = Time.time;
        if (isServer) {
            // The server announces itself on the LAN every half second and checks for dropped
            // players every ten seconds.
            InvokeRepeating("StartBroadcast", 0.5f, 0.5f);
        }

        if (isServer) {
            InvokeRepeating("ServerCheckForDroppedPlayers", 10f, 10f);
        }

        // CheckFPSoptimise runs on every instance, every ten seconds.
        InvokeRepeating("CheckFPSoptimise", 10f, 10f);


        //two scripts -restartters that are on the server and the clients --- i couldn't get isdedicatedserver working on other machines
        if (isServer && PlayerPrefs.GetInt("isDedicatedServer") == 1) {
            InvokeRepeating("RestartServerCheckMemUseage", 5f, 5f);
        }

        // The client memory check runs when the RestartClientCheckMemUseage pref is 0, which
        // includes a missing key.
        if (PlayerPrefs.GetInt("RestartClientCheckMemUseage") == 0) {
            InvokeRepeating("RestartClientCheckMemUseage", 5f, 5f);
        }
    }
    //use these limit the rate at which messges are sent "if (Mathf.Abs (Time.time - lastMessageSentTime) > 1.0 / maxMessagesSentEachSec) {""
    void UpdateCap() {
        // Frame gate. If less than updateCap (0.01 s) has passed since the last accepted frame, it
        // sets updateCapIsDelaying and leaves the timestamps alone. Otherwise it records the gap
        // in timeSinceLastUpdate and moves timeOfLastUpdate forward. At 60 fps (about 0.0167 s a
        // frame) every frame passes; at 200 fps (0.005 s) every other frame is flagged.
        if (Time.time - timeOfLastUpdate < updateCap) {
            updateCapIsDelaying = true;
            return;
        } else {
            timeSinceLastUpdate = Time.time - timeOfLastUpdate;
            updateCapIsDelaying = false;
            timeOfLastUpdate = Time.time;
        }
    }
    private float updateCap = 0.01f;
    public bool updateCapIsDelaying = false;

    /// <summary>
    /// Per frame, the frame gate and send-rate gate run first, so the public updateCapIsDelaying
    /// and canSendNetUpdate fields hold this frame's values. Keys are handled next, then the
    /// server's round-end check, and EscapeMenu last.
    /// </summary>
    void Update()
    {
        UpdateCap();

        // canSendNetUpdate is true at most once per 1 / maxNetUpdatesSentEachSec seconds; see
        // LimitMaxUpdatesSentPerSecond.
        canSendNetUpdate = LimitMaxUpdatesSentPerSecond();

        // Holding Tab shows the menu and releasing Tab hides it, regardless of the Escape toggle
        // state.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            escapePressed = true;
            DisplayEscapeMenu(true);
        }
        if (Input.GetKeyUp(KeyCode.Tab)) {
            escapePressed = false;
            DisplayEscapeMenu(false);
        }

        // Key 6 starts one pass of the connection check. CheckNextPlayerForConn does nothing off
        // the server.
        if (Input.GetKeyDown(KeyCode.Alpha6)) {
            CheckNextPlayerForConn();
        }

        // Holding 7, 8 and 9 and then pressing 0 toggles dev mode and sets isAdmin to match. On a
        // non-server client with a local player, turning it on also enables that player's admin
        // buttons.
        if (Input.GetKey(KeyCode.Alpha7) && Input.GetKey(KeyCode.Alpha8) && Input.GetKey(KeyCode.Alpha9)) {
            if (Input.GetKeyDown(KeyCode.Alpha0)) {
                isDevMode = !isDevMode;
                isAdmin = isDevMode;
                if (isServer || isAdmin) {
                    serverSettingsButtonSet.SetActive(true);
                }
                if (isDevMode) {
                    DebugConsole.Log("Dev Mode On");
                    if (localPlayer != null && !isServer) {
                        localPlayer.GetComponent<Player_Admin>().SetButtonsForAdmin();
                    }
                } else {
                    DebugConsole.Log("Dev Mode Off");
                }
            }
        }

        if (isServer) {
            // F12 on the server marks every client not ready and switches everyone to the lobby
            // scene.
            if (Input.GetKeyDown(KeyCode.F12)) {
                NetworkServer.SetAllClientsNotReady();
                FindObjectOfType<NetManagerPlayerSelector>().ServerChangeScene("Level0_Lobby");
                SetServerSettingsFromPlayerPrefs();
            }

            // The round end is checked only outside the lobby and only once per round. EndGame
            // sets isGameEnding, and CmdBackToLobby clears it.
            if (!isLobby && !isGameEnding) {
                if (Time.time - startTime >= serverRoundTime * 60) {
                    DebugConsole.Log("EndGame");
                    EndGame();
                }
            }

        }

        EscapeMenu();
    }
    /// <summary>
    /// Client memory check. When the managed heap (GC.GetTotalMemory after a forced collection)
    /// exceeds 8,000,000 bytes, it shows a warning and restarts the game five seconds later.
    /// isRestartingServer stops the check from scheduling a second restart.
    /// </summary>
    void RestartClientCheckMemUseage() {
        if (isRestartingServer) {
            return;
        }
        if (GC.GetTotalMemory(true) > 8000000) {
            Invoke("RestartClient", 5f);
            ServerRestartText.text = "Restarting game in 5 seconds to avoid crash.";
            isRestartingServer = true;
        }
    }
    /// <summary>
    /// Stops networking, launches a new process of the same executable and then kills the current
    /// one.
    /// </summary>
    void RestartClient() {
        netManager.StopClient();
        netManager.StopHost();

        System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
    bool isRestartingServer;
    /// <summary>
    /// Dedicated-server restart triggers. In the lobby, a restart starts once more than 3600
    /// seconds of real time have passed since startup; in any scene, it starts when the managed
    /// heap exceeds 8,000,000 bytes.
    /// </summary>
    void RestartServerCheckMemUseage() {
        if (isRestartingServer) {
            return;
        }

        if (isLobby && Time.realtimeSinceStartup > 3600f) {
            RestartServerInitaite("The server is about to do it's hourly restart.");
        }

        if (GC.GetTotalMemory(true) > 8000000) {
            RestartServerInitaite("The server is about to auto-restart to avoid a crash");
        }
    }
    /// <summary>
    /// Sets the restart flag first, so the five-second check cannot start a second restart. It then
    /// unregisters from the master server, disconnects the legacy Network layer, shows the message
    /// on clients through the command and RPC pair, and relaunches after seven seconds.
    /// </summary>
    void RestartServerInitaite(string _displayTextMessage) {
        isRestartingServer = true;

        MasterServer.UnregisterHost();
        Network.Disconnect();
        CallCmdRestartServerDisplayText(_displayTextMessage);
        Invoke("RestartServerStartNewGameAndKillCurrentOne", 7f);
    }
    /// <summary>
    /// Starts a new copy of the executable with command-line flags that include Unity's -batchmode
    /// and -nographics, then kills this process.
    /// </summary>
    void RestartServerStartNewGameAndKillCurrentOne() {
        netManager.StopClient();
        netManager.StopHost();
        System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName, "-203.0.113.10 -batchmode -nographics -force-d3d9 -isDedicatedServer -silent-crashes");
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
    /// <summary>
    /// Server side of the restart message: forwards the text to every client through the RPC.
    /// </summary>
    [Command]
    void CmdRestartServerDisplayText(string text)
    {
        CallRpcRestartServerDisplayText(text);
    }
    /// <summary>
    /// Sets the restart banner text on each client that receives it.
    /// </summary>
    [ClientRpc]
    void RpcRestartServerDisplayText(string text) {
        ServerRestartText.text = text;
    }
    /// <summary>
    /// Runs LoadLevelLobby on the server when a client asks.
    /// </summary>
    [Command]
    public void CmdLoadLevelLobby() {
        LoadLevelLobby();
    }
    /// <summary>
    /// Returns early for a non-server admin. Otherwise it marks all clients not ready, changes to
    /// the lobby scene, reloads the server prefs and sets isLoadingLevel so repeated requests are
    /// ignored.
    /// </summary>
    void LoadLevelLobby() {
        if (!isServer && isAdmin) {
            return;
        }
        if (isLoadingLevel) {
            return;
        }
        NetworkServer.SetAllClientsNotReady();
        FindObjectOfType<NetManagerPlayerSelector>().ServerChangeScene("Level0_Lobby");
        SetServerSettingsFromPlayerPrefs();
        isLoadingLevel = true;
    }
    [Command]
    public void CmdLoadLevelDesertTownCTF() {
        LoadLevelDesertTownCTF();
    }
    /// <summary>
    /// Same sequence as LoadLevelLobby, for the CTF town scene, but any non-server caller returns
    /// early.
    /// </summary>
    void LoadLevelDesertTownCTF() {
        if (!isServer) {
            return;
        }
        if (isLoadingLevel) {
            return;
        }

        NetworkServer.SetAllClientsNotReady();
        FindObjectOfType<NetManagerPlayerSelector>().ServerChangeScene("Level1_Town_CTF");
        SetServerSettingsFromPlayerPrefs();
        isLoadingLevel = true;
    }


    /// <summary>
    /// Round time in minutes. It takes effect at once only in the lobby. Elsewhere it is saved and
    /// applied when SetServerSettingsFromPlayerPrefs runs on the next level change.
    /// </summary>
    public void OnSliderRoundTimeChanged(float _float) {
        if (isLobby) {
            serverRoundTime = _float;
        }
        PlayerPrefs.SetFloat("serverRoundTime", _float);
        textRoundTime.text = ("Round Time: " + _float.ToString() + " Minutes");
    }
    /// <summary>
    /// Rounds the slider value (2.6 becomes 3). It syncs the value at once only in the lobby and
    /// always saves it for the next level.
    /// </summary>
    public void OnSliderFlagCaptureLimitChange(float _float) {
        if (isLobby) {
            NetworkflagCapsToWin = Mathf.RoundToInt(_float);
        }
        PlayerPrefs.SetInt("serverFlagCapLimit", Mathf.RoundToInt(_float));
        textflagCapsToWin.text = ("Flag Capture To Win: " + Mathf.RoundToInt(_float).ToString());
    }
    /// <summary>
    /// SyncVar hooks. OnDeserialize does not assign these fields for changed values, so each hook
    /// writes the value through its Network setter. Without that, a client's field would keep the
    /// old value.
    /// </summary>
    void playerNameSV(string _name) {
        NetworkplayerName = _name;
    }
    void friendlyFireSV(bool _b) {
        NetworkfriendlyFire = _b;
    }
    /// <summary>
    /// Synced send-rate limit on dirty bit 128. SetNetSendRateBasedOnNumOfConnections changes it on
    /// the server, and LimitMaxUpdatesSentPerSecond reads it.
    /// </summary>
    [SyncVar(hook = "maxNetUpdatesSentEachSecSV")]
    private float maxNetUpdatesSentEachSec = 20;
    void maxNetUpdatesSentEachSecSV(float _f) {
        NetworkmaxNetUpdatesSentEachSec = _f;

    }
    public bool canSendNetUpdate = true;
    /// <summary>
    /// The setter marks dirty bit 1 through SetSyncVar; gameMode has no hook.
    /// </summary>
    public string NetworkgameMode
    {
        get { return gameMode; }
        [param: In]
        set
        {
            SetSyncVar(value, ref gameMode, 1u);
        }
    }
    /// <summary>
    /// Every Network property below follows one pattern. On a host (local client active) it runs
    /// the hook first under syncVarHookGuard, so the hook's own write back through this setter
    /// skips the hook instead of recursing. SetSyncVar then stores the value and sets the
    /// property's dirty bit.
    /// </summary>
    public int NetworkflagCapsToWin
    {
        get { return flagCapsToWin; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                flagCapsToWinSV(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(value, ref flagCapsToWin, 2u);
        }
    }
    public int NetworkCTF_SCORE_TEAM1
    {
        get { return CTF_SCORE_TEAM1; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                OnTeam1Score(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(value, ref CTF_SCORE_TEAM1, 4u);
        }
    }
    public int NetworkCTF_SCORE_TEAM2
    {
        get { return CTF_SCORE_TEAM2; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                OnTeam2Score(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(value, ref CTF_SCORE_TEAM2, 8u);
        }
    }
    public int NetworkCOOPEnemiesKilledCount
    {
        get { return COOPEnemiesKilledCount; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                OnCOOPEnemiesKilledCountChange(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(value, ref COOPEnemiesKilledCount, 16u);
        }
    }
    public string NetworkplayerName
    {
        get { return playerName; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                playerNameSV(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(value, ref playerName, 32u);
        }
    }
    public bool NetworkfriendlyFire
    {
        get { return friendlyFire; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                friendlyFireSV(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(value, ref friendlyFire, 64u);
        }
    }
    public float NetworkmaxNetUpdatesSentEachSec
    {
        get { return maxNetUpdatesSentEachSec; }
        [param: In]
        set
        {
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                maxNetUpdatesSentEachSecSV(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(value, ref maxNetUpdatesSentEachSec, 128u);
        }
    }
    /// <summary>
    /// Ids that name each command and RPC in network messages. The static constructor assigns them
    /// and registers the matching Invoke handler.
    /// </summary>
    private static int kCmdCmdRestartServerDisplayText;
    private static int kRpcRpcRestartServerDisplayText;
    private static int kCmdCmdLoadLevelLobby;
    private static int kCmdCmdLoadLevelDesertTownCTF;
    private static int kCmdCmdSpawnBiplane;
    private static int kCmdCmdSpawnCloud;
    private static int kCmdCmdSpawnParaCrate;
    private static int kCmdCmdBackToLobby;
    private static int kCmdCmdEndGame;
    private static int kRpcRpcEndGame;
    private static int kCmdCmdChangePlayerName;
    private static int kCmdCmdEmail;
    private static int kCmdCmdDedServerLog;
    private static int kCmdCmdSyncSceneForNewClients;
    private static int kRpcRpcSyncHUDServerSettingsForNewClients;
    /// <summary>
    /// Registers every command and RPC id with its static Invoke handler for this type, so incoming
    /// messages for these ids are dispatched here.
    /// </summary>
    static _LevelSettingsToPlayer()
    {
        kCmdCmdRestartServerDisplayText = -369477663;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdRestartServerDisplayText, InvokeCmdCmdRestartServerDisplayText);
        kCmdCmdLoadLevelLobby = 65871260;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdLoadLevelLobby, InvokeCmdCmdLoadLevelLobby);
        kCmdCmdLoadLevelDesertTownCTF = 68544532;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdLoadLevelDesertTownCTF, InvokeCmdCmdLoadLevelDesertTownCTF);
        kCmdCmdSpawnBiplane = -423018274;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdSpawnBiplane, InvokeCmdCmdSpawnBiplane);
        kCmdCmdSpawnCloud = 2114536158;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdSpawnCloud, InvokeCmdCmdSpawnCloud);
        kCmdCmdSpawnParaCrate = -1953274900;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdSpawnParaCrate, InvokeCmdCmdSpawnParaCrate);
        kCmdCmdBackToLobby = 1133272144;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdBackToLobby, InvokeCmdCmdBackToLobby);
        kCmdCmdEndGame = 423455369;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdEndGame, InvokeCmdCmdEndGame);
        kCmdCmdChangePlayerName = 190938432;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdChangePlayerName, InvokeCmdCmdChangePlayerName);
        kCmdCmdEmail = 438397368;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdEmail, InvokeCmdCmdEmail);
        kCmdCmdDedServerLog = 1788906146;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdDedServerLog, InvokeCmdCmdDedServerLog);
        kCmdCmdSyncSceneForNewClients = -1370071004;
        RegisterCommandDelegate(typeof(_LevelSettingsToPlayer), kCmdCmdSyncSceneForNewClients, InvokeCmdCmdSyncSceneForNewClients);
        kRpcRpcRestartServerDisplayText = -646989385;
        RegisterRpcDelegate(typeof(_LevelSettingsToPlayer), kRpcRpcRestartServerDisplayText, InvokeRpcRpcRestartServerDisplayText);
        kRpcRpcEndGame = -1102222861;
        RegisterRpcDelegate(typeof(_LevelSettingsToPlayer), kRpcRpcEndGame, InvokeRpcRpcEndGame);
        kRpcRpcSyncHUDServerSettingsForNewClients = -189468983;
        RegisterRpcDelegate(typeof(_LevelSettingsToPlayer), kRpcRpcSyncHUDServerSettingsForNewClients, InvokeRpcRpcSyncHUDServerSettingsForNewClients);
        NetworkCRC.RegisterBehaviour("_LevelSettingsToPlayer", 0);
    }
    /// <summary>
    /// A full send writes all eight values in a fixed order, with no mask. A delta send writes the
    /// dirty mask once, before the first changed value, then only the changed values in bit order.
    /// With nothing dirty, the mask is still written and false is returned. OnDeserialize must read
    /// in exactly this order; for example, mask 6 writes the mask, then flagCapsToWin, then
    /// CTF_SCORE_TEAM1.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(gameMode);
            writer.WritePackedUInt32((uint)flagCapsToWin);
            writer.WritePackedUInt32((uint)CTF_SCORE_TEAM1);
            writer.WritePackedUInt32((uint)CTF_SCORE_TEAM2);
            writer.WritePackedUInt32((uint)COOPEnemiesKilledCount);
            writer.Write(playerName);
            writer.Write(friendlyFire);
            writer.Write(maxNetUpdatesSentEachSec);
            return true;
        }
        var wroteSyncVar = false;
        if ((syncVarDirtyBits & 1u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(gameMode);
        }
        if ((syncVarDirtyBits & 2u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.WritePackedUInt32((uint)flagCapsToWin);
        }
        if ((syncVarDirtyBits & 4u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.WritePackedUInt32((uint)CTF_SCORE_TEAM1);
        }
        if ((syncVarDirtyBits & 8u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.WritePackedUInt32((uint)CTF_SCORE_TEAM2);
        }
        if ((syncVarDirtyBits & 16u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.WritePackedUInt32((uint)COOPEnemiesKilledCount);
        }
        if ((syncVarDirtyBits & 32u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(playerName);
        }
        if ((syncVarDirtyBits & 64u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(friendlyFire);
        }
        if ((syncVarDirtyBits & 128u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(maxNetUpdatesSentEachSec);
        }
        if (!wroteSyncVar)
        {
            writer.WritePackedUInt32(syncVarDirtyBits);
        }
        return wroteSyncVar;
    }
    /// <summary>
    /// The initial state assigns the fields directly, without hooks. A delta reads the mask and,
    /// for each set bit in order, passes the value to that field's hook; only gameMode is assigned
    /// directly.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            gameMode = reader.ReadString();
            flagCapsToWin = (int)reader.ReadPackedUInt32();
            CTF_SCORE_TEAM1 = (int)reader.ReadPackedUInt32();
            CTF_SCORE_TEAM2 = (int)reader.ReadPackedUInt32();
            COOPEnemiesKilledCount = (int)reader.ReadPackedUInt32();
            playerName = reader.ReadString();
            friendlyFire = reader.ReadBoolean();
            maxNetUpdatesSentEachSec = reader.ReadSingle();
            return;
        }
        var dirtyBits = reader.ReadPackedUInt32();
        if ((dirtyBits & 1u) != 0u)
        {
            gameMode = reader.ReadString();
        }
        if ((dirtyBits & 2u) != 0u)
        {
            flagCapsToWinSV((int)reader.ReadPackedUInt32());
        }
        if ((dirtyBits & 4u) != 0u)
        {
            OnTeam1Score((int)reader.ReadPackedUInt32());
        }
        if ((dirtyBits & 8u) != 0u)
        {
            OnTeam2Score((int)reader.ReadPackedUInt32());
        }
        if ((dirtyBits & 16u) != 0u)
        {
            OnCOOPEnemiesKilledCountChange((int)reader.ReadPackedUInt32());
        }
        if ((dirtyBits & 32u) != 0u)
        {
            playerNameSV(reader.ReadString());
        }
        if ((dirtyBits & 64u) != 0u)
        {
            friendlyFireSV(reader.ReadBoolean());
        }
        if ((dirtyBits & 128u) != 0u)
        {
            maxNetUpdatesSentEachSecSV(reader.ReadSingle());
        }
    }
    /// <summary>
    /// Server-side entry for an incoming CmdRestartServerDisplayText message. It rejects the call
    /// when no server is active, then reads the one string argument.
    /// </summary>
    protected static void InvokeCmdCmdRestartServerDisplayText(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRestartServerDisplayText called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdRestartServerDisplayText(reader.ReadString());
    }
    /// <summary>
    /// Command wrappers share this shape. They log an error if no client is active and run the
    /// command body in place on the host. Otherwise they write a leading short 0, the Command type,
    /// the command id, this object's netId and the arguments, and send the message on channel 0.
    /// </summary>
    public void CallCmdRestartServerDisplayText(string text)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRestartServerDisplayText called on server.");
            return;
        }
        if (isServer)
        {
            CmdRestartServerDisplayText(text);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdRestartServerDisplayText);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(text);
        SendCommandInternal(networkWriter, 0, "CmdRestartServerDisplayText");
    }
    /// <summary>
    /// Client-side entry for the restart-text RPC. It reads the same single string the wrapper
    /// writes.
    /// </summary>
    protected static void InvokeRpcRpcRestartServerDisplayText(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcRestartServerDisplayText called on server.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).RpcRestartServerDisplayText(reader.ReadString());
    }
    /// <summary>
    /// RPC wrappers work only on an active server. Their message layout matches the command layout
    /// but uses MsgType.Rpc.
    /// </summary>
    public void CallRpcRestartServerDisplayText(string text)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcRestartServerDisplayText called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kRpcRpcRestartServerDisplayText);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(text);
        SendRPCInternal(networkWriter, 0, "RpcRestartServerDisplayText");
    }
    protected static void InvokeCmdCmdLoadLevelLobby(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdLoadLevelLobby called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdLoadLevelLobby();
    }
    /// <summary>
    /// This command has no arguments, so only the header and netId are written.
    /// </summary>
    public void CallCmdLoadLevelLobby()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdLoadLevelLobby called on server.");
            return;
        }
        if (isServer)
        {
            CmdLoadLevelLobby();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdLoadLevelLobby);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdLoadLevelLobby");
    }
    protected static void InvokeCmdCmdLoadLevelDesertTownCTF(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdLoadLevelDesertTownCTF called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdLoadLevelDesertTownCTF();
    }
    /// <summary>
    /// Same pattern as CallCmdLoadLevelLobby; the server body then applies its own isServer check.
    /// </summary>
    public void CallCmdLoadLevelDesertTownCTF()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdLoadLevelDesertTownCTF called on server.");
            return;
        }
        if (isServer)
        {
            CmdLoadLevelDesertTownCTF();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdLoadLevelDesertTownCTF);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdLoadLevelDesertTownCTF");
    }
    /// <summary>
    /// Saves the choice as 1 or 0. Turning blood off also destroys every object tagged Blood that
    /// is currently in the scene.
    /// </summary>
    private void OnToggleBloodEffectsChange(bool _bool) {
        if (_bool == true) {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 1);
            bloodEffects = _bool;
        }
        if (_bool == false) {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 0);
            bloodEffects = _bool;

            //Destroy all blood on the ground

            GameObject[] BloodOnTheGround = GameObject.FindGameObjectsWithTag("Blood");
            foreach (var item in BloodOnTheGround) {
                Destroy(item);
            }
        }
    }
    /// <summary>
    /// Saves the choice as 1 or 0 and sets the synced flag. SetServerSettingsFromPlayerPrefs later
    /// reads the saved value on level changes.
    /// </summary>
    public void OnToggleFriedlyFireChanged(bool _bool) {
        if (_bool == true) {
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 1);
            NetworkfriendlyFire = _bool;
        }
        if (_bool == false) {
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 0);
            NetworkfriendlyFire = _bool;
        }

    }
    /// <summary>
    /// Saves 1 or 0 and shows or hides the tooltip canvas to match.
    /// </summary>
    private void OnToggleToolTipChange(bool _bool) {
        if (_bool == true) {
            PlayerPrefs.SetInt("ToolTip", 1);
            CanvasToolTip.SetActive(true);
        }
        if (_bool == false) {

            PlayerPrefs.SetInt("ToolTip", 0);
            CanvasToolTip.SetActive(false);
        }
    }
    /// <summary>
    /// Closes the escape menu through DisplayEscapeMenu(false), which also locks and hides the
    /// cursor.
    /// </summary>
    void OnButtonOk() {
        escapePressed = false;
        DisplayEscapeMenu(escapePressed);
    }
    /// <summary>
    /// Stops both the client and the host on the network manager.
    /// </summary>
    void OnExitToMenuClick() {
        FindObjectOfType<NetManagerPlayerSelector>().StopClient();
        FindObjectOfType<NetManagerPlayerSelector>().StopHost();
    }
    /// <summary>
    /// Runs when editing ends. It saves the name, sets the synced name, and asks the server to
    /// rename the local player's object when one exists. It then closes the menu and resets the
    /// input field scale that Start enlarged.
    /// </summary>
    void OnInputFieldPlayerNameChange(string _string) {
        PlayerPrefs.SetString("Player Name", _string);
        NetworkplayerName = _string;
        if (localPlayer != null) {
            CallCmdChangePlayerName(playerName, localPlayer.name);
        }
        escapePressed = false;
        DisplayEscapeMenu(escapePressed);
        inputFieldPlayerName.GetComponent<RectTransform>().localScale = Vector3.one;
    }
    private void SetIsFirstTimeLoadingFalse() {
        isFirstTimeLoading = false;
    }
    /// <summary>
    /// Sends the ASCII bytes of "GameServer" to the multicast group on startup_port on every call.
    /// The socket is created on the first call only.
    /// </summary>
    void StartBroadcast() {
        if (!startBrodcastHasRun) {
            udp_client = new UdpClient();
            udp_client.JoinMulticastGroup(group_address);
            remote_end = new IPEndPoint(group_address, startup_port);
            startBrodcastHasRun = true;
        }

        byte[] msg = Encoding.ASCII.GetBytes("GameServer");
        this.udp_client.Send(msg, msg.Length, remote_end);
    }
    /// <summary>
    /// Closes the broadcast socket if StartBroadcast created one.
    /// </summary>
    void OnDestroy() {
        if (udp_client != null) {
            udp_client.Close();
        }
    }
    /// <summary>
    /// Marks the client scene ready on the network manager's client connection.
    /// </summary>
    void CallClientSceneReady() {
        ClientScene.Ready(NetworkManager.singleton.client.connection);
    }
    /// <summary>
    /// Hides the scene camera and its listener, then adds the local player on the ready connection.
    /// </summary>
    void CallClientSceneAddPlayer() {
        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        ClientScene.AddPlayer(ClientScene.readyConnection, 0);
    }
    /// <summary>
    /// Server only. A friendly-fire pref of 0, which is also what a missing key reads as, turns it
    /// off; any other value turns it on. minutesRemaining is the rounded round time minus one,
    /// because RoundTimer counts the current minute with secondsCounter; 10 minutes gives 9. The
    /// game mode falls back to "DM" when no dropdownGameMode pref exists.
    /// </summary>
    void SetServerSettingsFromPlayerPrefs() {
        if (isServer) {
            if (PlayerPrefs.GetInt("FriendlyFire_0off_1on") == 0) {
                NetworkfriendlyFire = false;
                toggleFriedlyFire.isOn = false;
            } else {
                NetworkfriendlyFire = true;
                toggleFriedlyFire.isOn = true;
            }


            serverFlagCaptureLimit = PlayerPrefs.GetInt("serverFlagCapLimit");
            serverRoundTime = PlayerPrefs.GetFloat("serverRoundTime");
            serverGameMode = PlayerPrefs.GetString("dropdownGameMode", "DM");
            minutesRemaining = Mathf.RoundToInt(serverRoundTime) - 1;
        }

    }
    /// <summary>
    /// Escape toggles the menu. While it is open, each frame refreshes the ping, the CTF team
    /// lists, the smoothed FPS, the server IP (on the server) and, in lobby or DM, a list of every
    /// Player_ID name.
    /// </summary>
    void EscapeMenu() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            escapePressed = !escapePressed;
            DisplayEscapeMenu(escapePressed);
        }

        if (escapePressed == true) {
            if (nClient != null) {
                pingText.text = ("Ping: " + nClient.GetRTT().ToString());
            }

            if (isCTF) {
                UpdatePlayerLists();
            }

            // Moves the smoothed frame time 10% toward the latest frame: from 0.020 with a 0.030
            // frame it becomes 0.021, about 47.6 FPS. fps is written only here, while the menu is
            // open, and CheckFPSoptimise reads it.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            fps = 1.0f / deltaTime;
            fpsText.text = ("FPS " + fps.ToString());

            if (isServer) {
                serverIPText.text = ("Server IP " + Network.player.ipAddress);
            }

            if (isLobby || isDM) {
                // The list is rebuilt each frame by resetting the header and appending one line
                // per Player_ID.
                playerListTextPrefab.text = "Players:\n";
                Player_ID[] playerIDlist = FindObjectsOfType<Player_ID>();
                foreach (var item in playerIDlist) {

                    playerListTextPrefab.text = (playerListTextPrefab.text + item.playerCustomName + "\n");
                }
            }
        }
    }
    /// <summary>
    /// Opening unlocks and shows the cursor and shows the menu. In CTF it also hides the HUD and
    /// shows the team buttons and lists. Closing reverses this and locks the cursor, with a null
    /// check on the menu canvas.
    /// </summary>
    public void DisplayEscapeMenu(bool _on) {
        if (_on == true) {

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            CanvasEscapeMenu.SetActive(true);

            if (isCTF) {
                PlayerHUD.SetActive(false);
                playerListTextPrefab.enabled = false;

                RedTeamButton.SetActive(true);
                GreenTeamButton.SetActive(true);

                playerListRedText.enabled = true;
                playerListGreenText.enabled = true;
            }

        }
        if (_on == false) {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            if (CanvasEscapeMenu != null) {
                CanvasEscapeMenu.SetActive(false);
            }
            if (isCTF) {
                PlayerHUD.SetActive(true);
                RedTeamButton.SetActive(false);
                GreenTeamButton.SetActive(false);

                playerListRedText.enabled = false;
                playerListGreenText.enabled = false;
            }

        }
    }
    /// <summary>
    /// Hook for the CoOp kill count. It stores the value and writes it to the counter text.
    /// </summary>
    private void OnCOOPEnemiesKilledCountChange(int _killCount) {
        NetworkCOOPEnemiesKilledCount = _killCount;
        COOP_EnemiesKilledText.text = (COOPEnemiesKilledCount.ToString());
    }
    /// <summary>
    /// Adds to a local, unsynced counter and rewrites the kills label. A negative argument lowers
    /// the count.
    /// </summary>
    public void KillTextUpdate(int _numOfKillsToAdd) {
        kills = kills + _numOfKillsToAdd;
        killsText.text = (kills.ToString() + " Kills");
    }
    /// <summary>
    /// Saves the slider value and sets the local player's rotateSpeed to value × 100, so 1.5 gives
    /// 150. The label shows two decimals.
    /// </summary>
    private void OnPlayerMouseSliderChanged(float _val) {

        PlayerPrefs.SetFloat("playerMouseSensitivity", playerMouseSensitivity.value);
        if (localPlayer != null) {
            localPlayer.GetComponent<PlayerMovement>().rotateSpeed = playerMouseSensitivity.value * 100f;
        }

        playerMouseText.text = ("Player Mouse Sensitivity " + playerMouseSensitivity.value.ToString("F2"));

    }
    /// <summary>
    /// Saves the slider value and copies it unchanged to the local player's Player_Vehicles.
    /// </summary>
    private void OnBiplaneMouseSliderChanged(float _val) {
        PlayerPrefs.SetFloat("biplaneMouseSensitivity", biplaneMouseSensitivity.value);
        if (localPlayer != null) {
            localPlayer.GetComponent<Player_Vehicles>().biplaneMouseSensitivity = biplaneMouseSensitivity.value;
        }
        biplaneMouseText.text = ("Biplane Mouse Sensitivity " + biplaneMouseSensitivity.value.ToString("F2"));
    }
    /// <summary>
    /// Saves the volume and applies it to all audio through AudioListener.volume.
    /// </summary>
    private void OnAudioVolumeSliderChanged(float _val) {
        PlayerPrefs.SetFloat("AudioVolume", _val);
        AudioListener.volume = _val;
    }

    /// <summary>
    /// Draws only while no local player exists. Q stops the client and host, and clicking the
    /// on-screen button does nothing.
    /// </summary>
    void OnGUI() {
        if (localPlayer != null) {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Q)) {
            FindObjectOfType<NetManagerPlayerSelector>().StopClient();
            FindObjectOfType<NetManagerPlayerSelector>().StopHost();
        }

        if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.92f, 150, 15), "Press Q to exit to menu")) {
        }
    }
    /// <summary>
    /// Reads the position and then the rotation, the order in which CallCmdSpawnBiplane writes
    /// them.
    /// </summary>
    protected static void InvokeCmdCmdSpawnBiplane(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawnBiplane called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdSpawnBiplane(reader.ReadVector3(), reader.ReadQuaternion());
    }
    public void CallCmdSpawnBiplane(Vector3 _spawnPos, Quaternion _spawnRot)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpawnBiplane called on server.");
            return;
        }
        if (isServer)
        {
            CmdSpawnBiplane(_spawnPos, _spawnRot);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdSpawnBiplane);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_spawnPos);
        networkWriter.Write(_spawnRot);
        SendCommandInternal(networkWriter, 0, "CmdSpawnBiplane");
    }
    
    /// <summary>
    /// The server instantiates the biplane prefab at the given pose and spawns it to all clients.
    /// </summary>
    [Command]
    void CmdSpawnBiplane(Vector3 _spawnPos, Quaternion _spawnRot) {
        if (!isServer) {
            return;
        }
        GameObject AirPlaneBiplane = Instantiate(biplanePrefab, _spawnPos, _spawnRot);
        NetworkServer.Spawn(AirPlaneBiplane);
    }
    void ShouldServerRespawnAnotherAirplane() {
        if (!isServer) {
            return;
        }

        // With both points set, spawns alternate: after a spawn at point 2, the next alternating
        // spawn uses point 1, and the reverse. For each existing biplane more than 10 units from
        // the chosen point, the count is re-read and a plane is spawned if it is still under
        // MaxNumOfBiplanes. With no biplanes at all, this loop spawns nothing.
        if (spawnPointBiplane1 != null && spawnPointBiplane2 != null) {
            Biplane[] biplanes = FindObjectsOfType<Biplane>();
            if (biplanes.Length >= MaxNumOfBiplanes) {
                return;
            }
            if (biplaneLastSpawn1or2 == 1) {
                foreach (var item in biplanes) {
                    double dist = Vector3.Distance(item.transform.position, spawnPointBiplane2.position);
                    if (dist > 10) {
                        biplanes = FindObjectsOfType<Biplane>();
                        if (biplanes.Length < MaxNumOfBiplanes) {
                            CallCmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
                            biplaneLastSpawn1or2 = 2;
                        }
                    }
                }
            } else {
                foreach (var item in biplanes) {
                    double dist = Vector3.Distance(item.transform.position, spawnPointBiplane1.position);
                    if (dist > 10) {
                        biplanes = FindObjectsOfType<Biplane>();
                        if (biplanes.Length < MaxNumOfBiplanes) {
                            CallCmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
                            biplaneLastSpawn1or2 = 1;
                        }
                    }
                }

            }
        }

        // The single-point checks also run after the alternating block, even when both points are
        // set. A point with zero biplanes gets one at once. Then each biplane farther than 10
        // units from that point allows another spawn while the re-read count stays under the cap.
        // Example: cap 2, one plane parked at point 1, last spawn 1; the alternating block spawns
        // at point 2, and once the re-read count is 2 the following blocks return.
        if (spawnPointBiplane1 != null) {
            Biplane[] biplanes = FindObjectsOfType<Biplane>();
            if (biplanes.Length >= MaxNumOfBiplanes) {
                return;
            }
            if (biplanes.Length == 0) {
                CallCmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
            }

            foreach (var item in biplanes) {
                double dist = Vector3.Distance(item.transform.position, spawnPointBiplane1.position);
                if (dist > 10) {
                    biplanes = FindObjectsOfType<Biplane>();
                    if (biplanes.Length < MaxNumOfBiplanes) {
                        CallCmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
                    }
                }
            }
        }
        if (spawnPointBiplane2 != null) {
            Biplane[] biplanes = FindObjectsOfType<Biplane>();
            if (biplanes.Length >= MaxNumOfBiplanes) {
                return;
            }
            if (biplanes.Length == 0) {
                CallCmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
            }

            foreach (var item in biplanes) {
                double dist = Vector3.Distance(item.transform.position, spawnPointBiplane2.position);
                if (dist > 10) {
                    biplanes = FindObjectsOfType<Biplane>();
                    if (biplanes.Length < MaxNumOfBiplanes) {
                        CallCmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
                    }
                }
            }
        }
    }

    protected static void InvokeCmdCmdSpawnCloud(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawnCloud called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdSpawnCloud();
    }
    public void CallCmdSpawnCloud()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpawnCloud called on server.");
            return;
        }
        if (isServer)
        {
            CmdSpawnCloud();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdSpawnCloud);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdSpawnCloud");
    }
    /// <summary>
    /// The server picks a random whole-number position (X 500 to 549, Y 120 to 219, Z -500 to 499)
    /// and one size ratio from 0.2 to 1.1 for all three axes, so the cloud keeps its proportions. A
    /// ratio of 0.5 with a base X of 240 gives 120. All values are set and applied before
    /// NetworkServer.Spawn is called.
    /// </summary>
    [Command]
    void CmdSpawnCloud() {
        if (!isServer) {
            return;
        }

        GameObject cloudObj = Instantiate(cloudPrefab, new Vector3(UnityEngine.Random.Range(500, 550), UnityEngine.Random.Range(120, 220), UnityEngine.Random.Range(-500, 500)), transform.rotation);

        float sizeRatio = UnityEngine.Random.Range(0.2f, 1.1f);
        cloudObj.GetComponent<Environment_Cloud>().NetworkcloudScaleX = Mathf.RoundToInt(UnityEngine.Random.Range(200, 280) * sizeRatio);
        cloudObj.GetComponent<Environment_Cloud>().NetworkcloudScaleY = Mathf.RoundToInt(UnityEngine.Random.Range(90, 120) * sizeRatio);
        cloudObj.GetComponent<Environment_Cloud>().NetworkcloudScaleZ = Mathf.RoundToInt(UnityEngine.Random.Range(180, 220) * sizeRatio);
        cloudObj.GetComponent<Environment_Cloud>().NetworkcloudSpeed = UnityEngine.Random.Range(-0.08f, -0.12f);
        cloudObj.GetComponent<Environment_Cloud>().ApplySizeValues();

        NetworkServer.Spawn(cloudObj);
    }
    /// <summary>
    /// Server-only wrapper that requests a cloud through the command path.
    /// </summary>
    void CloudSpawner() {
        if (!isServer) {
            return;
        }

        CallCmdSpawnCloud();
    }

    protected static void InvokeCmdCmdSpawnParaCrate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawnParaCrate called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdSpawnParaCrate();
    }
    public void CallCmdSpawnParaCrate()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpawnParaCrate called on server.");
            return;
        }
        if (isServer)
        {
            CmdSpawnParaCrate();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdSpawnParaCrate);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdSpawnParaCrate");
    }
    /// <summary>
    /// Picks a random whole-number position inside the paraCrate ranges (upper bounds exclusive)
    /// and a Y rotation from -180 to 179 degrees, then spawns the crate to all clients.
    /// </summary>
    [Command]
    void CmdSpawnParaCrate() {

        if (!isServer) {
            return;
        }

        GameObject paraCrateObj = Instantiate(ParaCratePrefab, new Vector3(UnityEngine.Random.Range(paraCrateXmin, paraCrateXmax), UnityEngine.Random.Range(paraCrateYmin, paraCrateYmax), UnityEngine.Random.Range(paraCrateZmin, paraCrateZmax)), Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(-180, 180), 0)));
        NetworkServer.Spawn(paraCrateObj);
    }

    /// <summary>
    /// Spawns a crate while numOfParaCrate &lt;= maxNumOfParaCrate, so counts 0 through 20 pass and
    /// the default limit allows 21 crates. It then waits a random whole number of seconds and
    /// starts itself again as a new coroutine. After the limit is reached, it keeps rescheduling
    /// but stops spawning.
    /// </summary>
    IEnumerator ParaCratepawner() {
        if (numOfParaCrate <= maxNumOfParaCrate) {
            CallCmdSpawnParaCrate();
            numOfParaCrate = numOfParaCrate + 1;
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(paraCratetSpawnTimeMin, paraCratetSpawnTimeMax));
        CallParaCratepawner();
    }
    void CallParaCratepawner() {
        StartCoroutine(ParaCratepawner());
    }
    /// <summary>
    /// Team button handler. It sets team 1, hides both buttons and adds the player if the client
    /// scene is ready. It then switches off the scene camera, stops the 0.2-second list refresh and
    /// closes the menu.
    /// </summary>
    private void SpawnPlayerGreen() {
        team1or2 = 1;
        RedTeamButton.SetActive(false);
        GreenTeamButton.SetActive(false);
        if (ClientScene.ready) {
            ClientScene.AddPlayer(ClientScene.readyConnection, 0);
        }
        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        PlayerHUD.GetComponent<Canvas>().enabled = true;
        CancelInvoke("UpdatePlayerLists");
        playerListRedText.enabled = false;
        playerListGreenText.enabled = false;

        CanvasEscapeMenu.SetActive(false);
    }
    /// <summary>
    /// Same as SpawnPlayerGreen, but for team 2.
    /// </summary>
    private void SpawnPlayerRed() {
        team1or2 = 2;
        RedTeamButton.SetActive(false);
        GreenTeamButton.SetActive(false);

        if (ClientScene.ready) {
            ClientScene.AddPlayer(ClientScene.readyConnection, 0);
        }
        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        PlayerHUD.GetComponent<Canvas>().enabled = true;
        CancelInvoke("UpdatePlayerLists");
        playerListRedText.enabled = false;
        playerListGreenText.enabled = false;

        CanvasEscapeMenu.SetActive(false);
    }
    /// <summary>
    /// Clears each list unless it holds the "No Players" placeholder, then appends one name per
    /// Player_Team on team 1 or 2. The first name removes the placeholder. A list that held the
    /// placeholder and gets no members keeps it.
    /// </summary>
    public void UpdatePlayerLists() {
        if (playerListGreenText.text != "No Players") {
            playerListGreenText.text = "";
        }
        if (playerListRedText.text != "No Players") {
            playerListRedText.text = "";
        }

        Player_Team[] playersTeamScript = FindObjectsOfType<Player_Team>();
        foreach (var item in playersTeamScript) {
            if (item.team1or2 == 1) {
                if (playerListGreenText.text == "No Players") {
                    playerListGreenText.text = "";
                }
                playerListGreenText.text = (playerListGreenText.text + item.gameObject.GetComponent<Player_ID>().playerCustomName + "\n");
            }
            if (item.team1or2 == 2) {
                if (playerListRedText.text == "No Players") {
                    playerListRedText.text = "";
                }
                playerListRedText.text = (playerListRedText.text + item.gameObject.GetComponent<Player_ID>().playerCustomName + "\n");
            }
        }
    }
    /// <summary>
    /// Called once a second: it shows the current value, then counts down. Seconds display from 60
    /// down to 1 and are padded below 10, so 9 shows as ":09". When the counter reaches 0, the
    /// minute is decremented and the counter resets to 60. Once minutes go below 0, every tick ends
    /// by writing "00:00 Times up!". Each instance counts on its own, and late joiners are aligned
    /// by RpcSyncHUDServerSettingsForNewClients.
    /// </summary>
    private void RoundTimer() {
        if (secondsCounter < 10) {
            roundTimeText.text = (minutesRemaining.ToString() + ":0" + secondsCounter.ToString());
        } else {
            roundTimeText.text = (minutesRemaining.ToString() + ":" + secondsCounter.ToString());
        }
        secondsCounter = secondsCounter - 1;
        if (secondsCounter == 0) {
            minutesRemaining = minutesRemaining - 1;
            secondsCounter = 60;
        }
        if (minutesRemaining < 0) {
            roundTimeText.text = "00:00 Times up!";
        }
    }
    /// <summary>
    /// Hook for the capture limit. It stores the value and rewrites the "Flags To Win" label.
    /// </summary>
    void flagCapsToWinSV(int _int) {
        NetworkflagCapsToWin = _int;
        flagsToWinText.text = flagCapsToWin.ToString() + " Flags To Win";
    }
    /// <summary>
    /// Flag base components, found by name in Start for CTF scenes.
    /// </summary>
    [HideInInspector]
    public Flag_Base_Team1 flagBaseTeam1Script;
    [HideInInspector]
    public Flag_Base_Team2 flagBaseTeam2Script;
    public AudioSource musicPosAudioS;
    public AudioSource musicNegAudioS;
    /// <summary>
    /// Hook for team 1's score. It stores and shows the value; a score of 0 returns before any
    /// sound, so a reset is silent. Team 1 players hear the positive track and team 2 players the
    /// negative one, each with a forced four-second tooltip.
    /// </summary>
    private void OnTeam1Score(int _score) {
        NetworkCTF_SCORE_TEAM1 = _score;
        team1ScoreText.text = ("" + CTF_SCORE_TEAM1);
        if (CTF_SCORE_TEAM1 == 0) {
            return;
        }
        if (team1or2 == 1) {
            musicPosAudioS.Play();

            ToolTip("Your team (Green) captured an enemy flag!", 4f, 1, true);
        }
        if (team1or2 == 2) {
            musicNegAudioS.Play();
            ToolTip("The enemy team (Green) captured your flag!", 4f, 1, true);
        }

    }
    /// <summary>
    /// Mirror of OnTeam1Score for team 2 (Red): Red players hear the positive track.
    /// </summary>
    private void OnTeam2Score(int _score) {
        NetworkCTF_SCORE_TEAM2 = _score;
        team2ScoreText.text = ("" + CTF_SCORE_TEAM2);
        if (CTF_SCORE_TEAM2 == 0) {
            return;
        }
        if (team1or2 == 1) {
            musicNegAudioS.Play();
            ToolTip("The enemy team (Red) captured your flag!", 4f, 1, true);
        }
        if (team1or2 == 2) {
            musicPosAudioS.Play();
            ToolTip("Your team (Red) captured an enemy flag!", 4f, 1, true);
        }
    }
    /// <summary>
    /// Server only. Points are added only while canScoreAgain is true, and each accepted capture
    /// starts a five-second cooldown. The capture limit is checked on every call, even during the
    /// cooldown. With a limit of 3 and team 1 at 2, one point makes 3 and EndGame runs.
    /// </summary>
    public void CTFChangeScore(int _teamnumber, int _pointsScored) {
        if (!isServer) {
            return;
        }
        if (canScoreAgain == true) {
            if (_teamnumber == 1) {
                NetworkCTF_SCORE_TEAM1 = CTF_SCORE_TEAM1 + _pointsScored;
                team1ScoreText.text = ("" + CTF_SCORE_TEAM1);
            }
            if (_teamnumber == 2) {
                NetworkCTF_SCORE_TEAM2 = CTF_SCORE_TEAM2 + _pointsScored;
                team2ScoreText.text = ("" + CTF_SCORE_TEAM2);
            }
            StartCoroutine(DelayCapPoint());
        }

        if (CTF_SCORE_TEAM1 >= serverFlagCaptureLimit || CTF_SCORE_TEAM2 >= serverFlagCaptureLimit) {
            if (isServer) {
                EndGame();
            }
        }
    }
    /// <summary>
    /// Holds scoring off for five seconds, then allows it again.
    /// </summary>
    IEnumerator DelayCapPoint() {
        canScoreAgain = false;
        yield return new WaitForSeconds(5f);
        canScoreAgain = true;
    }
    /// <summary>
    /// Server only. It marks the round as ending and picks Green, Red or Tie from the CTF scores,
    /// or an empty string in other modes. It sends the result to clients through CmdEndGame, then
    /// calls CmdBackToLobby by name eight seconds later, as a plain method on the server.
    /// </summary>
    void EndGame() {
        if (isServer) {
            isGameEnding = true;
            if (isCTF) {
                if (CTF_SCORE_TEAM1 > CTF_SCORE_TEAM2) {
                    CallCmdEndGame("Green");
                }
                if (CTF_SCORE_TEAM1 < CTF_SCORE_TEAM2) {
                    CallCmdEndGame("Red");
                }
                if (CTF_SCORE_TEAM1 == CTF_SCORE_TEAM2) {
                    CallCmdEndGame("Tie");
                }
            } else {
                CallCmdEndGame("");
            }
            Invoke("CmdBackToLobby", 8);

        }
    }
    /// <summary>
    /// Marks clients not ready, switches to the lobby, clears isGameEnding and reloads the server
    /// prefs.
    /// </summary>
    [Command]
    void CmdBackToLobby() {
        NetworkServer.SetAllClientsNotReady();
        FindObjectOfType<NetManagerPlayerSelector>().ServerChangeScene("Level0_Lobby");
        isGameEnding = false;
        SetServerSettingsFromPlayerPrefs();
    }
    protected static void InvokeCmdCmdBackToLobby(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBackToLobby called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdBackToLobby();
    }
    public void CallCmdBackToLobby()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBackToLobby called on server.");
            return;
        }
        if (isServer)
        {
            CmdBackToLobby();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdBackToLobby);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdBackToLobby");
    }

    protected static void InvokeCmdCmdEndGame(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdEndGame called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdEndGame(reader.ReadString());
    }
    /// <summary>
    /// The winner text is the only argument; the host path goes straight to CmdEndGame.
    /// </summary>
    public void CallCmdEndGame(string _winner)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdEndGame called on server.");
            return;
        }
        if (isServer)
        {
            CmdEndGame(_winner);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdEndGame);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_winner);
        SendCommandInternal(networkWriter, 0, "CmdEndGame");
    }
    protected static void InvokeRpcRpcEndGame(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEndGame called on server.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).RpcEndGame(reader.ReadString());
    }
    public void CallRpcEndGame(string _winner)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEndGame called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kRpcRpcEndGame);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_winner);
        SendRPCInternal(networkWriter, 0, "RpcEndGame");
    }
    /// <summary>
    /// Relays the winner text to every client through RpcEndGame.
    /// </summary>
    [Command]
    void CmdEndGame(string _winner) {
        CallRpcEndGame(_winner);
    }
    /// <summary>
    /// Shows the end screen and, in CTF, the matching winner text. It turns off every player's
    /// camera and listener and gives view and audio back to the scene camera.
    /// </summary>
    [ClientRpc]
    void RpcEndGame(string _winner) {
        canvasEndGame.SetActive(true);
        if (isCTF) {
            if (_winner == "Tie") {
                endGameTieText.SetActive(true);
            }
            if (_winner == "Green") {
                endGameGreenWinsText.SetActive(true);
            }
            if (_winner == "Red") {
                endGameRedWinsText.SetActive(true);
            }
        }
        Player_Team[] playerTeamList = FindObjectsOfType<Player_Team>();
        foreach (var item in playerTeamList) {
            item.gameObject.GetComponent<Player_Camera>().PlayerCam.GetComponent<AudioListener>().enabled = false;
            item.gameObject.GetComponent<Player_Camera>().PlayerCam.gameObject.SetActive(false);

            //in FP view the head would just disappear, so show the head meshes again
            if (item.gameObject.GetComponent<Player_Camera>().isFirstPerson || item.gameObject.GetComponent<Player_Camera>().isFirstPerson2) {
                item.gameObject.GetComponent<Player_Camera>().HeadMeshesToHideInFP.SetActive(true);
            }
        }
        SceneCamera.GetComponent<AudioListener>().enabled = true;
        SceneCamera.enabled = true;


    }
    /// <summary>
    /// Hides the DM canvas, shows the HUD, switches off the scene camera and adds the local player
    /// on the ready connection.
    /// </summary>
    private void SpawnPlayerDM() {
        team1or2 = UnityEngine.Random.Range(1, 2);
        Debug.Log("team 1 or 2 " + team1or2);

        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        CanvasDM.SetActive(false);
        PlayerHUD.SetActive(true);
        ClientScene.AddPlayer(ClientScene.readyConnection, 0);
    }

    protected static void InvokeCmdCmdChangePlayerName(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdChangePlayerName called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdChangePlayerName(reader.ReadString(), reader.ReadString());
    }
    /// <summary>
    /// Sends the new display name together with the GameObject name that the server uses to find
    /// the player.
    /// </summary>
    public void CallCmdChangePlayerName(string _custName, string _unipuePlayerName)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdChangePlayerName called on server.");
            return;
        }
        if (isServer)
        {
            CmdChangePlayerName(_custName, _unipuePlayerName);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdChangePlayerName);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_custName);
        networkWriter.Write(_unipuePlayerName);
        SendCommandInternal(networkWriter, 0, "CmdChangePlayerName");
    }
    /// <summary>
    /// Finds the player by GameObject name, so the name passed must match the object's current name
    /// exactly. A miss is logged and ignored.
    /// </summary>
    [Command]
    void CmdChangePlayerName(string _custName, string _unipuePlayerName) {
        GameObject playerObj = GameObject.Find(_unipuePlayerName);
        if (playerObj == null) {
            DebugConsole.Log("CmdChangePlayerName in lvl settings to player script couldn't find player on server by name");
        } else {
            playerObj.GetComponent<Player_ID>().NetworkplayerCustomName = (_custName);
        }

    }
    /// <summary>
    /// Unknown keys fall back to team0. Up to 100 tries pick a random X and Z inside the bounds,
    /// start at the top Y and cast along -transform.up for the bounds' height. The first hit where
    /// a 1-unit box centred 1 unit above it overlaps nothing is returned as that centre.
    /// Vector3.zero is returned when all tries fail. The cast follows this object's up axis, so it
    /// points straight down only while the object is unrotated.
    /// </summary>
    public Vector3 RayCastForPlayerSpawnPos(string _team0_team1_team2) {
        MeshRenderer meshRendBounds = spawnBoundsTeam0MeshRend;
        if (_team0_team1_team2 == "team0") {
            meshRendBounds = spawnBoundsTeam0MeshRend;
        }
        if (_team0_team1_team2 == "team1") {
            meshRendBounds = spawnBoundsTeam1MeshRend;
        }
        if (_team0_team1_team2 == "team2") {
            meshRendBounds = spawnBoundsTeam2MeshRend;
        }

        for (int i = 0; i < 100; i++) {

            float rayCastMaxDist = Mathf.Abs(meshRendBounds.bounds.max.y - meshRendBounds.bounds.min.y);

            float maxX = meshRendBounds.bounds.max.x;
            float minX = meshRendBounds.bounds.min.x;
            float maxY = meshRendBounds.bounds.max.y;
            float maxZ = meshRendBounds.bounds.max.z;
            float minZ = meshRendBounds.bounds.min.z;

            Vector3 start = new Vector3(UnityEngine.Random.Range(minX, maxX), maxY, UnityEngine.Random.Range(minZ, maxZ));
            RaycastHit hit;
            if (Physics.Raycast(start, -transform.up, out hit, rayCastMaxDist)) {
                if (!Physics.CheckBox(hit.point + Vector3.up, new Vector3(0.5f, 0.5f, 0.5f), Quaternion.Euler(Vector3.zero))) {
                    return hit.point + Vector3.up;
                }
            }
        }

        DebugConsole.Log("didn't find a spawn");
        return Vector3.zero;

    }
    /// <summary>
    /// If the local player is dead, any current tooltip except the grenade-belt message is cleared
    /// first. A non-overriding call gives way to a message already showing; otherwise it displays
    /// with a 1-in-n chance, where n of 4 passes one time in four and n of 1 always passes. An
    /// overriding call always replaces the text. Each display schedules ToolTipClearText after
    /// _displaySeconds.
    /// </summary>
    public void ToolTip(string _text, float _displaySeconds, int _oneIn___ChanceOfDisplayingThisMessage, bool _overRideCurrentMessage) {
        if (localPlayer != null) {
            if (localPlayer.GetComponent<Player_Health>().isDead == true) {
                if (toolTipText.text != "A grenade on your belt was shot! (Tool Tip)") {
                    toolTipText.text = "";
                }
            }
        }

        if (_overRideCurrentMessage == false) {
            if (toolTipText.text != "") {
                //don't show a messge if there is already a message being displayed
                return;
            }

            int r = UnityEngine.Random.Range(0, _oneIn___ChanceOfDisplayingThisMessage);//will the tooltip be shown? 1 in _oneIn_...
            if (r == 0) {
                toolTipText.text = _text + " (Tool Tip)";
                Invoke("ToolTipClearText", _displaySeconds);
            }

        } else {
            toolTipText.text = _text + " (Tool Tip)";
            Invoke("ToolTipClearText", _displaySeconds);
        }


    }
    public void ToolTipClearText() {
        toolTipText.text = "";
    }

    /// <summary>
    /// Server-side entry for CmdEmail; reads the one text argument.
    /// </summary>
    protected static void InvokeCmdCmdEmail(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdEmail called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdEmail(reader.ReadString());
    }
    public void CallCmdEmail(string _textMsg)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdEmail called on server.");
            return;
        }
        if (isServer)
        {
            CmdEmail(_textMsg);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdEmail);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_textMsg);
        SendCommandInternal(networkWriter, 0, "CmdEmail");
    }
    /// <summary>
    /// Forwards the text to EmailTextComments only on a dedicated server (isDedicatedServer pref
    /// 1).
    /// </summary>
    [Command]
    public void CmdEmail(string _textMsg) {
        if (isServer) {
            if (PlayerPrefs.GetInt("isDedicatedServer") == 1) {
                emailScript.SendEmail(_textMsg);
            }
        }
    }
    protected static void InvokeCmdCmdDedServerLog(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDedServerLog called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdDedServerLog(reader.ReadString(), reader.ReadString());
    }
    public void CallCmdDedServerLog(string _playerID, string _os)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDedServerLog called on server.");
            return;
        }
        if (isServer)
        {
            CmdDedServerLog(_playerID, _os);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdDedServerLog);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerID);
        networkWriter.Write(_os);
        SendCommandInternal(networkWriter, 0, "CmdDedServerLog");
    }
    /// <summary>
    /// Dedicated server only. It finds the player by object name and logs its custom name, the
    /// reported OS string and its connection address. When that address appears in DedIP.txt, it
    /// calls CallRpcSpank on the player's Player_Admin.
    /// </summary>
    [Command]
    public void CmdDedServerLog(string _playerID, string _os) {
        if (PlayerPrefs.GetInt("isDedicatedServer") == 1) {
            GameObject playerObj = GameObject.Find(_playerID);
            WriteToDedServerLog(playerObj.GetComponent<Player_ID>().playerCustomName + " " + _os + " " + playerObj.GetComponent<NetworkIdentity>().connectionToClient.address);
            if (CheckIPsMatch(playerObj.GetComponent<NetworkIdentity>().connectionToClient.address)) {
                playerObj.GetComponent<Player_Admin>().CallRpcSpank();
            }
        }
    }

    protected static void InvokeCmdCmdSyncSceneForNewClients(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSyncSceneForNewClients called on client.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).CmdSyncSceneForNewClients();
    }
    public void CallCmdSyncSceneForNewClients()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSyncSceneForNewClients called on server.");
            return;
        }
        if (isServer)
        {
            CmdSyncSceneForNewClients();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kCmdCmdSyncSceneForNewClients);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdSyncSceneForNewClients");
    }
    /// <summary>
    /// Brings a newly joined client up to date. One RPC carries the timer, capture limit, friendly
    /// fire, scores and send rate; then each player's scale, biplane seat and ostrich ride are
    /// replayed through their own RPCs. Players at scale 1 are skipped, and a player that is not
    /// scaling gets the 111 code with its current scale.
    /// </summary>
    [Command]
    public void CmdSyncSceneForNewClients() {

        CallRpcSyncHUDServerSettingsForNewClients(minutesRemaining, secondsCounter, flagCapsToWin, friendlyFire, CTF_SCORE_TEAM1, CTF_SCORE_TEAM2, maxNetUpdatesSentEachSec);

        Player_ScriptsRef[] playerSR = FindObjectsOfType<Player_ScriptsRef>();
        foreach (var item in playerSR) {
            if (item.pScale != 1f) {
                if (item.player2dScalingScript.isScaling) {
                    item.player2dScalingScript.CallRpcChangeScale(item.player2dScalingScript.targetScaleFloat, item.transform.localScale);
                } else {
                    item.player2dScalingScript.CallRpcChangeScale(111f, item.transform.localScale);//111 = stop scaling
                }
            }
            if (item.playerVehiclesScript.isBiplanePilot == true) {
                if (item.playerVehiclesScript.biplane != null) {
                    item.playerVehiclesScript.CallRpcEnterVehicle(item.gameObject.name, item.playerVehiclesScript.biplane.name);
                }
            }
            if (item.playerVehiclesScript.isBiplaneCoPilot == true) {
                if (item.playerVehiclesScript.biplane != null) {
                    item.playerVehiclesScript.CallRpcEnterVehicleCoPilot(item.gameObject.name, item.playerVehiclesScript.biplane.name);
                }
            }
            if (item.playerRideOstrichScript.isRidingOstrich == true) {
                if (item.playerRideOstrichScript.ostrichGM != null) {
                    item.playerRideOstrichScript.CallRpcEnter(item.playerRideOstrichScript.ostrichGM.name);
                }
            }
        }
        if (isCTF) {
            ToolTip("Capture " + flagCapsToWin.ToString() + " flags to win!", 5f, 1, true);
        }
        if (isDM) {
            ToolTip("Get the most kills to win! No teams", 5f, 1, true);
        }
    }
    /// <summary>
    /// Reads the seven arguments in the order the wrapper writes them.
    /// </summary>
    protected static void InvokeRpcRpcSyncHUDServerSettingsForNewClients(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSyncHUDServerSettingsForNewClients called on server.");
            return;
        }
        ((_LevelSettingsToPlayer)obj).RpcSyncHUDServerSettingsForNewClients((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadSingle());
    }
    public void CallRpcSyncHUDServerSettingsForNewClients(int _minRemaining, int _seconds, int _flagCapsToWin, bool _FF, int ctfScoreTeam1, int ctfScoreTeam2, float _maxNetUpdatesASecond)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSyncHUDServerSettingsForNewClients called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)_LevelSettingsToPlayer.kRpcRpcSyncHUDServerSettingsForNewClients);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_minRemaining);
        networkWriter.WritePackedUInt32((uint)_seconds);
        networkWriter.WritePackedUInt32((uint)_flagCapsToWin);
        networkWriter.Write(_FF);
        networkWriter.WritePackedUInt32((uint)ctfScoreTeam1);
        networkWriter.WritePackedUInt32((uint)ctfScoreTeam2);
        networkWriter.Write(_maxNetUpdatesASecond);
        SendRPCInternal(networkWriter, 0, "RpcSyncHUDServerSettingsForNewClients");
    }
    /// <summary>
    /// The host returns at once, since it already holds these values. Clients set the score text,
    /// timer, capture limit, friendly fire and send rate from the server's values. The CTF tooltip
    /// reads the synced flagCapsToWin, not the argument just received.
    /// </summary>
    [ClientRpc]
    void RpcSyncHUDServerSettingsForNewClients(int _minRemaining, int _seconds, int _flagCapsToWin, bool _FF, int ctfScoreTeam1, int ctfScoreTeam2, float _maxNetUpdatesASecond) {
        if (isServer) {
            return;
        }

        team1ScoreText.text = ("" + ctfScoreTeam1);
        team2ScoreText.text = ("" + ctfScoreTeam2);
        NetworkfriendlyFire = _FF;
        secondsCounter = _seconds;
        minutesRemaining = _minRemaining;
        CTF_CAPSTOWIN = _flagCapsToWin;
        flagsToWinText.text = (_flagCapsToWin.ToString() + " Flags To Win");
        NetworkmaxNetUpdatesSentEachSec = _maxNetUpdatesASecond;
        if (isCTF) {
            ToolTip("Capture " + flagCapsToWin.ToString() + " flags to win!", 5f, 1, true);
        }
        if (isDM) {
            ToolTip("Get the most kills to win! No teams", 5f, 1, true);
        }
    }
    /// <summary>
    /// Runs three seconds after a test RPC. If playerBeingTestedForConn still names a player
    /// (anything but "Pass"), that player's detachable parts are destroyed after six seconds, its
    /// owning connection is disconnected and the object is network-destroyed. In either case the
    /// iterator advances and the next player is tested, so the chain walks the whole list.
    /// </summary>
    void ServerRemovePlayerWithoutConnIfNoReplyIn() {
        if (!isServer) {
            return;
        }
        if (playerBeingTestedForConn != "Pass") {
            GameObject player = GameObject.Find(playerBeingTestedForConn);
            if (player != null) {

                Destroy(player.GetComponent<Player_Death>().Head, 6f);
                Destroy(player.GetComponent<PlayerMovement>().grabLedgeLHandTrans.gameObject, 6f);
                Destroy(player.GetComponent<PlayerMovement>().grabLedgeRHandTrans.gameObject, 6f);
                Destroy(player.GetComponent<Player_Camera>().playersPermBulletCamHitTrans.gameObject, 6f);
                Destroy(player.GetComponent<Player_Camera>().PlayerCam.gameObject, 6f);
                Destroy(player.GetComponent<Player_Camera>().camLookAtLerpToTrans.gameObject, 6f);



                player.GetComponent<NetworkIdentity>().clientAuthorityOwner.Disconnect();
                NetworkServer.Destroy(player);



            }

        }

        checkPlayersForConnIterator++;
        CheckNextPlayerForConn();
    }
    /// <summary>
    /// Index into the Player_TestForConnection list for the current check pass.
    /// </summary>
    public int checkPlayersForConnIterator;
    /// <summary>
    /// Tests the player at the iterator: it sends RpcTestConn, records the player's name and
    /// schedules the removal check. Past the end of the list, it resets the iterator to 0 and the
    /// name to "Pass", which ends the pass. The list is fetched again at each step, so players
    /// joining or leaving during a pass shift the indices.
    /// </summary>
    void CheckNextPlayerForConn() {
        if (!isServer) {
            return;
        }

        Player_TestForConnection[] playersToCheck = FindObjectsOfType<Player_TestForConnection>();

        if (checkPlayersForConnIterator < playersToCheck.Length) {
            playersToCheck[checkPlayersForConnIterator].CallRpcTestConn();
            playerBeingTestedForConn = playersToCheck[checkPlayersForConnIterator].name;
            Invoke("ServerRemovePlayerWithoutConnIfNoReplyIn", 3.0f);
        } else {
            checkPlayersForConnIterator = 0;
            playerBeingTestedForConn = "Pass";
        }
    }
    /// <summary>
    /// Name of the player awaiting a test reply; "Pass" means none.
    /// </summary>
    public string playerBeingTestedForConn = "Pass";
    /// <summary>
    /// Runs every ten seconds on the server. It updates the send rate and starts a connection pass
    /// when the network manager's player count differs from the number of player objects. After 30
    /// seconds, if no player objects exist, it switches to the lobby.
    /// </summary>
    void ServerCheckForDroppedPlayers() {
        this.SetNetSendRateBasedOnNumOfConnections();

        Player_TestForConnection[] playersToCheck = FindObjectsOfType<Player_TestForConnection>();
        if (netManager.numPlayers != playersToCheck.Length) {
            //network player disconnect sometimes doesn't get detected by the client, so check and remove connected net player that don't have 
            // a player gameobject to attach to
            CheckNextPlayerForConn();
        }
        if (Time.time > 30 && playersToCheck.Length < 1) {
            //after 30 seconds no player game objects exist
            netManager.ServerChangeScene("Level0_Lobby");
            SetServerSettingsFromPlayerPrefs();
        }
    }
    /// <summary>
    /// Returns true and stamps the time when at least 1 / maxNetUpdatesSentEachSec seconds have
    /// passed. At 20 per second the gap is 0.05 s, so calls at 1.00 and 1.03 give true, then false.
    /// </summary>
    public bool LimitMaxUpdatesSentPerSecond() {
        if (Mathf.Abs(Time.time - lastNetUpdatesSentTime) < 1.0 / maxNetUpdatesSentEachSec) {
            return false;
        }
        lastNetUpdatesSentTime = Time.time;
        return true;
    }
    float lastNetUpdatesSentTime;
    /// <summary>
    /// Server only. Under 5 players the rate is 40. From 5 players up it is 40 / (numPlayers / 4)
    /// in integer division: 5 to 7 players give 40, 8 to 11 give 20, and 12 to 15 give 13. The
    /// synced value is written only when it differs.
    /// </summary>
    void SetNetSendRateBasedOnNumOfConnections() {
        if (!isServer || netManager == null) {
            return;
        }

        if (netManager.numPlayers < 5) {
            if (maxNetUpdatesSentEachSec != 40) {
                NetworkmaxNetUpdatesSentEachSec = 40f;
            }
        } else {
            if (maxNetUpdatesSentEachSec != (40 / (netManager.numPlayers / 4))) {
                NetworkmaxNetUpdatesSentEachSec = (40 / (netManager.numPlayers / 4));
            }
        }
    }

    /// <summary>
    /// Smoothed FPS from EscapeMenu. The previous reading starts at 60, so the first check compares
    /// the current fps plus 60.
    /// </summary>
    float fps;
    float lastFPScheckResults = 60;
    /// <summary>
    /// Every ten seconds, if this reading plus the previous one is under 80 (35 + 40 = 75), each
    /// Player_OptimizeForFPS switches shadows with "colShad". At Beautiful quality or above, the
    /// shadow distance also drops to 70; otherwise it returns to 120 at those quality levels. The
    /// reading is then kept for the next check.
    /// </summary>
    void CheckFPSoptimise() {
        if (fps + lastFPScheckResults < 80) {//Fps is lower since last two times chcked, try optimise
            Player_OptimizeForFPS[] players = FindObjectsOfType<Player_OptimizeForFPS>();
            foreach (var item in players) {
                item.ShadowConfigure("colShad");
            }
            if (QualitySettings.GetQualityLevel() >= (int)QualityLevel.Beautiful) {

                if (QualitySettings.shadowDistance != 70f) {
                    QualitySettings.shadowDistance = 70f;
                }
            }
        } else {//put back to high
            if (QualitySettings.GetQualityLevel() >= (int)QualityLevel.Beautiful) {
                if (QualitySettings.shadowDistance != 120f) {
                    QualitySettings.shadowDistance = 120f;
                }
            }

        }
        lastFPScheckResults = fps;
    }
    /// <summary>
    /// Gap between the last two frames accepted by UpdateCap.
    /// </summary>
    public float timeSinceLastUpdate;
    float timeOfLastUpdate;
    /// <summary>
    /// Unloads unused assets and clears the asset cache.
    /// </summary>
    void FreeUpMemory() {
        Resources.UnloadUnusedAssets();
        Caching.CleanCache();
    }
    /// <summary>
    /// Appends a timestamped line to DedServerLog.txt next to the build. On macOS dataPath is
    /// inside the app bundle, so the path climbs two levels; on Windows it climbs one level out of
    /// the data folder.
    /// </summary>
    public void WriteToDedServerLog(string _text) {
        string dataPath = Application.dataPath;
        if (Application.platform == RuntimePlatform.OSXPlayer) {
            dataPath += "/../../";
        } else if (Application.platform == RuntimePlatform.WindowsPlayer) {
            dataPath += "/../";
        }

        var dateTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        string text = (dateTime + " " + _text);
        using (System.IO.StreamWriter file = new System.IO.StreamWriter(dataPath + "/" + "DedServerLog.txt", true)) {
            file.WriteLine(text);
        }
    }
    /// <summary>
    /// Reads DedIP.txt from the same folder as the log and returns true if any line equals the
    /// address exactly; lines are not trimmed. FileMode.Open throws if the file does not exist.
    /// </summary>
    public bool CheckIPsMatch(string _ip) {
        bool ipIsListed = false;

        string dataPath = Application.dataPath;
        if (Application.platform == RuntimePlatform.OSXPlayer) {
            dataPath += "/../../";
        } else if (Application.platform == RuntimePlatform.WindowsPlayer) {
            dataPath += "/../";
        }

        string ip;
        System.IO.FileStream file = new System.IO.FileStream(dataPath + "/" + "DedIP.txt", System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
        System.IO.StreamReader sr = new System.IO.StreamReader(file, System.Text.Encoding.UTF8, true, 128);

        while ((ip = sr.ReadLine()) != null) {
            if (ip == _ip) {
                ipIsListed = true;
            }
        }
        sr.Close();

        return ipIsListed;
    }
    void UNetVersion() { }
}
