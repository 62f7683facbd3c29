/*
 * Runs the main menu scene. Start connects the UI controls to their handlers and restores each
 * setting from PlayerPrefs, writing a default for any key that is missing. Each change handler
 * writes its value back to the same key, so the next load shows it again. Start also schedules
 * timed calls by name with Invoke and InvokeRepeating. These refresh the legacy master server
 * list, poll it for a dedicated server's address, open a UDP multicast listener for a local
 * server's announcement, and try a fallback connection. Hosting and joining go through a
 * NetManagerPlayerSelector that Awake finds in the scene. Update animates the music figure, the
 * lighting fade and the spinning piece every frame.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.UI;

using System.Net.Sockets;
using System.Net;

using System;
using System.Text;
using System.Net.Mail;
using System.Net.Security; 

using UnityEngine.SceneManagement;

public partial class MainMenu : MonoBehaviour
{

    /// <summary>
    /// Set to true in Start when the command line carries the dedicated-server flag. When true, the
    /// menu mutes audio and hosts after 3 seconds instead of polling the master server list.
    /// </summary>
    public bool isDedicatedServer = false;

    /// <summary>
    /// When true, Start shows the support set button and turns both support preferences on the
    /// first time they are read.
    /// </summary>
    public bool isSup = false;

    /// <summary>
    /// Start overwrites this from the command line in dedicated-server mode.
    /// </summary>
    private string ExternalIP_DedServer = "203.0.113.10";



    /// <summary>
    /// Written by ServerLookup on a socket worker thread, not on Unity's main thread.
    /// </summary>
    string server_ip;

    /// <summary>
    /// Created once by StartGameClient. EndReceive reuses remote_end as its out parameter, so after
    /// a receive it holds the sender's endpoint instead of the bind endpoint.
    /// </summary>
    UdpClient udp_client;
    IPEndPoint remote_end;


    /// <summary>
    /// StartGameClient is invoked every 0.1 seconds. This flag makes only its first call open the
    /// socket.
    /// </summary>
    bool startBrodcastHasRun = false;
    bool clientStartHasRun = false;

    /// <summary>
    /// The UNET port, used both by HostDedicatedServer and by ButtonJoin, so host and joiner agree
    /// on it.
    /// </summary>
    public int hostPort = 7777;
    /// <summary>
    /// The legacy Network port, used by HostDedicatedServer and by the fallback connect to the last
    /// saved dedicated server.
    /// </summary>
    public int brodcastServerIPServerPort = 7776;

    public GameObject playerPrefab;

    public Transform spinningCenterPieceTrans;

    public NetManagerPlayerSelector netManager;

    /// <summary>
    /// Passed as the comment field when registering with the master server.
    /// </summary>
    public string currentVersionString = "plaToon 0.71b";
    /// <summary>
    /// The game type must be the same in RegisterHost and RequestHostList, or the host never shows
    /// up in the polled list.
    /// </summary>
    string masterServerListGameTypeString = "plaToonDedServer";

    public Button buttonHost;
    public Button buttonHostInternet;
    public InputField inputFieldServerName;
    public Text textServerName;

    public Button buttonJoinByIP;
    public InputField inputFieldIP;
    public Text textIP;

    public Button buttonQuit;
    public Button buttonHomepage;
    public Button supportBuy;

    public Button buttonSM_FB;

    public Button buttonSM_IG;

    public Button buttonSM_Patreon;

    public Button buttonSM_PayPalDonate;

    public Button buttonSM_Home;

    public Button buttonSM_Twitter;

    public Button buttonSM_Steam;

    public Button buttonSM_YouTube;

    public Dropdown dropdownGameMode;
    public Text textRoundTime;
    public Text textFlagCapLimit;
    public Slider sliderRoundTime;
    public Slider sliderFlagCaptureLimit;

    public Toggle toggleFriendlyFire;

    public InputField inputFieldPlayerName;
    public Text textPlayerName;

    public Button buttonPlayerModel1;
    public Button buttonPlayerModel2;

    public Toggle toggleGameModeCTF;
    public Toggle toggleGameModeDM;

    public Toggle toggleBloodEffects;

    /// <summary>
    /// These mirror the PlayerPrefs keys of the same names, and those keys are what persist between
    /// sessions.
    /// </summary>
    public int FriendlyFire_0off_1on = 0;
    public float serverRoundTime = 7f;
    public int serverFlagCapLimit = 3;
    public int BloodEffects_0off_1on = 1;

    public int GameModeID_1DM_2CTF = 1;

    public bool isGameModeCTF = false;
    public bool isGameModeDM = false;

    string playerName = "Player Name";
    string playerModel = "US";

    /// <summary>
    /// These flags gate which IMGUI option panel the options methods draw. BackButton clears all of
    /// them.
    /// </summary>
    private bool isFirstMenu = true;

    bool isOptionsMenu = false;
    bool isGraphicOptionsMenu = false;
    bool isAudioOptionsMenu = false;
    bool isControlsOptionsMenu = false;

    Menu_Character menuCharacterScript;

    private int server_port = 5000;
    /// <summary>
    /// The local port the multicast listener binds to in StartGameClient.
    /// </summary>
    private int startup_port = 5100;
    private IPAddress group_address = IPAddress.Parse("224.0.0.224");
    float gameVolume = 1f;
    string serverName = "Server Name";
    public string serverToConnectToIP = "Null";
    public int serverToConnectToPort = 0;
    private string JoinByIpIP = "192.168.0.129";

    public AudioClip[] menuMusicClips;
    public AudioSource menuMusicAudioSource;
    public float menuMusicVolume = 0f;

    public Transform musicMansArmsTrans;

    public Light sun;
    public Light spotLight;
    public Light pointLight;

    float lightingChangeSpeed = 0.2f;
    /// <summary>
    /// Climbs from 0 toward 1 at lightingChangeSpeed per second. At 0.2 the lighting fade takes
    /// about 5 seconds.
    /// </summary>
    float lightingPersentage1to0 = 1f;
    float lightingPersentage0to1 = 0f;

    public float ambiantLevel = 0f;

    public Text playDateText;
    public InputField sendMeMessageInputField;
    public InputField sendMeMessageNameInputField;
    public InputField sendMeMessageEmailInputField;
    public Text sendMeMessageText;
    public Button sendMeMessageButton;
    public Text typedMessageText;
    public EmailTextComments emailCommnentScript;
    public Button hostButtonFirst;

    bool isArmPumpUp = false;
    public Toggle musicToggle;
    public AudioSource musicManAudioScrouse;
    public Transform musicMan;
    public Transform musicManOnScreenTrans;
    public Transform musicManOnScreenBackTrans;
    public Transform musicManOffScreenTrans;
    public Transform musicManMoveToTargetTrans;
    public Slider musicManVolumeSlider;

    public GameObject supHat, supHat2, helmet;
    public Toggle supHatToggle;

    public GameObject SupDisplaySet;
    public Toggle supSeedsToggle;
    public Button openSupportSetButton;

    bool isStillSearchingForServerDed = true;
    bool isStillSearchingForServerLAN = true;
    bool isStillSearchingForServerOnline = true;

    bool isBlinkingAutoSearchMessage = true;

    /// <summary>
    /// Listeners are attached before preferences are restored. Setting a slider or toggle value
    /// from a preference therefore fires its handler, which writes the same value back to the same
    /// key.
    /// </summary>
    void Start()
    {

        // Stays hidden unless isSup is set or both support preferences already exist, as the
        // branches further down decide.
        openSupportSetButton.gameObject.SetActive(false);
        SupDisplaySet.SetActive(false);

        // Starts off-screen. From here Update moves the figure toward a position derived from the
        // music slider.
        musicMan.position = musicManOffScreenTrans.position;
        musicManMoveToTargetTrans = musicManOnScreenTrans;

        supHatToggle.onValueChanged.AddListener(OnSupHatToggle);

        supSeedsToggle.onValueChanged.AddListener(OnSupSeedsToggle);

        openSupportSetButton.onClick.AddListener(OnSupportButtonClick);


        sendMeMessageInputField.onValueChanged.AddListener(onMessageChanged);
        // The send button and the name and email fields appear only after the user types a
        // message, through onMessageChanged.
        sendMeMessageButton.gameObject.SetActive(false);
        sendMeMessageNameInputField.gameObject.SetActive(false);
        sendMeMessageEmailInputField.gameObject.SetActive(false);


        // Both host buttons stay hidden until hostButtonFirst is clicked; OnHostButtonClick then
        // swaps it for them.
        buttonHost.gameObject.SetActive(false);
        buttonHostInternet.gameObject.SetActive(false);
        hostButtonFirst.onClick.AddListener(OnHostButtonClick);


        emailCommnentScript = gameObject.GetComponent<EmailTextComments>();
        sendMeMessageButton.onClick.AddListener(SendMeMessage);

        playDateText.enabled = false;



        buttonHostInternet.onClick.AddListener(ButtonHostInternet);
        buttonHost.onClick.AddListener(ButtonHost);
        buttonJoinByIP.onClick.AddListener(ButtonJoin);
        buttonQuit.onClick.AddListener(ButtonQuit);
        buttonHomepage.onClick.AddListener(ButtonHomepage);
        supportBuy.onClick.AddListener(ButtonSupportBuy);

        buttonSM_FB.onClick.AddListener(ButtonSM_FB);
        buttonSM_Home.onClick.AddListener(ButtonSM_Home);
        buttonSM_IG.onClick.AddListener(ButtonSM_IG);
        buttonSM_Patreon.onClick.AddListener(ButtonSM_Patreon);
        buttonSM_Twitter.onClick.AddListener(ButtonSM_Twitter);
        buttonSM_Steam.onClick.AddListener(ButtonSM_Steam);
        buttonSM_YouTube.onClick.AddListener(ButtonSM_YouTube);
        buttonSM_PayPalDonate.onClick.AddListener(ButtonSM_PayPalDonate);


        buttonPlayerModel1.onClick.AddListener(ButtonPlayerModel1);
        buttonPlayerModel2.onClick.AddListener(ButtonPlayerModel2);

        inputFieldPlayerName.characterLimit = 20;
        inputFieldServerName.characterLimit = 30;
        inputFieldIP.characterLimit = 30;

        sliderRoundTime.onValueChanged.AddListener(OnSliderRoundTimeChanged);
        dropdownGameMode.onValueChanged.AddListener(OnDropdownGameModeChange);
        toggleFriendlyFire.onValueChanged.AddListener(OnToggleFriendlyFireChange);
        toggleBloodEffects.onValueChanged.AddListener(OnToggleBloodEffectsChange);
        sliderFlagCaptureLimit.onValueChanged.AddListener(OnSliderFlagCaptureLimitChange);

        inputFieldPlayerName.onValueChanged.AddListener(OnInputFieldPlayerNameChange);
        inputFieldServerName.onValueChanged.AddListener(OnInputFieldServerNameChange);
        inputFieldIP.onValueChanged.AddListener(OnInputFieldJoinByIpIPChange);
        musicManVolumeSlider.onValueChanged.AddListener(OnMusicSlider);

        ShowMouseCursor();

        // GetFloat with a default returns the saved volume when one exists. The volume reaches
        // AudioListener only in the branch where the key already existed; otherwise the default is
        // saved.
        gameVolume = PlayerPrefs.GetFloat("Game Volume", gameVolume);
        if (PlayerPrefs.HasKey("Game Volume"))
        {
            AudioListener.volume = PlayerPrefs.GetFloat("Game Volume");
        }
        else
        {
            PlayerPrefs.SetFloat("Game Volume", gameVolume);
        }

        if (PlayerPrefs.HasKey("Player Name"))
        {
            playerName = PlayerPrefs.GetString("Player Name");
            textPlayerName.text = PlayerPrefs.GetString("Player Name");
            // This writes to the first child Text instead of InputField.text, so the field's
            // onValueChanged handler is not raised while restoring.
            inputFieldPlayerName.GetComponentInChildren<Text>().text = PlayerPrefs.GetString("Player Name");
            inputFieldPlayerName.GetComponentInChildren<Text>().fontSize = 14;
        }
        else
        {
            PlayerPrefs.SetString("Player Name", playerName);
        }

        // A missing model key defaults to "US", the same string ButtonPlayerModel1 stores.
        if (PlayerPrefs.HasKey("Player Model"))
        {
            playerModel = PlayerPrefs.GetString("Player Model");
            if (PlayerPrefs.GetString("Player Model") == "US")
            {
            }
            if (PlayerPrefs.GetString("Player Model") == "Rebel")
            {
            }
        }
        else
        {
            PlayerPrefs.SetString("Player Model", "US");
        }

        // A stored empty server name counts as missing and is replaced by the default. The
        // JoinByIpIP check below works the same way. An empty player name, by contrast, is
        // restored as empty.
        if (PlayerPrefs.HasKey("Server Name") && PlayerPrefs.GetString("Server Name") != string.Empty)
        {
            serverName = PlayerPrefs.GetString("Server Name");
            textServerName.text = PlayerPrefs.GetString("Server Name");
            inputFieldServerName.GetComponentInChildren<Text>().text = PlayerPrefs.GetString("Server Name");
            inputFieldServerName.GetComponentInChildren<Text>().fontSize = 14;
        }
        else
        {
            PlayerPrefs.SetString("Server Name", serverName);
        }

        if (PlayerPrefs.HasKey("JoinByIpIP") && PlayerPrefs.GetString("JoinByIpIP") != string.Empty)
        {
            JoinByIpIP = PlayerPrefs.GetString("JoinByIpIP");
            textIP.text = PlayerPrefs.GetString("JoinByIpIP");
            inputFieldIP.GetComponentInChildren<Text>().text = PlayerPrefs.GetString("JoinByIpIP");
            inputFieldIP.GetComponentInChildren<Text>().fontSize = 14;
        }
        else
        {
            PlayerPrefs.SetString("JoinByIpIP", JoinByIpIP);
        }


        if (PlayerPrefs.HasKey("serverFlagCapLimit"))
        {
            serverFlagCapLimit = PlayerPrefs.GetInt("serverFlagCapLimit");
            // Setting the slider value raises OnSliderFlagCaptureLimitChange, which saves the
            // rounded value and rewrites the label. A stored 3 gives "Flag Capture Limit: 3".
            sliderFlagCaptureLimit.value = (float)PlayerPrefs.GetInt("serverFlagCapLimit");
            textFlagCapLimit.text = "Flag Capture Limit: " + PlayerPrefs.GetInt("serverFlagCapLimit");
        }
        else
        {
            PlayerPrefs.SetInt("serverFlagCapLimit", Mathf.RoundToInt(sliderFlagCaptureLimit.value));
            textFlagCapLimit.text = "Flag Capture Limit: " + Mathf.RoundToInt(sliderFlagCaptureLimit.value);
        }


        if (PlayerPrefs.HasKey("serverRoundTime"))
        {
            serverRoundTime = PlayerPrefs.GetFloat("serverRoundTime");
            sliderRoundTime.value = PlayerPrefs.GetFloat("serverRoundTime");
            // The float is printed with ToString, so a stored 7 shows "Round Time: 7 Minutes" and
            // 7.5 shows "7.5".
            textRoundTime.text = "Round Time: " + PlayerPrefs.GetFloat("serverRoundTime").ToString() + " Minutes";
        }
        else
        {
            PlayerPrefs.SetFloat("serverRoundTime", sliderRoundTime.value);
            textRoundTime.text = "Round Time: " + sliderRoundTime.value.ToString() + " Minutes";
        }

        // The first time the support set is enabled, both support preferences default to on, which
        // shows the hats and hides the helmet.
        if (isSup)
        {
            openSupportSetButton.gameObject.SetActive(true);

            if (PlayerPrefs.HasKey("SupSeeds"))
            {
                if (PlayerPrefs.GetInt("SupSeeds") == 1)
                {
                    supSeedsToggle.isOn = true;
                }
                else
                {
                    supSeedsToggle.isOn = false;
                }
            }
            else
            {
                PlayerPrefs.SetInt("SupSeeds", 1);
                supSeedsToggle.isOn = true;
            }

            if (PlayerPrefs.HasKey("SupHat"))
            {
                if (PlayerPrefs.GetInt("SupHat") == 1)
                {
                    supHatToggle.isOn = true;
                    supHat.SetActive(true);
                    supHat2.SetActive(true);
                    helmet.SetActive(false);
                }
                else
                {
                    supHatToggle.isOn = false;
                    supHat.SetActive(false);
                    supHat2.SetActive(false);
                    helmet.SetActive(true);
                }
            }
            else
            {
                PlayerPrefs.SetInt("SupHat", 1);
                supHatToggle.isOn = true;
                supHat.SetActive(true);
                supHat2.SetActive(true);
                helmet.SetActive(false);
            }

        }
        else if (PlayerPrefs.HasKey("SupSeeds") && PlayerPrefs.HasKey("SupHat"))
        {
            openSupportSetButton.gameObject.SetActive(true);

            if (PlayerPrefs.GetInt("SupSeeds") == 1)
            {
                supSeedsToggle.isOn = true;
            }
            else
            {
                supSeedsToggle.isOn = false;
            }

            if (PlayerPrefs.GetInt("SupHat") == 1)
            {
                supHatToggle.isOn = true;
                supHat.SetActive(true);
                supHat2.SetActive(true);
                helmet.SetActive(false);
            }
            else
            {
                supHatToggle.isOn = false;
                supHat.SetActive(false);
                supHat2.SetActive(false);
                helmet.SetActive(true);
            }
        }


        // The threshold is 0.1. A stored 0.05 silences the figure's source and sends it
        // off-screen, while 0.6 plays at 0.6. A first run saves 0.5.
        if (PlayerPrefs.HasKey("MenuMusic"))
        {
            if (PlayerPrefs.GetFloat("MenuMusic") > 0.1f)
            {
                musicManAudioScrouse.volume = PlayerPrefs.GetFloat("MenuMusic");
                musicManMoveToTargetTrans = musicManOnScreenTrans;
                musicManAudioScrouse.Play();

                musicManVolumeSlider.value = PlayerPrefs.GetFloat("MenuMusic");
            }
            else
            {
                musicManAudioScrouse.volume = 0f;
                musicManMoveToTargetTrans = musicManOffScreenTrans;
                musicManVolumeSlider.value = 0f;
            }
        }
        else
        {
            PlayerPrefs.SetFloat("MenuMusic", 0.5f);
            musicManVolumeSlider.value = 0.5f;
            musicManAudioScrouse.Play();
            musicManMoveToTargetTrans = musicManOnScreenTrans;
        }

        // The menu music source starts silent. LightingChange fades it in with the lighting.
        menuMusicAudioSource.volume = 0f;


        if (PlayerPrefs.HasKey("FriendlyFire_0off_1on"))
        {
            if (PlayerPrefs.GetInt("FriendlyFire_0off_1on") == 1)
            {
                toggleFriendlyFire.isOn = true;
            }
            else
            {
                toggleFriendlyFire.isOn = false;
            }
        }
        else
        {
            // On a first run, friendly fire defaults to on, and the toggle setter's handler saves
            // it again.
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 1);
            toggleFriendlyFire.isOn = true;
        }

        if (PlayerPrefs.HasKey("BloodEffects_0off_1on"))
        {
            BloodEffects_0off_1on = PlayerPrefs.GetInt("BloodEffects_0off_1on");
            if (BloodEffects_0off_1on == 1)
            {
                toggleBloodEffects.isOn = true;
            }
            else
            {
                toggleBloodEffects.isOn = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 1);
            toggleBloodEffects.isOn = true;
        }





        // "DM" maps to dropdown index 0 and "CTF" to index 1. Any other stored string leaves the
        // dropdown as it is.
        if (PlayerPrefs.HasKey("dropdownGameMode"))
        {
            if (PlayerPrefs.GetString("dropdownGameMode") == "DM")
            {
                dropdownGameMode.value = 0;
            }
            if (PlayerPrefs.GetString("dropdownGameMode") == "CTF")
            {
                dropdownGameMode.value = 1;
            }
        }
        else
        {
            // The default is saved without setting the dropdown, which keeps its editor value.
            PlayerPrefs.SetString("dropdownGameMode", "DM");
        }


        netManager.StartMatchMaker();
        // Invoke by method name means a renamed target fails only at runtime. The same applies to
        // every string-named Invoke below.
        InvokeRepeating("CheckForMatchMakerGames", 2f, 2f);







        // Any argument equal to the flag turns on dedicated-server mode.
        foreach (string arg in System.Environment.GetCommandLineArgs())
        {

            if (arg == "-isDedicatedServer")
            {
                isDedicatedServer = true;
                string[] args = System.Environment.GetCommandLineArgs();


                // Takes the second command-line argument and drops its first character. A value
                // passed with a leading dash loses only that dash.
                string badString = args[1];
                badString = badString.Remove(0, 1);
                ExternalIP_DedServer = badString;
            }
        }
        // Dedicated mode saves the mode, mutes audio and hosts after 3 seconds. Otherwise it polls
        // the master server list for a dedicated server's address after 7 seconds.
        if (isDedicatedServer)
        {
            PlayerPrefs.SetInt("isDedicatedServer", 1);
            AudioListener.volume = 0f;
            Invoke("HostDedicatedServer", 3f);
        }
        else
        {
            PlayerPrefs.SetInt("isDedicatedServer", 0);
            AudioListener.volume = 1f;
            Invoke("GetDedServerIPFromGumbySquad", 7f);
        }

        // Repeats every 0.1 seconds, but clientStartHasRun lets only the first call open the
        // listener.
        InvokeRepeating("StartGameClient", .1f, .1f);

        PlayerPrefs.SetInt("isFirstTimeLoading", 1);

        // The list is requested every 10 seconds. The results arrive later and are read through
        // PollHostList.
        InvokeRepeating("RefreshDedicatedServerList", 1f, 10f);

        InvokeRepeating("BlinkAutoSearch", .7f, 0.7f);
        // This is the fallback connect. It only acts if no host list has arrived by the time it
        // runs.
        Invoke("If7SecondsHasPassedAndMasterServerListNotFound", 4f);

        PlayerPrefs.SetInt("isFirstTimeSpawning", 1);

        // Ends any network session still active when the menu starts. The UNET host, legacy server
        // and client states are each checked separately.
        if (NetworkClient.active && NetworkServer.active)
        {
            netManager.StopHost();

        }

        if (Network.isServer)
        {
            Network.Disconnect();
        }

        if (Network.isClient)
        {
            netManager.StopClient();
        }

    }

    /// <summary>
    /// Runs before Start. It replaces any inspector-assigned netManager with the instance found in
    /// the scene, so every later call uses that one.
    /// </summary>
    void Awake()
    {
        ShowMouseCursor();
        netManager =
            (NetManagerPlayerSelector)FindObjectOfType(typeof(NetManagerPlayerSelector));

        if (NetworkClient.active && NetworkServer.active)
        {
            netManager.StopHost();

        }

        if (Network.isServer)
        {
            Network.Disconnect();
        }

        if (Network.isClient)
        {
            netManager.StopClient();
        }
    }

    void sendIP()
    {
        DebugConsole.Log("SendIP");
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.F11))
        {
        }

        // Above 0.1 the target slides between the back and front marks by the slider value, so 0.5
        // gives the midpoint. At 0.1 or below the figure heads off-screen. It moves at 3 units per
        // second.
        Vector3 _musicManTargetPos = Vector3.zero;



        if (musicManVolumeSlider.value > 0.1f)
        {
            _musicManTargetPos = Vector3.Lerp(musicManOnScreenBackTrans.position, musicManOnScreenTrans.position, musicManVolumeSlider.value);
        }
        else
        {
            _musicManTargetPos = musicManOffScreenTrans.position;
        }

        musicMan.position = Vector3.MoveTowards(musicMan.position, _musicManTargetPos, 3f * Time.deltaTime);


        LightingChange();

        // F12 hosts a dedicated server from the menu, the same path dedicated mode takes after 3
        // seconds.
        if (Input.GetKeyDown(KeyCode.F12))
        {
            HostDedicatedServer();
        }

        // 30 degrees per second around the vertical axis, independent of frame rate.
        spinningCenterPieceTrans.transform.Rotate(0f, 30f * Time.deltaTime, 0f);

        // The cursor is unlocked and shown every frame while this scene is loaded.
        if (Application.loadedLevelName == "MainMenu")
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        // Escape in the main menu ends the process immediately, without the normal application
        // quit, so the preferences are written to disk first.
        if (Application.loadedLevelName == "MainMenu" && Input.GetKeyDown(KeyCode.Escape))
        {
            PlayerPrefs.Save();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

    }

    /// <summary>
    /// Mirrors the typed message into typedMessageText, which SendMeMessage reads, and reveals the
    /// send controls on the first keystroke.
    /// </summary>
    void onMessageChanged(string _typed)
    {
        typedMessageText.text = _typed;
        sendMeMessageButton.gameObject.SetActive(true);
        sendMeMessageNameInputField.gameObject.SetActive(true);
        sendMeMessageEmailInputField.gameObject.SetActive(true);
    }

    /// <summary>
    /// Async receive callback on a worker thread: it stores the sender's address of the first
    /// multicast packet and does not start another receive, so only one packet is ever read.
    /// Closing the listener at destroy ends a pending receive here (disposed or aborted), with
    /// nothing read.
    /// </summary>
    public void ServerLookup(System.IAsyncResult ar)
    {
        try
        {
            udp_client.EndReceive(ar, ref remote_end);
            // The address comes from remote_end after EndReceive has filled it with the sender.
            server_ip = remote_end.Address.ToString();
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SocketException e) when (e.SocketErrorCode == SocketError.OperationAborted)
        {
        }
    }

    /// <summary>
    /// Joins the multicast group on startup_port (5100) to hear a local server's announcement.
    /// The port is shared with other listeners on the machine; OnDestroy closes this one when
    /// the menu is left.
    /// </summary>
    public void StartGameClient()
    {
        if (!clientStartHasRun)
        {
            clientStartHasRun = true;
            remote_end = new IPEndPoint(IPAddress.Any, startup_port);

            udp_client = new UdpClient();
            // ReuseAddress has to be set before Bind for the shared port to be accepted.
            udp_client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp_client.Client.Bind(remote_end);
            // The group can be joined only after binding, because membership attaches to the bound
            // socket.
            udp_client.JoinMulticastGroup(group_address);

            udp_client.BeginReceive(new AsyncCallback(ServerLookup), null);
        }
    }

    /// <summary>
    /// udp_client is still null if the menu is destroyed before the first StartGameClient call.
    /// </summary>
    void OnDestroy()
    {
        if (udp_client != null)
        {
            udp_client.Close();
        }
    }

    /// <summary>
    /// Reads dropdownGameMode.value instead of _index; both hold the new index. Only indices 0 and
    /// 1 are saved.
    /// </summary>
    void OnDropdownGameModeChange(int _index)
    {
        if (dropdownGameMode.value == 0)
        {
            PlayerPrefs.SetString("dropdownGameMode", "DM");
        }
        if (dropdownGameMode.value == 1)
        {
            PlayerPrefs.SetString("dropdownGameMode", "CTF");
        }
    }
    /// <summary>
    /// The raw value is saved even at 0.1 or below, so Start later reads it as silent and
    /// off-screen.
    /// </summary>
    void OnMusicSlider(float _f)
    {


        if (_f > 0.1f)
        {
            PlayerPrefs.SetFloat("MenuMusic", _f);
            musicManAudioScrouse.volume = _f;
            musicManMoveToTargetTrans = musicManOnScreenTrans;
        }
        else
        {
            PlayerPrefs.SetFloat("MenuMusic", _f);
            musicManAudioScrouse.volume = 0f;
            musicManMoveToTargetTrans = musicManOffScreenTrans;
        }



    }
    void OnSupSeedsToggle(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("SupSeeds", 1);
        }
        else
        {
            PlayerPrefs.SetInt("SupSeeds", 0);
        }
    }
    /// <summary>
    /// Keeps the hats and the helmet mutually exclusive, matching the restore branches in Start.
    /// </summary>
    void OnSupHatToggle(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("SupHat", 1);
            supHat.SetActive(true);
            supHat2.SetActive(true);
            helmet.SetActive(false);
        }
        else
        {
            PlayerPrefs.SetInt("SupHat", 0);
            supHat.SetActive(false);
            supHat2.SetActive(false);
            helmet.SetActive(true);
        }
    }


    /// <summary>
    /// Stores 1 or 0 under the key Start reads. The toggle's bool is the only source.
    /// </summary>
    void OnToggleFriendlyFireChange(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 1);
        }

        if (!_bool)
        {
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 0);
        }
    }


    void OnToggleBloodEffectsChange(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 1);
        }

        if (!_bool)
        {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 0);
        }
    }

    void OnToggleToolTipChange(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("ToolTip", 1);
        }

        if (!_bool)
        {
            PlayerPrefs.SetInt("ToolTip", 0);
        }
    }

    /// <summary>
    /// The raw slider value is saved, and Start feeds it back into the slider.
    /// </summary>
    void OnSliderRoundTimeChanged(float _float)
    {
        serverRoundTime = _float;
        PlayerPrefs.SetFloat("serverRoundTime", _float);
        textRoundTime.text = "Round Time: " + _float.ToString() + " Minutes";

    }

    /// <summary>
    /// The value is rounded before saving, so 2.6 is stored and shown as 3.
    /// </summary>
    void OnSliderFlagCaptureLimitChange(float _float)
    {
        serverFlagCapLimit = Mathf.RoundToInt(_float);
        PlayerPrefs.SetInt("serverFlagCapLimit", Mathf.RoundToInt(_float));
        textFlagCapLimit.text = "Flag Capture Limit: " + Mathf.RoundToInt(_float).ToString();

    }

    /// <summary>
    /// Every keystroke is saved at once. An empty player name stays empty on the next load, while
    /// empty server name and IP values are reset by Start.
    /// </summary>
    void OnInputFieldPlayerNameChange(string _string)
    {
        PlayerPrefs.SetString("Player Name", _string);
        playerName = _string;

    }
    void OnInputFieldServerNameChange(string _string)
    {
        PlayerPrefs.SetString("Server Name", _string);
        serverName = _string;
    }
    void OnInputFieldJoinByIpIPChange(string _string)
    {
        PlayerPrefs.SetString("JoinByIpIP", _string);
        // ButtonJoin connects to this value, so the address in use is always the one last typed.
        JoinByIpIP = _string;
    }

    /// <summary>
    /// Starts the UNET host on hostPort, then a legacy Network server for 16 connections on the
    /// broadcast port, using NAT when there is no public address. It then registers with the master
    /// server under the game type that RefreshDedicatedServerList queries.
    /// </summary>
    void HostDedicatedServer()
    {
        netManager.networkPort = hostPort;
        netManager.StartHost();

        Network.InitializeServer(16, brodcastServerIPServerPort, !Network.HavePublicAddress());
        MasterServer.RegisterHost(masterServerListGameTypeString, "plaToon Public Server", currentVersionString);
    }

    void OnSupportButtonClick()
    {

        SupDisplaySet.SetActive(true);
        openSupportSetButton.gameObject.SetActive(false);
    }


    /// <summary>
    /// Leaves netManager.networkPort at whatever value it already holds.
    /// </summary>
    void ButtonHost()
    {

        netManager.StartHost();

    }
    /// <summary>
    /// Marks this player as not the host, then connects to the typed address on hostPort.
    /// </summary>
    void ButtonJoin()
    {



        PlayerPrefs.SetInt("IsHost", 0);
        netManager.networkAddress = JoinByIpIP;

        netManager.networkPort = hostPort;
        netManager.StartClient();
        Debug.Log("join method called");
    }

    /// <summary>
    /// Uses the same save-then-kill exit as the Escape key in Update.
    /// </summary>
    void ButtonQuit()
    {
        PlayerPrefs.Save();
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// This and the following button handlers each open a fixed page in the system browser.
    /// </summary>
    void ButtonHomepage()
    {
        Application.OpenURL("http://www.gamestudio.example");
        return;
    }

    void ButtonSM_Twitter()
    {
        Application.OpenURL("https://twitter.com/gamestudio");
        return;
    }

    void ButtonSM_FB()
    {
        Application.OpenURL("https://www.facebook.com/gamestudio");
        return;
    }

    void ButtonSM_Patreon()
    {
        Application.OpenURL("https://patreon.com/user?u=0000000");
        return;
    }

    void ButtonSM_IG()
    {
        Application.OpenURL("https://www.instagram.com/gamestudio/");
        return;
    }

    void ButtonSM_Home()
    {
        Application.OpenURL("http://www.gamestudio.example");
        return;
    }

    void ButtonSM_Steam()
    {
        Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=000000000");
        return;
    }

    void ButtonSM_YouTube()
    {
        Application.OpenURL("https://www.youtube.com/playlist?list=PLACEHOLDER_PLAYLIST");
        return;
    }
    void ButtonSM_PayPalDonate()
    {
        Application.OpenURL("http://www.gamestudio.example/about.html");
        return;
    }

    void ButtonSupportBuy()
    {
        Application.OpenURL("http://sites.fastspring.com/gamestudio/instant/plaToon");
    }

    /// <summary>
    /// The model string is read back from "Player Model" by Start.
    /// </summary>
    void ButtonPlayerModel1()
    {
        PlayerPrefs.SetString("Player Model", "US");
    }

    void ButtonPlayerModel2()
    {
        PlayerPrefs.SetString("Player Model", "Rebel");
    }

    void ShowMouseCursor()
    {
        Cursor.visible = true;
    }

    void RefreshDedicatedServerList()
    {
        MasterServer.RequestHostList(masterServerListGameTypeString);
    }
    /// <summary>
    /// Each host overwrites the same key, so with two hosts listed the second host's first IP is
    /// kept. A null list saves nothing.
    /// </summary>
    void GetDedServerIPFromGumbySquad()
    {
        if (MasterServer.PollHostList() != null)
        {
            foreach (HostData nextHostData in MasterServer.PollHostList())
            {
                PlayerPrefs.SetString("LastDedServerIP", nextHostData.ip[0]);
            }
        }
    }

    void OnConnectedToServer()
    {

    }

    void OnFailedToConnect(NetworkConnectionError error)
    {
    }



    /// <summary>
    /// The literal port 7776 matches the default broadcast port. The host's external IP is passed
    /// as the registration comment.
    /// </summary>
    void StartServer(string _serverName)
    {
        Network.InitializeServer(16, 7776, !Network.HavePublicAddress());
        MasterServer.RegisterHost(masterServerListGameTypeString, _serverName, Network.player.externalIP);
    }

    void OnServerInitialized()
    {

    }

    /// <summary>
    /// Shows the cursor but confines it to the window.
    /// </summary>
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        Debug.Log("Disconnected from server: " + info);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
    }

    /// <summary>
    /// Queries the "DM" game type, which differs from masterServerListGameTypeString, so it lists
    /// different hosts than RefreshDedicatedServerList.
    /// </summary>
    void RefreshHostsList()
    {
        MasterServer.RequestHostList("DM");
    }

    /// <summary>
    /// Uses IMGUI calls, which work only when run from OnGUI. Choosing a panel clears the other
    /// panel flags, so one panel shows at a time.
    /// </summary>
    void OptionsMenu()
    {
        if (isOptionsMenu)
        {
            if (GUI.Button(new Rect(10, (Screen.height / 2) - 100, 150, 25), "Graphics Options"))
            {
                isGraphicOptionsMenu = true;
                isAudioOptionsMenu = false;
                isControlsOptionsMenu = false;
            }

            if (GUI.Button(new Rect(10, (Screen.height / 2) - 50, 150, 25), "Audio Options"))
            {
                isGraphicOptionsMenu = false;
                isAudioOptionsMenu = true;
                isControlsOptionsMenu = false;
            }
        }
    }

    public void ControlsOptions()
    {
        if (isControlsOptionsMenu)
        {
            GUI.Label(new Rect(300f, (Screen.height / 2) - 125, 150, 25), "Mouse Sensitivity");

            if (GUI.Button(new Rect(300f, (Screen.height / 2) - 100, 150, 25), "Mouse Sensitivity"))
            {

            }

            GUI.Label(new Rect(300f, (Screen.height / 2) - 100, 150, 25), "Movement");

            GUI.Label(new Rect(300f, (Screen.height / 2) - 75, 150, 25), "Combat");
        }
    }

    /// <summary>
    /// Indexes quality names 0 to 5, so the project needs at least six quality levels. The chosen
    /// index is saved under "Game Graphics", and expensive changes are applied at once.
    /// </summary>
    public void GraphicsOptions()
    {
        if (isGraphicOptionsMenu)
        {
            GUI.Label(new Rect(300f, (Screen.height / 2) - 125, 150, 25), "Graphics Quality");

            if (GUI.Button(new Rect(300f, (Screen.height / 2) - 100, 150, 25), QualitySettings.names[0]))
            {
                QualitySettings.SetQualityLevel(0, true);
                PlayerPrefs.SetInt("Game Graphics", 0);
            }

            if (GUI.Button(new Rect(300f, (Screen.height / 2) - 50, 150, 25), QualitySettings.names[1]))
            {
                QualitySettings.SetQualityLevel(1, true);
                PlayerPrefs.SetInt("Game Graphics", 1);
            }

            if (GUI.Button(new Rect(300f, (Screen.height / 2), 150, 25), QualitySettings.names[2]))
            {
                QualitySettings.SetQualityLevel(2, true);
                PlayerPrefs.SetInt("Game Graphics", 2);
            }

            if (GUI.Button(new Rect(300f, (Screen.height / 2) + 50, 150, 25), QualitySettings.names[3]))
            {
                QualitySettings.SetQualityLevel(3, true);
                PlayerPrefs.SetInt("Game Graphics", 3);
            }

            if (GUI.Button(new Rect(300f, (Screen.height / 2) + 100, 150, 25), QualitySettings.names[4]))
            {
                QualitySettings.SetQualityLevel(4, true);
                PlayerPrefs.SetInt("Game Graphics", 4);
            }

            if (GUI.Button(new Rect(300f, (Screen.height / 2) + 150, 150, 25), QualitySettings.names[5]))
            {
                QualitySettings.SetQualityLevel(5, true);
                PlayerPrefs.SetInt("Game Graphics", 5);
            }
        }
    }

    /// <summary>
    /// On every GUI pass the slider value is pushed to AudioListener and saved. The label rounds to
    /// two places, so 0.456 shows as 0.46.
    /// </summary>
    public void AudioOptions()
    {
        if (isAudioOptionsMenu)
        {
            GUI.Label(new Rect(Screen.width / 2, (Screen.height / 2) - 20, Screen.width / 2, 25), "Audio Volume");

            gameVolume = GUI.HorizontalSlider(new Rect(Screen.width / 2, (Screen.height / 2), (Screen.width / 2) - 35, 25), gameVolume, 0f, 1f);

            GUI.Label(new Rect(Screen.width - 35, (Screen.height / 2) - 5, 50, 25), string.Empty + Math.Round(gameVolume, 2));

            AudioListener.volume = gameVolume;
            PlayerPrefs.SetFloat("Game Volume", gameVolume);
        }
    }

    /// <summary>
    /// Shown only away from the first menu. It returns there and closes every option panel.
    /// </summary>
    void BackButton()
    {
        if (isFirstMenu == false)
        {
            if (GUI.Button(new Rect(10, Screen.height - 35, 150, 25), "Back"))
            {
                isFirstMenu = true;
                isOptionsMenu = false;

                isGraphicOptionsMenu = false;
                isAudioOptionsMenu = false;
                isControlsOptionsMenu = false;
            }
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps its factor, so a small overshoot past 1 does no harm. At factor 0.5 (2.5
    /// s) the sun is at 0.4 intensity and 12.5 degrees, ambient and reflection at 0.3, the spot at
    /// 3.75 and the point light at 0.5.
    /// </summary>
    void LightingChange()
    {
        if (lightingPersentage0to1 < 1)
        {
            lightingPersentage0to1 += lightingChangeSpeed * Time.deltaTime;
        }

        sun.intensity = Mathf.Lerp(0f, 0.8f, lightingPersentage0to1);
        sun.transform.localEulerAngles = new Vector3(Mathf.Lerp(-25f, 50f, lightingPersentage0to1), sun.transform.localEulerAngles.y, sun.transform.localEulerAngles.z);
        RenderSettings.ambientIntensity = Mathf.Lerp(0f, 0.6f, lightingPersentage0to1);
        RenderSettings.reflectionIntensity = Mathf.Lerp(0f, 0.6f, lightingPersentage0to1);
        spotLight.intensity = Mathf.Lerp(6.5f, 1f, lightingPersentage0to1);
        pointLight.intensity = Mathf.Lerp(1f, 0f, lightingPersentage0to1);

        // The menu music fades in alongside the lighting, up to the slider value, and stays silent
        // at 0.1 or below.
        if (musicManVolumeSlider.value > 0.1f)
        {
            menuMusicAudioSource.volume = Mathf.Lerp(0f, musicManVolumeSlider.value, lightingPersentage0to1);
        }
        else
        {
            menuMusicAudioSource.volume = 0f;
        }
    }

    /// <summary>
    /// Connects through legacy Network to the last saved dedicated server's IP on the broadcast
    /// port, but only if no host list has arrived, an IP was saved earlier, and no client is
    /// already connected.
    /// </summary>
    void If7SecondsHasPassedAndMasterServerListNotFound()
    {
        if (MasterServer.PollHostList() == null && PlayerPrefs.HasKey("LastDedServerIP"))
        {
            if (Network.isClient)
            {
                return;
            }
            Network.Connect(PlayerPrefs.GetString("LastDedServerIP"), brodcastServerIPServerPort);
        }
    }

    void SendMeMessage()
    {
        string _playerNameString = "CustName: ";
        string _email = sendMeMessageEmailInputField.text;
        string _name = sendMeMessageNameInputField.text;
        if (sendMeMessageEmailInputField.text != string.Empty)
        {
            _email = "Email: " + sendMeMessageEmailInputField.text + " ";
        }

        if (sendMeMessageNameInputField.text != string.Empty)
        {
            _name = "Name: " + sendMeMessageNameInputField.text + " ";
        }

        // A player name that is empty or still the default drops the whole "CustName: " part.
        // Without the key, the bare prefix stays. With player "A", name "B" and no email, message
        // "hi" gives "hi CustName: A Name: B  ".
        if (PlayerPrefs.HasKey("Player Name"))
        {
            if (PlayerPrefs.GetString("Player Name") != string.Empty && PlayerPrefs.GetString("Player Name") != "Player Name")
            {
                _playerNameString += PlayerPrefs.GetString("Player Name");
            }
            else
            {
                _playerNameString = string.Empty;
            }
        }

        string _finalString = typedMessageText.text + " " + _playerNameString + " " + _name + " " + _email;

        emailCommnentScript.SendEmail(_finalString);

        // Replaces the typed text with a confirmation and hides the send controls until the next
        // keystroke shows them again.
        typedMessageText.text = "Sent! Thank you. (if you are connected to the internet)";
        sendMeMessageButton.gameObject.SetActive(false);
        sendMeMessageNameInputField.gameObject.SetActive(false);
        sendMeMessageEmailInputField.gameObject.SetActive(false);

    }

    /// <summary>
    /// Swaps the first host button for the two hosting choices.
    /// </summary>
    void OnHostButtonClick()
    {
        hostButtonFirst.gameObject.SetActive(false);
        buttonHost.gameObject.SetActive(true);
        buttonHostInternet.gameObject.SetActive(true);
    }

    /// <summary>
    /// Flips every 0.7 seconds, as scheduled in Start.
    /// </summary>
    void BlinkAutoSearch()
    {
        isBlinkingAutoSearchMessage = !isBlinkingAutoSearchMessage;
    }




}
