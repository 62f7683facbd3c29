/*
 * Drives the main menu scene through the test host and checks what it reads from and writes to
 * PlayerPrefs, which widgets and labels it fills, how it hosts, joins, searches for matches and
 * queries the master server, how it sends feedback mail, and how it fades lights, music and the
 * music figure over time. Load builds the scene without stepping, so a test can change settings or
 * widgets before the menu's Start runs. Open adds one step so that Start has run. Timed behaviour
 * is checked by advancing the host clock with Host.Run to just before and just after the expected
 * moment. State reaches the assertions through PlayerPrefs, the network singletons, the GUI label
 * list and the host log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using netDumbster.smtp;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// The IMGUI label shown while the menu searches for internet matches. It blinks on and off by
    /// itself, so several tests look for it directly or remove it from label lists before comparing
    /// them exactly.
    /// </summary>
    const string Searching = "Searching for games online...";
    /// <summary>
    /// Positions of the music figure. With music off it ends at Off. With music on it rests at
    /// Lerp(Back, Front, volume): volume 0.8 gives z = 12 + (5 - 12) × 0.8 = 6.4, so (-2, 0, 6.4).
    /// </summary>
    static readonly Vector3 Off = new Vector3(-12f, 0f, 5f), Front = new Vector3(-2f, 0f, 5f), Back = new Vector3(-2f, 0f, 12f);

    // The menu scene built and awake, before its Start.
    MainMenu Load()
    {
        Host.LoadScene("MainMenu");
        return UnityEngine.Object.FindObjectOfType<MainMenu>();
    }

    /// <summary>
    /// One step after loading lets Start run. Tests that must change state that Start reads call
    /// Load and step themselves.
    /// </summary>
    MainMenu Open()
    {
        MainMenu menu = Load();
        Host.Step();
        return menu;
    }

    /// <summary>
    /// Polls up to 300 times, stepping the host and sleeping 10 ms of wall-clock time each pass, so
    /// about 3 seconds. This lets work on other threads or sockets finish, such as mail delivery or
    /// a UDP receive. The final assertion fails the test if the condition never became true.
    /// </summary>
    static void WaitFor(Func<bool> _done)
    {
        for (int i = 0; i < 300 && !_done(); i++)
        {
            Host.Step();
            Thread.Sleep(10);
        }
        Assert.True(_done());
    }

    static int FreePort()
    {
        // Port 0 makes the OS pick an unused loopback port, which is read back and released.
        // Callers either start the SMTP server on it or leave it with nothing listening.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Each Application.OpenURL is logged as "OpenURL: " plus the address. Substring(9) drops that
    /// nine-character prefix, keeping the addresses in the order they were opened.
    /// </summary>
    static string[] Urls() => Host.Log.Where(l => l.StartsWith("OpenURL: ")).Select(l => l.Substring(9)).ToArray();

    /// <summary>
    /// Positions match within 0.01 units, and the actual vector goes into the failure message.
    /// </summary>
    static void AssertNear(Vector3 _expected, Vector3 _actual) => Assert.True(Vector3.Distance(_expected, _actual) < 0.01f, _actual.ToString());

    [Fact]
    public void M1_RestoresSavedSettings()
    {
        // Every setting is given a non-default value, so each restored widget can be told apart
        // from the first-run defaults.
        PlayerPrefs.SetString("Player Name", "Alice");
        PlayerPrefs.SetString("Server Name", "Alice's Game");
        PlayerPrefs.SetString("JoinByIpIP", "127.0.0.7");
        PlayerPrefs.SetInt("serverFlagCapLimit", 5);
        PlayerPrefs.SetFloat("serverRoundTime", 12f);
        PlayerPrefs.SetInt("FriendlyFire_0off_1on", 0);
        PlayerPrefs.SetInt("BloodEffects_0off_1on", 0);
        PlayerPrefs.SetString("dropdownGameMode", "CTF");
        MainMenu menu = Load();
        InputField[] fields = { menu.inputFieldPlayerName, menu.inputFieldServerName, menu.inputFieldIP };
        foreach (InputField field in fields)
        {
            // Setting the sizes to 30 between Load and the first step shows that Start itself sets
            // the text size of these fields to 14.
            field.GetComponentInChildren<Text>().fontSize = 30;
        }
        Host.Step();

        Assert.Equal(new[] { "Alice", "Alice's Game", "127.0.0.7" }, fields.Select(f => f.GetComponentInChildren<Text>().text));
        Assert.All(fields, f => Assert.Equal(14, f.GetComponentInChildren<Text>().fontSize));
        Assert.Equal(new[] { "Alice", "Alice's Game", "127.0.0.7" }, new[] { menu.textPlayerName.text, menu.textServerName.text, menu.textIP.text });
        Assert.Equal("Flag Capture Limit: 5", menu.textFlagCapLimit.text);
        Assert.Equal("Round Time: 12 Minutes", menu.textRoundTime.text);
        // Both sliders keep the saved in-range values unchanged.
        Assert.Equal((5f, 12f), (menu.sliderFlagCaptureLimit.value, menu.sliderRoundTime.value));
        Assert.False(menu.toggleFriendlyFire.isOn);
        Assert.False(menu.toggleBloodEffects.isOn);
        // A saved mode of CTF selects dropdown entry 1. M2 checks the reverse mapping from entry
        // to saved string.
        Assert.Equal(1, menu.dropdownGameMode.value);
    }

    [Fact]
    public void M1_FirstRunWritesTheDefaults()
    {
        // An empty saved server name or IP counts as missing.
        PlayerPrefs.SetString("Server Name", "");
        PlayerPrefs.SetString("JoinByIpIP", "");
        MainMenu menu = Open();

        // With nothing saved, Start writes a default for every key read here.
        Assert.Equal(1f, PlayerPrefs.GetFloat("Game Volume"));
        Assert.Equal(new[] { "Player Name", "US", "Server Name", "192.168.0.129", "DM" },
            new[] { "Player Name", "Player Model", "Server Name", "JoinByIpIP", "dropdownGameMode" }.Select(k => PlayerPrefs.GetString(k)));
        Assert.Equal((3, 7f, 0.5f), (PlayerPrefs.GetInt("serverFlagCapLimit"), PlayerPrefs.GetFloat("serverRoundTime"), PlayerPrefs.GetFloat("MenuMusic")));
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("FriendlyFire_0off_1on"), PlayerPrefs.GetInt("BloodEffects_0off_1on")));
        Assert.True(menu.toggleFriendlyFire.isOn && menu.toggleBloodEffects.isOn);
        // The three labels stay empty on first run. The defaults go to PlayerPrefs and the
        // widgets, not into these texts.
        Assert.Equal("", menu.textServerName.text + menu.textIP.text + menu.textPlayerName.text);
        Assert.Equal("Flag Capture Limit: 3", menu.textFlagCapLimit.text);
        Assert.Equal("Round Time: 7 Minutes", menu.textRoundTime.text);
        // Music plays from the first frame at the 0.5 default.
        Assert.True(menu.musicManAudioScrouse.isPlaying);
        Assert.Equal(0.5f, menu.musicManAudioScrouse.volume);
    }

    [Fact]
    public void M1_ListenersRegisteredFirstResaveClampedValues()
    {
        // Out-of-range values show the clamping: round time 50 becomes 30, flag limit 0 becomes 1
        // and music 2 becomes 1. Each clamped value is also written back to PlayerPrefs, which
        // needs the change listeners registered before the saved values are pushed into the
        // sliders.
        PlayerPrefs.SetFloat("serverRoundTime", 50f);
        PlayerPrefs.SetInt("serverFlagCapLimit", 0);
        PlayerPrefs.SetFloat("MenuMusic", 2f);
        PlayerPrefs.SetString("dropdownGameMode", "TDM");
        MainMenu menu = Open();

        Assert.Equal((30f, "Round Time: 30 Minutes"), (PlayerPrefs.GetFloat("serverRoundTime"), menu.textRoundTime.text));
        Assert.Equal((1, "Flag Capture Limit: 1"), (PlayerPrefs.GetInt("serverFlagCapLimit"), menu.textFlagCapLimit.text));
        Assert.Equal((1f, 1f), (PlayerPrefs.GetFloat("MenuMusic"), menu.musicManAudioScrouse.volume));
        // TDM selects entry 0, yet the saved string stays TDM rather than being rewritten as DM.
        Assert.Equal(("TDM", 0), (PlayerPrefs.GetString("dropdownGameMode"), menu.dropdownGameMode.value));
    }

    [Fact]
    public void M2_SavesMenuEdits()
    {
        MainMenu menu = Open();
        // Typing 25 and 35 characters shows the saved player name is capped at 20 characters and
        // the server name at 30.
        Host.Type(menu.inputFieldPlayerName, new string('n', 25));
        Host.Type(menu.inputFieldServerName, new string('s', 35));
        Host.Type(menu.inputFieldIP, "127.0.0.5");
        menu.sliderRoundTime.value = 15f;
        // A flag slider value of 4.6 is saved and shown as 5, so the integer comes from rounding,
        // not truncation, which would give 4.
        menu.sliderFlagCaptureLimit.value = 4.6f;
        menu.dropdownGameMode.value = 1;
        menu.toggleFriendlyFire.isOn = false;
        menu.toggleBloodEffects.isOn = false;

        // Every edit reaches PlayerPrefs at once, with no explicit save step.
        Assert.Equal(new[] { new string('n', 20), new string('s', 30), "127.0.0.5", "CTF" },
            new[] { "Player Name", "Server Name", "JoinByIpIP", "dropdownGameMode" }.Select(k => PlayerPrefs.GetString(k)));
        Assert.Equal((15f, "Round Time: 15 Minutes"), (PlayerPrefs.GetFloat("serverRoundTime"), menu.textRoundTime.text));
        Assert.Equal((5, "Flag Capture Limit: 5"), (PlayerPrefs.GetInt("serverFlagCapLimit"), menu.textFlagCapLimit.text));
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("FriendlyFire_0off_1on"), PlayerPrefs.GetInt("BloodEffects_0off_1on")));

        // Switching back checks the other direction of each mapping: entry 0 saves DM, and a
        // toggle turned on saves 1.
        menu.dropdownGameMode.value = 0;
        menu.toggleFriendlyFire.isOn = true;
        menu.toggleBloodEffects.isOn = true;
        Assert.Equal("DM", PlayerPrefs.GetString("dropdownGameMode"));
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("FriendlyFire_0off_1on"), PlayerPrefs.GetInt("BloodEffects_0off_1on")));
    }

    [Fact]
    public void M3_PicksPlayerModel()
    {
        MainMenu menu = Open();

        // Each model button writes its model name on click. The second button goes first, so the
        // first one is seen overwriting a non-default value.
        Host.Click(menu.buttonPlayerModel2);
        Assert.Equal("Rebel", PlayerPrefs.GetString("Player Model"));
        Host.Click(menu.buttonPlayerModel1);
        Assert.Equal("US", PlayerPrefs.GetString("Player Model"));
    }

    [Fact]
    public void M4_HostsOnLan()
    {
        MainMenu menu = Open();
        // Both real host buttons start hidden. The first host button hides itself and shows them,
        // and the LAN button then starts a server and loads the lobby after one step.
        Assert.False(menu.buttonHost.gameObject.activeSelf || menu.buttonHostInternet.gameObject.activeSelf);

        Host.Click(menu.hostButtonFirst);
        Assert.False(menu.hostButtonFirst.gameObject.activeSelf);
        Assert.True(menu.buttonHost.gameObject.activeSelf && menu.buttonHostInternet.gameObject.activeSelf);
        // Host.Click returns false for an inactive button, as M14 relies on, so this also checks
        // that the LAN button became reachable.
        Assert.True(Host.Click(menu.buttonHost));
        Host.Step();

        Assert.True(NetworkServer.active);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
    }

    // Names the server and hosts it on the internet from the menu.
    void HostInternet()
    {
        MainMenu menu = Open();
        // The match is listed under this server name, as M5 checks.
        Host.Type(menu.inputFieldServerName, "Alice's Game");
        Host.Click(menu.hostButtonFirst);
        Host.Click(menu.buttonHostInternet);
        // One step lets the match creation and the change to the lobby scene finish.
        Host.Step();
    }

    [Fact]
    public void M5_HostsOnTheInternet()
    {
        HostInternet();

        Assert.True(NetworkServer.active);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
        List<MatchInfoSnapshot> listed = null;
        // Page 0, size 20 and an empty filter ask for every match. The result is read on the next
        // line without stepping, so under the test host the callback runs before ListMatches
        // returns.
        NetworkManager.singleton.matchMaker.ListMatches(0, 20, "", false, 0, 0, (ok, info, matches) => listed = matches);
        Assert.Equal("Alice's Game", Assert.Single(listed).name);
    }

    [Fact]
    public void M6_JoinsByIp()
    {
        PlayerPrefs.SetString("JoinByIpIP", "127.0.0.9");
        // IsHost is set to 1 first, so the test can show that joining by IP clears it.
        PlayerPrefs.SetInt("IsHost", 1);
        MainMenu menu = Open();
        // Setting 9000 shows that the join uses port 7777 whatever port the manager was configured
        // with.
        menu.netManager.networkPort = 9000;

        Host.Click(menu.buttonJoinByIP);
        Assert.Equal(0, PlayerPrefs.GetInt("IsHost"));
        Assert.Equal(("127.0.0.9", 7777), (menu.netManager.client.serverIp, menu.netManager.client.serverPort));
        Assert.True(Logged("join method called"));

        // Typing a new address before the second click shows the join reads the field's current
        // text, not only the value restored at start, and also updates networkAddress.
        Host.Type(menu.inputFieldIP, "127.0.0.8");
        Host.Click(menu.buttonJoinByIP);
        Assert.Equal("127.0.0.8", menu.netManager.networkAddress);
        Assert.Equal("127.0.0.8", menu.netManager.client.serverIp);
    }

    [Fact]
    public void M7_StartsMatchMakerAndSearches()
    {
        HostInternet();
        // That host now lives on another machine: this process leaves it without dropping its match.
        NetworkServer.Shutdown();

        // Coming back to the menu starts the match maker, which shows the search label and later
        // joins the listed match.
        Open();
        Assert.Contains(Searching, Host.GuiLabels);
        // At 1.9 s the client still targets localhost, and by 2.1 s it targets the match host and
        // port, so the join happens near 2 s. Once it has joined, the search label is gone.
        Host.Run(1.9f);
        Assert.Equal("localhost", NetworkManager.singleton.client.serverIp);
        Host.Run(0.2f);

        NetworkClient client = NetworkManager.singleton.client;
        Assert.Equal(("127.0.0.1", 7777), (client.serverIp, client.serverPort));
        Assert.DoesNotContain(Searching, Host.GuiLabels);
    }

    [Fact]
    public void M7_SearchMessageBlinksWhileNothingIsFound()
    {
        MainMenu menu = Open();
        Assert.NotNull(menu.netManager.matchMaker);

        // Hidden at 0.75 s and shown at 1.45 s, the label alternates while nothing is found. After
        // 4 more seconds there is still no client, so an empty list never starts a join.
        Host.Run(0.75f);
        Assert.DoesNotContain(Searching, Host.GuiLabels);
        Host.Run(0.7f);
        Assert.Contains(Searching, Host.GuiLabels);
        Host.Run(4f);
        Assert.Null(menu.netManager.client);
    }

    [Fact]
    public void M8_FindsDedicatedServerThroughMasterServer()
    {
        // A dedicated server elsewhere has registered.
        MasterServer.RegisterHost("plaToonDedServer", "plaToon Public Server", "plaToon 0.71b");
        Open();

        // The dedicated server's address is stored between 6.9 and 7.1 s, so the host list is read
        // around 7 s. It is only saved: no legacy connection is opened.
        Host.Run(6.9f);
        Assert.False(PlayerPrefs.HasKey("LastDedServerIP"));
        Host.Run(0.2f);
        Assert.Equal("127.0.0.1", PlayerPrefs.GetString("LastDedServerIP"));
        Assert.False(Network.isClient);
    }

    [Theory]
    [InlineData(null, true, false, "127.0.0.9")]
    [InlineData("DM", true, false, "127.0.0.9")]
    [InlineData("plaToonDedServer", true, false, null)]
    [InlineData(null, false, false, null)]
    [InlineData(null, true, true, "127.0.0.1")]
    public void M8_ConnectsToLastDedicatedServerAt4sOnlyWithoutAList(string _registeredType, bool _saved, bool _connected, string _expected)
    {
        if (_registeredType != null)
        {
            MasterServer.RegisterHost(_registeredType, "Srv", "v");
        }
        if (_saved)
        {
            PlayerPrefs.SetString("LastDedServerIP", "127.0.0.9");
        }
        if (_connected)
        {
            Network.Connect("127.0.0.1", 7776);
        }
        Open();

        // At 3.9 s only a connection made beforehand exists. By 4.1 s the menu has connected to
        // the saved address on port 7776 where it should. When no connection was made, the port
        // stays 0.
        Host.Run(3.9f);
        Assert.Equal(_connected, Network.isClient);
        Host.Run(0.2f);
        Assert.Equal(_expected, Network.connectAddress);
        Assert.Equal(_expected == null ? 0 : 7776, Network.connectPort);
    }

    [Fact]
    public void M9_EveryVisitListensAndKeepsTheFirstSender()
    {
        // Opening the menu twice checks that the second visit still listens on UDP port 5100 after
        // the first visit set up its listener, and that no error is logged.
        Open();
        Host.Run(0.2f);
        MainMenu menu = Open();
        Host.Run(0.2f);

        foreach (string from in new[] { "127.0.0.2", "127.0.0.3" })
        {
            using (UdpClient sender = new UdpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
            {
                sender.Send(new byte[] { 1 }, 1, new IPEndPoint(IPAddress.Parse("224.0.0.224"), 5100));
            }
            // Waiting after each send makes sure the first sender is recorded before the second
            // datagram is sent.
            WaitFor(() => Field(menu, "server_ip") != null);
        }
        // The pause and extra steps give the second datagram time to be handled, so the check
        // shows the first address is kept and not overwritten.
        Thread.Sleep(200);
        Host.Step(5);
        Assert.Equal("127.0.0.2", Field(menu, "server_ip"));
        Assert.False(Logged("Error"));
    }

    [Fact]
    public void M9_LeavingTheMenuFreesItsPort()
    {
        MainMenu menu = Open();
        Host.Run(0.2f);
        // Hosting on LAN loads the lobby, which leaves the menu scene behind.
        Host.Click(menu.hostButtonFirst);
        Host.Click(menu.buttonHost);
        Host.Step();

        // A socket that does not share the port binds it only once no listener is left there.
        using UdpClient other = new UdpClient(5100);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
    }

    [Fact]
    public void M10_RunsAsDedicatedServer()
    {
        MainMenu menu = Open();
        // As in M6, a port of 9000 shows that the dedicated start resets the manager to 7777.
        menu.netManager.networkPort = 9000;

        // F12 starts a NetworkManager server on 7777 and a legacy server on 7776, and registers
        // one host with the master server, which is read back below.
        Host.Tap(KeyCode.F12);
        Host.Step();

        Assert.True(NetworkServer.active);
        Assert.Equal(7777, NetworkManager.singleton.networkPort);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
        Assert.True(Network.isServer);
        Assert.Equal(7776, Network.listenPort);
        // The host list is polled right after the request without stepping, so the registration is
        // already visible under the test host.
        MasterServer.RequestHostList("plaToonDedServer");
        HostData host = Assert.Single(MasterServer.PollHostList());
        Assert.Equal(("plaToon Public Server", "plaToon 0.71b"), (host.gameName, host.comment));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void M10_FlagMutesAndHostsAfter3s(bool _flag)
    {
        // Starting at 0.5 makes both outcomes visible: with the flag the volume is muted to 0, and
        // without it Start sets 1.
        AudioListener.volume = 0.5f;
        MainMenu menu = Load();
        // The flag is set after Load and before the first step, so Start reads it and saves it as
        // 1 or 0.
        menu.isDedicatedServer = _flag;
        Host.Step();

        Assert.Equal(_flag ? 1 : 0, PlayerPrefs.GetInt("isDedicatedServer"));
        Assert.Equal(_flag ? 0f : 1f, AudioListener.volume);
        // Hosting starts between 2.9 and 3.1 s, and only when the flag is set.
        Host.Run(2.9f);
        Assert.False(NetworkServer.active);
        Host.Run(0.2f);
        Assert.Equal(_flag, NetworkServer.active);
        Assert.Equal(_flag, Network.isServer);
    }

    [Fact]
    public void M12_OpensWebPages()
    {
        MainMenu menu = Open();
        // Each button opens exactly one page, and the expected list below follows the order of
        // these clicks.
        foreach (Button b in new[] { menu.buttonHomepage, menu.buttonSM_Twitter, menu.buttonSM_FB, menu.buttonSM_Patreon, menu.buttonSM_IG,
            menu.buttonSM_Home, menu.buttonSM_Steam, menu.buttonSM_YouTube, menu.buttonSM_PayPalDonate })
        {
            Host.Click(b);
        }

        Assert.Equal(new[]
        {
            "http://www.gamestudio.example", "https://twitter.com/gamestudio", "https://www.facebook.com/gamestudio",
            "https://patreon.com/user?u=0000000", "https://www.instagram.com/gamestudio/", "http://www.gamestudio.example",
            "http://steamcommunity.com/sharedfiles/filedetails/?id=000000000", "https://www.youtube.com/playlist?list=PLACEHOLDER_PLAYLIST",
            "http://www.gamestudio.example/about.html"
        }, Urls());
    }

    [Fact]
    public void M13_SendsFeedbackMessage()
    {
        // The mail component is pointed at a local SMTP server on a free port after Open, so only
        // the send uses it.
        int port = FreePort();
        using SimpleSmtpServer smtp = SimpleSmtpServer.Start(port);
        PlayerPrefs.SetString("Player Name", "Alice");
        MainMenu menu = Open();
        menu.emailCommnentScript.smtpPort = port;
        GameObject[] extras = { menu.sendMeMessageButton.gameObject, menu.sendMeMessageNameInputField.gameObject, menu.sendMeMessageEmailInputField.gameObject };
        // The send button and the name and email fields stay hidden until something is typed in
        // the message field, and hide again after sending.
        Assert.DoesNotContain(extras, g => g.activeSelf);

        Host.Type(menu.sendMeMessageInputField, "Great game");
        Assert.All(extras, g => Assert.True(g.activeSelf));
        Host.Type(menu.sendMeMessageNameInputField, "Bob");
        Host.Type(menu.sendMeMessageEmailInputField, "bob@example.com");
        Host.Click(menu.sendMeMessageButton);

        // The thank-you text appears at once, while delivery finishes later and is awaited below.
        Assert.Equal("Sent! Thank you. (if you are connected to the internet)", menu.typedMessageText.text);
        Assert.DoesNotContain(extras, g => g.activeSelf);
        WaitFor(() => smtp.ReceivedEmailCount > 0);
        // The body is the message, then CustName with the saved player name, then the Name and
        // Email labels, each followed by its value and a space.
        Assert.Equal("Great game CustName: Alice Name: Bob  Email: bob@example.com ", smtp.ReceivedEmail[0].MessageParts[0].BodyData);
    }

    [Theory]
    [InlineData("Player Name", "Bob", "", "Hi  Name: Bob  ")]
    [InlineData("", "", "b@x.org", "Hi   Email: b@x.org ")]
    [InlineData(null, "", "", "Hi CustName:   ")]
    public void M13_MessageLabelsOnlyWhatIsFilled(string _playerName, string _name, string _email, string _expected)
    {
        int port = FreePort();
        using SimpleSmtpServer smtp = SimpleSmtpServer.Start(port);
        PlayerPrefs.SetString("Player Name", _playerName ?? "");
        MainMenu menu = Open();
        menu.emailCommnentScript.smtpPort = port;
        // DeleteAll runs after Open, so Start has already seen the empty name, but the key is gone
        // when the message is built at send time.
        if (_playerName == null)
        {
            PlayerPrefs.DeleteAll();
        }

        Host.Type(menu.sendMeMessageInputField, "Hi");
        Host.Type(menu.sendMeMessageNameInputField, _name);
        Host.Type(menu.sendMeMessageEmailInputField, _email);
        Host.Click(menu.sendMeMessageButton);

        WaitFor(() => smtp.ReceivedEmailCount > 0);
        Assert.Equal(_expected, smtp.ReceivedEmail[0].MessageParts[0].BodyData);
    }

    [Fact]
    public void M13_UnreachableMailServerIsOnlyLogged()
    {
        MainMenu menu = Open();
        // A free port with nothing listening makes delivery fail. The menu still shows the
        // thank-you text and only logs the failure.
        menu.emailCommnentScript.smtpPort = FreePort();

        Host.Type(menu.sendMeMessageInputField, "Hi");
        Host.Click(menu.sendMeMessageButton);

        Assert.Equal("Sent! Thank you. (if you are connected to the internet)", menu.typedMessageText.text);
        WaitFor(() => Logged("Email not sent: "));
    }

    [Fact]
    public void M14_SupporterPanelStaysHiddenWithTheGateShut()
    {
        MainMenu menu = Open();

        // With the supporter gate shut, nothing in the supporter set can be reached: no button, no
        // panel, no toggles, no hats, and no saved keys.
        Assert.False(menu.openSupportSetButton.gameObject.activeSelf);
        Assert.False(menu.SupDisplaySet.activeSelf);
        Assert.False(Host.Click(menu.openSupportSetButton));
        Assert.Null(GameObject.Find("supHatToggle") ?? GameObject.Find("supSeedsToggle"));
        Assert.False(menu.supHat.activeSelf || menu.supHat2.activeSelf);
        Assert.False(PlayerPrefs.HasKey("SupHat") || PlayerPrefs.HasKey("SupSeeds"));
    }

    [Fact]
    public void M15_OpensStore()
    {
        MainMenu menu = Open();

        Host.Click(menu.supportBuy);
        // Exactly one address is logged, so the buy button opens a single page.
        Assert.Equal(new[] { "http://sites.fastspring.com/gamestudio/instant/plaToon" }, Urls());
    }

    [Fact]
    public void M16_MusicSliderPlaysAndPlacesTheMusicMan()
    {
        MainMenu menu = Open();
        Transform arms = UnityEngine.Object.FindObjectOfType<MusicMan>().musicMansArmsTrans;
        // Time.time is read after Run, so both formulas use the elapsed time. The figure leaves
        // Off at 3 units per second, and the arms shrink from scale 1 by 0.6 per second.
        Host.Run(0.25f);
        Assert.Equal(3f * Time.time, Vector3.Distance(Off, menu.musicMan.position), 3);
        Assert.Equal(1f - 0.6f * Time.time, arms.localScale.y, 3);

        // Moving the slider saves the value and applies it to the source at once. After 5 s the
        // figure rests at Lerp(Back, Front, 0.8).
        menu.musicManVolumeSlider.value = 0.8f;
        Assert.Equal((0.8f, 0.8f), (PlayerPrefs.GetFloat("MenuMusic"), menu.musicManAudioScrouse.volume));
        Host.Run(5f);
        AssertNear(Vector3.Lerp(Back, Front, 0.8f), menu.musicMan.position);
        float min = arms.localScale.y, max = min;
        // Over 120 steps the arm scale swings between about 0.77 and 1.06, so the arms keep
        // pulsing while music plays.
        for (int i = 0; i < 120; i++)
        {
            Host.Step();
            min = Math.Min(min, arms.localScale.y);
            max = Math.Max(max, arms.localScale.y);
        }
        Assert.InRange(min, 0.77f, 0.78f);
        Assert.InRange(max, 1.05f, 1.06f);
    }

    [Theory]
    [InlineData(0.1f, false)]
    [InlineData(0.11f, true)]
    public void M16_MusicIsOffAtOrBelowPointOne(float _saved, bool _on)
    {
        PlayerPrefs.SetFloat("MenuMusic", _saved);
        MainMenu menu = Open();

        Assert.True(menu.musicManAudioScrouse.isPlaying);
        Assert.Equal(_on ? _saved : 0f, menu.musicManVolumeSlider.value);
        Assert.Equal(_on ? _saved : 0f, menu.musicManAudioScrouse.volume);
        Host.Run(5.5f);
        AssertNear(_on ? Vector3.Lerp(Back, Front, _saved) : Off, menu.musicMan.position);
        Assert.Equal(_on ? _saved : 0f, menu.menuMusicAudioSource.volume, 3);

        // Each case moves the slider across the threshold the other way. The saved value always
        // follows the slider, but the volume becomes 0 at 0.1 and takes 0.11 unchanged.
        float moved = _on ? 0.1f : 0.11f;
        menu.musicManVolumeSlider.value = moved;
        Assert.Equal(moved, PlayerPrefs.GetFloat("MenuMusic"));
        Assert.Equal(_on ? 0f : moved, menu.musicManAudioScrouse.volume);
    }

    [Fact]
    public void M17_FadesInTheMenuAmbience()
    {
        MainMenu menu = Open();
        // The cursor is locked and hidden after Start, so the test shows the menu's per-frame code
        // unlocks and shows it again.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // The fade rises 0.2 per second of game time. At about 2.5 s p is about 0.5, giving a sun
        // near 0.4 and music near 0.25. By about 5 s p has reached 1 and stopped, leaving the sun
        // at 0.8 and the music at 0.5.
        Host.Run(2.5f);
        float p = 0.2f * Time.time;
        Assert.Equal(0.8f * p, menu.sun.intensity, 3);
        Assert.Equal(0.5f * p, menu.menuMusicAudioSource.volume, 3);
        Assert.True(menu.menuMusicAudioSource.isPlaying);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        Host.Run(2.6f);
        Assert.Equal((0.8f, 1f, 0f, 0.5f), (menu.sun.intensity, menu.spotLight.intensity, menu.pointLight.intensity, menu.menuMusicAudioSource.volume));
        Assert.Equal(50f, menu.sun.transform.localEulerAngles.x, 2);
        Assert.Equal((0.6f, 0.6f), (RenderSettings.ambientIntensity, RenderSettings.reflectionIntensity));
        // The centre piece turns 30 degrees per second, compared modulo 360 to one decimal.
        Assert.Equal(30f * Time.time % 360f, menu.spinningCenterPieceTrans.localEulerAngles.y, 1);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void M18_DropsLeftoverNetworkSessions(bool _host)
    {
        // Either a LAN server plus a legacy server, or a client plus a legacy connection, is left
        // open. Loading the menu again must shut all of them down before its first step.
        MainMenu menu = Open();
        if (_host)
        {
            Host.Click(menu.hostButtonFirst);
            Host.Click(menu.buttonHost);
            Host.Step();
            Network.InitializeServer(16, 7776, false);
        }
        else
        {
            Host.Click(menu.buttonJoinByIP);
            Network.Connect("127.0.0.9", 7776);
        }
        Assert.True(NetworkClient.active);

        Load();
        Assert.False(NetworkServer.active || NetworkClient.active || Network.isServer);
    }

    [Fact]
    public void M19_HandsFlagsOnToTheLevel()
    {
        // The opposite values are saved beforehand, to show the menu resets the three flags to 0,
        // 1 and 1 for the next level.
        PlayerPrefs.SetInt("isDedicatedServer", 1);
        PlayerPrefs.SetInt("isFirstTimeLoading", 0);
        PlayerPrefs.SetInt("isFirstTimeSpawning", 0);
        Open();

        Assert.Equal(new[] { 0, 1, 1 }, new[] { "isDedicatedServer", "isFirstTimeLoading", "isFirstTimeSpawning" }.Select(PlayerPrefs.GetInt));
    }

    [Fact]
    public void M20_ImguiOptions()
    {
        // A saved volume of 0.25 is not applied at start, where the volume is 1. It takes effect
        // only when the Audio Options pane opens.
        PlayerPrefs.SetFloat("Game Volume", 0.25f);
        Open();
        Assert.Contains("Options", Host.GuiLabels);
        Assert.Equal(1f, AudioListener.volume);

        Host.ClickGui("Options");
        Host.ClickGui("Graphics Options");
        // The blinking search label is removed so the rest of the label list can be compared
        // exactly.
        Assert.Equal(new[] { "Graphics Options", "Audio Options", "Graphics Quality", "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic", "Back" },
            Host.GuiLabels.Except(new[] { Searching }));
        // Each quality button saves and applies its position in the list: Fantastic is 5 and
        // Simple is 2.
        Host.ClickGui("Fantastic");
        Assert.Equal((5, 5), (PlayerPrefs.GetInt("Game Graphics"), QualitySettings.GetQualityLevel()));
        Host.ClickGui("Simple");
        Assert.Equal((2, 2), (PlayerPrefs.GetInt("Game Graphics"), QualitySettings.GetQualityLevel()));

        Host.ClickGui("Audio Options");
        Assert.Contains("Audio Volume", Host.GuiLabels);
        Assert.Contains("0.25", Host.GuiLabels);
        Assert.DoesNotContain("Graphics Quality", Host.GuiLabels);
        Assert.Equal((0.25f, 0.25f), (AudioListener.volume, PlayerPrefs.GetFloat("Game Volume")));

        // After one step, Back returns to the closed state with only the Options button.
        Host.ClickGui("Back");
        Host.Step();
        Assert.Equal(new[] { "Options" }, Host.GuiLabels.Except(new[] { Searching }));
    }
}
