/*
 * Drives the level's settings object through hosted games and checks what a player would see and
 * what gets saved. A test hosts through the menu with the base class helpers, can move the server
 * on to the CTF scene with HostCtf, and sets PlayerPrefs before hosting when a start-up value is
 * under test. It then advances time with Host.Step or Host.Run and asserts on the level's fields,
 * UI texts, loaded scene, log or PlayerPrefs. Tests of the dedicated-server files get a fresh data
 * folder from DedFiles, which the explicit Dispose removes after the base cleanup. Connect gives a
 * spawned remote copy an address of its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using netDumbster.smtp;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest, IDisposable
{
    /// <summary>
    /// Set only by DedFiles; stays null in every other test, so Dispose has nothing to delete.
    /// </summary>
    string dataDir;

    /// <summary>
    /// Re-listing IDisposable lets this explicit method take over the interface call, so xUnit
    /// reaches it, and the plain Dispose() call below still resolves to the base class's public
    /// Dispose.
    /// </summary>
    void IDisposable.Dispose()
    {
        // The base cleanup resets the host before the temporary data folder is deleted.
        Dispose();
        if (dataDir != null)
        {
            // Recursive, because the folder holds the Data subfolder with DedIP.txt and any join
            // log written into it.
            Directory.Delete(dataDir, true);
        }
    }

    // Hosts, changes the scene to CTF as the server does, and joins by the team button when one is given.
    static GameObject HostCtf(string _teamButton)
    {
        // Hosts the lobby as Alice first; the scene change only happens on an already running
        // server.
        HostLevel();
        NetworkManager.singleton.ServerChangeScene("Level1_Town_CTF");
        // Two steps let the new scene load and start before the menu is used.
        Host.Step(2);
        if (_teamButton != null)
        {
            // The team buttons sit in the escape menu, so it is opened before the click.
            Host.Tap(KeyCode.Escape);
            Host.Click(_teamButton);
            Host.Step(2);
        }
        // Null when no team button was clicked, because in CTF the player is only added once a
        // team is chosen.
        return Level().localPlayer;
    }

    // A server-side player copy owned by a remote client at the given address.
    static NetworkConnection Connect(GameObject _player, string _ip)
    {
        NetworkConnection conn = new NetworkConnection(_ip);
        _player.GetComponent<NetworkIdentity>().state.connectionToClient = conn;
        // Both the connection to the client and the authority owner are set, so the copy looks
        // fully owned by that remote client.
        _player.GetComponent<NetworkIdentity>().state.clientAuthorityOwner = conn;
        return conn;
    }

    // A fresh data folder holding DedIP.txt; returns the path of the join log.
    string DedFiles(string _listedIp)
    {
        // Stored in the field first, so Dispose can delete the folder even if the test fails
        // later.
        dataDir = Directory.CreateTempSubdirectory().FullName;
        // Application.dataPath is read below after this call, so both files live in the new Data
        // folder.
        Host.SetDataPath(Directory.CreateDirectory(Path.Combine(dataDir, "Data")).FullName);
        // Two lines: a fixed first address, then the address under test, which is either an IP or
        // "localClient", the host's own connection.
        File.WriteAllText(Path.Combine(Application.dataPath, "DedIP.txt"), "127.0.0.99\n" + _listedIp + "\n");
        // Only the path is returned; the file exists only if the level writes it.
        return Path.Combine(Application.dataPath, "DedServerLog.txt");
    }

    [Fact]
    public void L1_BindsTheHudAndHidesTheCanvases()
    {
        HostLevel();
        _LevelSettingsToPlayer level = Level();

        Assert.Same(Find<Text>("Kills Text"), level.killsText);
        Assert.Equal("CanvasHUD", level.PlayerHUD.name);
        Assert.True(level.PlayerHUD.GetComponent<Canvas>().enabled);
        // Each of these canvases must be inactive after hosting, while the HUD's Canvas component
        // itself stays enabled; the name is the failure message.
        foreach (GameObject canvas in new[] { level.PlayerHUD, level.CanvasEscapeMenu, level.CtfHUD, level.CanvasDM, level.CanvasDebug,
            level.CanvasCOOP, level.canvasEndGame, level.GrenadeHudSet, level.AmmoHudSet })
        {
            Assert.False(canvas.activeSelf, canvas.name);
        }
        // In the lobby the round clock text stays empty.
        Assert.Equal("", TextOf("Text RoundTime"));
    }

    [Fact]
    public void L2_TakesTheServerSettingsFromPlayerPrefs()
    {
        // Set before hosting so the level reads them at start instead of from the sliders.
        PlayerPrefs.SetInt("serverFlagCapLimit", 5);
        PlayerPrefs.SetFloat("serverRoundTime", 12f);
        PlayerPrefs.SetInt("FriendlyFire_0off_1on", 0);
        HostLevel("DM");
        _LevelSettingsToPlayer level = Level();

        Assert.Equal(5, level.flagCapsToWin);
        Assert.Equal(5, level.serverFlagCaptureLimit);
        // The start-up label reads "Flag Capture Limit", unlike the "Flag Capture To Win" label
        // the slider writes in L3.
        Assert.Equal("Flag Capture Limit: 5", level.textflagCapsToWin.text);
        Assert.Equal("5 Flags To Win", level.flagsToWinText.text);
        Assert.Equal(12f, level.sliderRoundTime.value);
        Assert.Equal("Round Time: 12 Minutes", level.textRoundTime.text);
        Assert.Equal(12f, level.serverRoundTime);
        // The running clock starts one minute below the round time: 12 gives 11 whole minutes
        // left.
        Assert.Equal(11, level.minutesRemaining);
        Assert.False(level.toggleFriedlyFire.isOn);
    }

    [Theory]
    [InlineData("Lobby", 6f)]
    [InlineData("DM", 7f)]
    public void L3_ServerPanelWritesSettingsAndChangesTheLobbyLive(string _mode, float _liveRoundTime)
    {
        HostLevel(_mode);
        _LevelSettingsToPlayer level = Level();
        // Setting the UI controls raises their onValueChanged listeners, as a player would.
        level.sliderRoundTime.value = 6f;
        level.sliderFlagCapsToWin.value = 4f;
        level.toggleFriedlyFire.isOn = false;

        Assert.Equal(6f, PlayerPrefs.GetFloat("serverRoundTime"));
        Assert.Equal("Round Time: 6 Minutes", level.textRoundTime.text);
        // The lobby takes the new round time of 6 at once; a running DM round keeps 7 as the test
        // expects.
        Assert.Equal(_liveRoundTime, level.serverRoundTime);
        Assert.Equal(4, PlayerPrefs.GetInt("serverFlagCapLimit"));
        Assert.Equal("Flag Capture To Win: 4", level.textflagCapsToWin.text);
        // The new limit of 4 reaches the lobby directly; in DM the test expects 3.
        Assert.Equal(_mode == "Lobby" ? 4 : 3, level.flagCapsToWin);
        Assert.Equal(0, PlayerPrefs.GetInt("FriendlyFire_0off_1on"));
        Assert.False(level.friendlyFire);
    }

    [Fact]
    public void L4_ChangesLevelByButtonsAndF12()
    {
        HostLevel();
        Host.Tap(KeyCode.Escape);
        // Click must report true, and the level only changes after the next Step.
        Assert.True(Host.Click(Level().buttonLoadDesertTownCTF));
        Host.Step();
        Assert.Equal("Level1_Town_CTF", Application.loadedLevelName);
        Assert.True(Level().isCTF);

        Host.Tap(KeyCode.F12);
        // F12 loads the lobby at once, with no Step before the check.
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
        _LevelSettingsToPlayer lobby = Level();
        Assert.True(lobby.isLobby);
        Host.Step();
        Host.Tap(KeyCode.Escape);
        Assert.True(Host.Click(lobby.buttonLoadLobby));
        // The lobby button reloads the scene, so a new level object replaces the one found before.
        Assert.NotSame(lobby, Level());
    }

    [Fact]
    public void L5_PlayerOptionsSaveAndApply()
    {
        GameObject player = HostLevel();
        _LevelSettingsToPlayer level = Level();
        // Typing ends the edit, which is what saves the name.
        Host.Type(level.inputFieldPlayerName, "Bob");
        level.playerMouseSensitivity.value = 0.5f;
        level.biplaneMouseSensitivity.value = 0.25f;
        level.audioVolumeSlider.value = 0.3f;
        // Created before the toggle so that turning blood off has an object tagged Blood to
        // remove.
        GameObject blood = new GameObject("Blood Splat") { tag = "Blood" };
        level.toggleBloodEffects.isOn = false;
        level.toggleToolTips.isOn = false;
        // One step lets the destroyed blood object go before it is checked.
        Host.Step();

        Assert.Equal("Bob", PlayerPrefs.GetString("Player Name"));
        Assert.Equal("Bob", player.GetComponent<Player_ID>().playerCustomName);
        // Sensitivity 0.5 gives a rotate speed of 50, i.e. the slider value times 100.
        Assert.Equal(50f, player.GetComponent<PlayerMovement>().rotateSpeed);
        Assert.Equal("Player Mouse Sensitivity 0.50", level.playerMouseText.text);
        Assert.Equal(0.25f, player.GetComponent<Player_Vehicles>().biplaneMouseSensitivity);
        Assert.Equal("Biplane Mouse Sensitivity 0.25", level.biplaneMouseText.text);
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("AudioVolume"));
        // Compared with == rather than Assert.Null so UnityEngine.Object's destroyed-object check
        // applies to the surviving C# reference.
        Assert.True(blood == null);
        Assert.Equal(0, PlayerPrefs.GetInt("BloodEffects_0off_1on"));
        Assert.False(level.CanvasToolTip.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("ToolTip"));
    }

    [Fact]
    public void L5_SavedOptionsAreRestoredAtStart()
    {
        // Saved before hosting, so the level must restore them at start.
        PlayerPrefs.SetFloat("playerMouseSensitivity", 0.5f);
        PlayerPrefs.SetFloat("biplaneMouseSensitivity", 0.75f);
        PlayerPrefs.SetFloat("AudioVolume", 0.4f);
        PlayerPrefs.SetInt("ToolTip", 0);
        PlayerPrefs.SetInt("BloodEffects_0off_1on", 0);
        HostLevel();
        _LevelSettingsToPlayer level = Level();

        Assert.Equal(0.5f, level.playerMouseSensitivity.value);
        Assert.Equal("Player Mouse Sensitivity 0.50", level.playerMouseText.text);
        Assert.Equal("Biplane Mouse Sensitivity 0.75", level.biplaneMouseText.text);
        // The saved volume goes both to the listener and back onto the slider.
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(0.4f, level.audioVolumeSlider.value);
        Assert.False(level.CanvasToolTip.activeSelf);
        Assert.False(level.bloodEffects);
        Assert.False(level.toggleBloodEffects.isOn);
    }

    [Fact]
    public void L6_EscapeAndTabOpenTheMenu()
    {
        HostLevel();
        _LevelSettingsToPlayer level = Level();
        Host.Tap(KeyCode.Escape);
        Host.Step();

        Assert.True(level.CanvasEscapeMenu.activeSelf);
        // An open menu frees the cursor; closing it locks the cursor again.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal("Ping: 0", level.pingText.text);
        Assert.StartsWith("FPS ", level.fpsText.text);
        Assert.StartsWith("Server IP ", level.serverIPText.text);
        // The list starts with a header line and ends each name with a newline.
        Assert.Equal("Players:\nAlice\n", level.playerListTextPrefab.text);

        Host.Tap(KeyCode.Escape);
        Assert.False(level.CanvasEscapeMenu.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Tab shows the menu only while held: pressing opens it, releasing closes it.
        Host.Press(KeyCode.Tab);
        Host.Step();
        Assert.True(level.CanvasEscapeMenu.activeSelf);
        Host.Release(KeyCode.Tab);
        Host.Step();
        Assert.False(level.CanvasEscapeMenu.activeSelf);
        Host.Tap(KeyCode.Escape);
        // The first-time OK button also closes the menu after Escape reopened it.
        Host.Click(level.buttonFirstTimeLoadOk);
        Assert.False(level.CanvasEscapeMenu.activeSelf);
    }

    [Fact]
    public void L6_CtfMenuShowsTeamListsAndButtons()
    {
        HostCtf("Green Team");
        _LevelSettingsToPlayer level = Level();
        GameObject red = RemotePlayer(new Vector3(7f, 1f, 0f));
        // The remote copy is put on the red team and named so the lists have one player on each
        // side.
        red.GetComponent<Player_Team>().Networkteam1or2 = 2;
        red.GetComponent<Player_ID>().NetworkplayerCustomName = "Carol";
        Host.Press(KeyCode.Tab);
        Host.Step();

        Assert.Equal("Alice\n", level.playerListGreenText.text);
        Assert.Equal("Carol\n", level.playerListRedText.text);
        Assert.True(level.GreenTeamButton.activeSelf);
        Assert.True(level.RedTeamButton.activeSelf);
        // While Tab holds the CTF lists open the HUD is hidden; releasing brings the HUD back and
        // hides the red team button.
        Assert.False(level.PlayerHUD.activeSelf);
        Host.Release(KeyCode.Tab);
        Host.Step();
        Assert.True(level.PlayerHUD.activeSelf);
        Assert.False(level.RedTeamButton.activeSelf);
    }

    [Fact]
    public void L7_DefaultNameOpensTheNamePrompt()
    {
        // Unlike HostLevel, no name is saved, so the default name triggers the prompt.
        Menu();
        Host.Click("hostButtonFirst");
        Host.Click("buttonHost");
        Host.Step(2);
        _LevelSettingsToPlayer level = Level();

        Assert.True(level.CanvasEscapeMenu.activeSelf);
        // The name field is shown enlarged by 2.5 and focused, so the player can type straight
        // away.
        Assert.Equal(new Vector3(2.5f, 2.5f, 2.5f), level.inputFieldPlayerName.GetComponent<RectTransform>().localScale);
        Assert.True(level.inputFieldPlayerName.isFocused);
        Host.Type(level.inputFieldPlayerName, "Bob");
        // Entering a name closes the prompt and puts the field back to normal scale.
        Assert.False(level.CanvasEscapeMenu.activeSelf);
        Assert.Equal(Vector3.one, level.inputFieldPlayerName.GetComponent<RectTransform>().localScale);
    }

    [Theory]
    [InlineData("Lobby", 0, true, false)]
    [InlineData("DM", 0, true, true)]
    [InlineData("CoOp", 1, false, true)]
    public void L8_JoinsTheLevelByMode(string _mode, int _savedFriendlyFire, bool _friendlyFire, bool _sceneCamera)
    {
        // Friendly fire does not simply follow this value: saved 0 still gives true in the lobby
        // and DM, and saved 1 gives false in CoOp.
        PlayerPrefs.SetInt("FriendlyFire_0off_1on", _savedFriendlyFire);
        GameObject player = HostLevel(_mode);
        _LevelSettingsToPlayer level = Level();

        Assert.NotNull(player);
        Assert.Equal(_friendlyFire, level.friendlyFire);
        // The scene camera stays on after joining DM and CoOp, but not the lobby.
        Assert.Equal(_sceneCamera, level.SceneCamera.enabled);
        // CoOp puts the player on team 1; the other modes use team 1 or 2, and the player's own
        // team must match the level's.
        Assert.InRange(level.team1or2, 1, _mode == "CoOp" ? 1 : 2);
        Assert.Equal(level.team1or2, player.GetComponent<Player_Team>().team1or2);
    }

    [Theory]
    [InlineData("Green Team", 1)]
    [InlineData("Red Team", 2)]
    public void L8_CtfTeamButtonsAddThePlayer(string _button, int _team)
    {
        // Without a team button CTF has no local player and keeps the scene camera on.
        Assert.Null(HostCtf(null));
        Assert.True(Level().SceneCamera.enabled);
        // HostCtf hosts again from the menu, this time choosing a team.
        GameObject player = HostCtf(_button);
        _LevelSettingsToPlayer level = Level();

        Assert.NotNull(player);
        // Green maps to team 1 and red to team 2.
        Assert.Equal(_team, level.team1or2);
        Assert.Equal(_team, player.GetComponent<Player_Team>().team1or2);
        Assert.True(level.PlayerHUD.GetComponent<Canvas>().enabled);
        Assert.False(level.SceneCamera.enabled);
        Assert.False(level.CanvasEscapeMenu.activeSelf);
    }

    [Fact]
    public void L9_FindsAFreeSpawnPointInTheTeamBounds()
    {
        HostLevel();
        Vector3 pos = Level().RayCastForPlayerSpawnPos("team1");

        // The spawn sits one unit up at y 1, inside the team1 bounds of the example scene: x from
        // -10 to -4, z from -3 to 3.
        Assert.Equal(1f, pos.y, 3);
        Assert.InRange(pos.x, -10f, -4f);
        Assert.InRange(pos.z, -3f, 3f);
    }

    [Fact]
    public void L9_NoGroundUnderTheBoundsGivesZero()
    {
        HostLevel();
        // Lifting the team2 bounds to y 50 leaves no ground for the search to hit.
        Level().spawnBoundsTeam2MeshRend.transform.position = new Vector3(7f, 50f, 0f);

        // A failed search returns the zero vector and logs the reason instead of throwing.
        Assert.Equal(Vector3.zero, Level().RayCastForPlayerSpawnPos("team2"));
        Assert.True(Logged("didn't find a spawn"));
    }

    [Fact]
    public void L10_RollsOverEachMinuteThenTimesUp()
    {
        // A two-minute round with 0.1 s frames; the expected texts pin the display exactly as the
        // level writes it at each time.
        PlayerPrefs.SetFloat("serverRoundTime", 2f);
        HostLevel();
        Host.frameTime = 0.1f;
        Host.Run(60.4f);
        Assert.Equal("1:01", TextOf("Text RoundTime"));
        Host.Run(1f);
        // One second later the minute rolls over, shown as "0:60".
        Assert.Equal("0:60", TextOf("Text RoundTime"));
        Host.Run(59f);
        // After 59 more seconds, 120.4 s in total, the clock shows the times-up text.
        Assert.Equal("00:00 Times up!", TextOf("Text RoundTime"));
    }

    [Fact]
    public void L11_RoundEndsOnTimeAndGoesBackToTheLobby()
    {
        // A one-minute round, so it ends between 59.5 s and 60.5 s of play.
        PlayerPrefs.SetFloat("serverRoundTime", 1f);
        GameObject player = HostCtf("Green Team");
        _LevelSettingsToPlayer level = Level();
        Host.frameTime = 0.1f;
        Host.Run(59.5f);
        Assert.False(level.canvasEndGame.activeSelf);
        Host.Run(1f);

        Assert.True(level.canvasEndGame.activeSelf);
        // No team has scored, so the tie text is the one shown.
        Assert.True(level.endGameTieText.activeSelf);
        Camera cam = player.GetComponent<Player_Camera>().PlayerCam;
        Assert.False(cam.gameObject.activeSelf);
        // At round end the player's camera and its audio listener are turned off and the scene
        // camera takes over.
        Assert.False(cam.GetComponent<AudioListener>().enabled);
        Assert.True(level.SceneCamera.enabled);
        // Eight seconds after the end screen the server is back in the lobby.
        Host.Run(8f);
        Assert.True(Level().isLobby);
    }

    [Theory]
    [InlineData("Lobby", false)]
    [InlineData("DM", true)]
    public void L11_OnlyTheLobbyRoundNeverEnds(string _mode, bool _ends)
    {
        PlayerPrefs.SetFloat("serverRoundTime", 1f);
        HostLevel(_mode);
        _LevelSettingsToPlayer level = Level();
        Host.frameTime = 0.1f;
        // 61 s passes the one-minute round, yet the lobby never ends; DM ends and has no tie
        // either way.
        Host.Run(61f);

        Assert.Equal(_ends, level.canvasEndGame.activeSelf);
        Assert.False(level.endGameTieText.activeSelf);
    }

    [Fact]
    public void L12_ScoreShowsAndPlaysTheTeamsMusic()
    {
        HostCtf("Green Team");
        _LevelSettingsToPlayer level = Level();
        // Team 2 scores one flag while the local player is on green (team 1), so the enemy tip and
        // the negative music are expected.
        level.CTFChangeScore(2, 1);

        Assert.Equal(1, level.CTF_SCORE_TEAM2);
        Assert.Equal("1", TextOf("Text Team2"));
        Assert.True(level.musicNegAudioS.isPlaying);
        Assert.False(level.musicPosAudioS.isPlaying);
        Assert.Equal("The enemy team (Red) captured your flag! (Tool Tip)", level.toolTipText.text);
    }

    [Fact]
    public void L12_ScoresAreLockedForFiveSecondsAndTheLimitEndsTheGame()
    {
        // A limit of 2 with the player on red, so green scores are enemy captures.
        PlayerPrefs.SetInt("serverFlagCapLimit", 2);
        HostCtf("Red Team");
        _LevelSettingsToPlayer level = Level();
        level.CTFChangeScore(1, 1);
        // The second score within five seconds of the first is ignored, leaving 1.
        level.CTFChangeScore(1, 1);
        Assert.Equal("1", TextOf("Text Team1"));
        Host.Run(5.1f);
        // After 5.1 s a score counts again, here for the other team.
        level.CTFChangeScore(2, 1);
        Assert.Equal("1", TextOf("Text Team2"));
        Assert.False(level.canvasEndGame.activeSelf);
        Host.Run(5.1f);
        // Green's second counted capture reaches the limit of 2 and ends the game with green
        // winning.
        level.CTFChangeScore(1, 1);

        Assert.Equal("2", TextOf("Text Team1"));
        Assert.True(level.canvasEndGame.activeSelf);
        Assert.True(level.endGameGreenWinsText.activeSelf);
        Assert.False(level.endGameRedWinsText.activeSelf);
    }

    [Fact]
    public void L13_ShotCoopEnemyCountsAKill()
    {
        GameObject player = HostLevel("CoOp");
        AI_CoopEnemy enemy = UnityEngine.Object.FindObjectOfType<AI_CoopEnemy>();
        // Aims at one unit above the enemy's origin; the player turns only around the vertical
        // axis and the recoil base pitches toward the target.
        Vector3 at = enemy.transform.position + Vector3.up, to = at - player.transform.position;
        player.transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        player.GetComponent<Player_Shoot_secondAttempt>().RecoilBaseTrans.LookAt(at);
        // One shot, then a second of play to let the hit and death register.
        Host.TapButton("Fire1");
        Host.Run(1f);

        Assert.Equal(1, Level().COOPEnemiesKilledCount);
        Assert.Equal("1", TextOf("Text COOPEnemiesKilledCount"));
        Assert.True(enemy.isDead);
    }

    [Fact]
    public void L14_KillsTextAddsKills()
    {
        HostLevel("DM");
        Level().KillTextUpdate(1);
        // Kills add up: 1 + 2 gives "3 Kills".
        Level().KillTextUpdate(2);

        Assert.Equal("3 Kills", TextOf("Kills Text"));
    }

    [Fact]
    public void L15_ShowsATipForItsTime()
    {
        HostLevel();
        Host.Run(7f);
        // A tip of 2 s; the text gets the " (Tool Tip)" suffix.
        Level().ToolTip("Jump", 2f, 1, false);
        Assert.Equal("Jump (Tool Tip)", Level().toolTipText.text);
        // 2.1 s later, just past its time, the tip is cleared.
        Host.Run(2.1f);
        Assert.Equal("", Level().toolTipText.text);
    }

    [Fact]
    public void L15_OnlyAnOverrideReplacesATipAndDeathClearsAllButTheBeltGrenade()
    {
        GameObject player = HostLevel();
        Host.Run(7f);
        _LevelSettingsToPlayer level = Level();
        level.ToolTip("A", 5f, 1, false);
        // A non-override tip does not replace one still showing; only the override C does.
        level.ToolTip("B", 5f, 1, false);
        Assert.Equal("A (Tool Tip)", level.toolTipText.text);
        level.ToolTip("C", 5f, 1, true);
        Assert.Equal("C (Tool Tip)", level.toolTipText.text);

        player.GetComponent<Player_Health>().isDead = true;
        // While the player is dead, D replaces C without an override.
        level.ToolTip("D", 5f, 1, false);
        Assert.Equal("D (Tool Tip)", level.toolTipText.text);
        level.ToolTip("A grenade on your belt was shot!", 5f, 1, true);
        // The belt-grenade tip is not replaced by the later tip E.
        level.ToolTip("E", 5f, 1, false);
        Assert.Equal("A grenade on your belt was shot! (Tool Tip)", level.toolTipText.text);
    }

    [Fact]
    public void L16_ExitButtonStopsTheHostAndLoadsTheMenu()
    {
        HostLevel();
        Host.Tap(KeyCode.Escape);
        Assert.True(Host.Click(Level().exitToMenuButton));

        Assert.Equal("MainMenu", Application.loadedLevelName);
        // Exiting stops the server as well as loading the menu.
        Assert.False(NetworkServer.active);
    }

    [Theory]
    [InlineData(false, "MainMenu")]
    [InlineData(true, "Level1_Town_CTF")]
    public void L16_QExitsOnlyWithoutALocalPlayer(bool _joined, string _scene)
    {
        // Joining a team gives a local player, which makes Q do nothing.
        HostCtf(_joined ? "Green Team" : null);
        Host.Tap(KeyCode.Q);
        Host.Step();

        Assert.Equal(_scene, Application.loadedLevelName);
    }

    [Fact]
    public void L17_SevenEightNineZeroTogglesDevMode()
    {
        HostLevel();
        _LevelSettingsToPlayer level = Level();
        // Pressing the chord a second time turns dev mode and admin back off.
        DevMode();
        Assert.True(level.isDevMode);
        Assert.True(level.isAdmin);
        Assert.True(level.serverSettingsButtonSet.activeSelf);
        Assert.True(Logged("Dev Mode On"));
        DevMode();
        Assert.False(level.isDevMode);
        Assert.False(level.isAdmin);
        Assert.True(Logged("Dev Mode Off"));
    }

    [Fact]
    public void L18_FirstSpawnSeatsEachPilotInTheirOwnPlane()
    {
        HostLevel();
        Biplane[] planes = UnityEngine.Object.FindObjectsOfType<Biplane>();
        GameObject[] pilots = { RemotePlayer(new Vector3(3f, 1f, 3f)), RemotePlayer(new Vector3(-3f, 1f, 3f)) };
        for (int i = 0; i < 2; i++)
        {
            // Each remote pilot is paired with a different plane found in the lobby.
            pilots[i].GetComponent<Player_Vehicles>().isBiplanePilot = true;
            pilots[i].GetComponent<Player_Vehicles>().biplane = planes[i].gameObject;
        }
        // 2.1 s gives the level time to seat each pilot under their own plane's pilot position.
        Host.Run(2.1f);

        Assert.Same(planes[0].pilotPos, pilots[0].transform.parent);
        Assert.Same(planes[1].pilotPos, pilots[1].transform.parent);
    }

    [Fact]
    public void L19_LobbySpawnsBiplanesACrateAndACloud()
    {
        HostLevel();
        _LevelSettingsToPlayer level = Level();
        Biplane[] planes = UnityEngine.Object.FindObjectsOfType<Biplane>();

        Assert.Equal(2, planes.Length);
        // A plane counts as at a spawn point when within one unit of it.
        Assert.Contains(planes, p => Vector3.Distance(p.transform.position, level.spawnPointBiplane1.position) < 1f);
        Assert.Contains(planes, p => Vector3.Distance(p.transform.position, level.spawnPointBiplane2.position) < 1f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ParaCrate>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Environment_Cloud>());
    }

    [Fact]
    public void L19_BiplanesRespawnEvenWhenAllAreGone()
    {
        HostLevel();
        _LevelSettingsToPlayer level = Level();
        Biplane[] planes = UnityEngine.Object.FindObjectsOfType<Biplane>();
        // Only the plane at spawn point 1 is destroyed; five seconds later a new one must stand
        // there again.
        UnityEngine.Object.Destroy(planes.First(p => Vector3.Distance(p.transform.position, level.spawnPointBiplane1.position) < 1f).gameObject);
        Host.Run(5.1f);
        planes = UnityEngine.Object.FindObjectsOfType<Biplane>();
        Assert.Equal(2, planes.Length);
        Assert.Contains(planes, p => Vector3.Distance(p.transform.position, level.spawnPointBiplane1.position) < 1f);

        foreach (Biplane plane in planes)
        {
            // With every plane gone, both spawn points must be filled again.
            UnityEngine.Object.Destroy(plane.gameObject);
        }
        Host.Run(5.1f);
        planes = UnityEngine.Object.FindObjectsOfType<Biplane>();
        Assert.Equal(2, planes.Length);
        Assert.Contains(planes, p => Vector3.Distance(p.transform.position, level.spawnPointBiplane1.position) < 1f);
        Assert.Contains(planes, p => Vector3.Distance(p.transform.position, level.spawnPointBiplane2.position) < 1f);
    }

    [Fact]
    public void L19_OneSpawnPointKeepsRespawningThere()
    {
        HostLevel();
        _LevelSettingsToPlayer level = Level();
        Vector3 point = level.spawnPointBiplane1.position;
        // With spawn point 2 removed, respawning must keep using point 1 without logging an error.
        level.spawnPointBiplane2 = null;
        for (int i = 0; i < 2; i++)
        {
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectsOfType<Biplane>().First(p => Vector3.Distance(p.transform.position, point) < 1f).gameObject);
            Host.Run(5.1f);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Biplane>(), p => Vector3.Distance(p.transform.position, point) < 1f);
        }
        Assert.False(Logged("Error"));
    }

    [Fact]
    public void L19_CratesStopAtTwentyOne()
    {
        HostLevel();
        // A fixed one-second crate interval, with 0.25 s frames over 60 s, would make far more
        // than 21 crates, so the count shows the cap.
        Level().paraCratetSpawnTimeMin = 1;
        Level().paraCratetSpawnTimeMax = 1;
        Host.frameTime = 0.25f;
        Host.Run(60f);

        Assert.Equal(21, UnityEngine.Object.FindObjectsOfType<ParaCrate>().Length);
    }

    [Fact]
    public void L19_NoCloudAtLowQuality()
    {
        // Set before hosting so the level sees the low quality level when it decides on the cloud.
        QualitySettings.SetQualityLevel(1, true);
        HostLevel();

        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Environment_Cloud>());
    }

    [Fact]
    public void L20_AnnouncesTheServerOnTheLan()
    {
        using UdpClient listener = new UdpClient();
        // Reuse lets the test bind port 5100 even if another socket holds it.
        listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Client.Bind(new IPEndPoint(IPAddress.Any, 5100));
        listener.JoinMulticastGroup(IPAddress.Parse("224.0.0.224"));
        // Three seconds, so Receive throws rather than blocking when no announcement arrives.
        listener.Client.ReceiveTimeout = 3000;
        // The listener is bound before hosting so announcements sent during the hosted second are
        // not missed.
        HostLevel("DM");
        Host.Run(1f);
        IPEndPoint from = null;

        Assert.Equal("GameServer", Encoding.ASCII.GetString(listener.Receive(ref from)));
    }

    [Fact]
    public void L21_DropsAPlayerThatDoesNotAnswer()
    {
        GameObject host = HostLevel("DM");
        GameObject remote = RemotePlayer(new Vector3(3f, 1f, 3f));
        NetworkConnection conn = Connect(remote, "127.0.0.7");
        Host.frameTime = 0.1f;
        Host.Run(17f);

        // After 17 s of 0.1 s frames the copy is removed and its connection address emptied, while
        // the host's own player stays.
        Assert.True(remote == null);
        Assert.Equal("", conn.address);
        Assert.True(host != null);
        Assert.Equal("Pass", Level().playerBeingTestedForConn);
    }

    [Fact]
    public void L21_BackToTheLobbyWithNoPlayers()
    {
        HostCtf(null);
        Host.frameTime = 0.1f;
        Host.Run(25f);
        // With no players, CTF still runs at 25 s and has returned to the lobby by 35 s.
        Assert.True(Level().isCTF);
        Host.Run(10f);

        Assert.True(Level().isLobby);
    }

    [Fact]
    public void L22_ThrottlesNetUpdatesToTheSendRate()
    {
        HostLevel("DM");
        _LevelSettingsToPlayer level = Level();
        // Counts the frames out of 60 in which the level allows a network update.
        int Sends()
        {
            int n = 0;
            for (int i = 0; i < 60; i++)
            {
                Host.Step();
                n += level.canSendNetUpdate ? 1 : 0;
            }
            return n;
        }

        Assert.InRange(Sends(), 10, 20);
        Assert.False(level.updateCapIsDelaying);
        // Matching 1/60 s here means each Step is a 60th of a second, so 60 Steps span one second:
        // 10 to 20 sends per second at first.
        Assert.Equal(1f / 60f, level.timeSinceLastUpdate, 3);
        Host.Run(10f);
        // After ten more seconds the rate is higher, 21 to 40 sends per second.
        Assert.InRange(Sends(), 21, 40);
    }

    [Theory]
    [InlineData(0.04f, true, 70f, ShadowCastingMode.Off)]
    [InlineData(1f / 60f, true, 120f, ShadowCastingMode.On)]
    [InlineData(1f / 60f, false, 70f, ShadowCastingMode.Off)]
    public void L23_ShadowsFollowTheFrameRate(float _frameTime, bool _menuOpen, float _distance, ShadowCastingMode _shadows)
    {
        // A high quality level, so the shadow settings are left to the frame-rate checks.
        QualitySettings.SetQualityLevel(4, true);
        GameObject player = HostLevel("DM");
        MeshRenderer body = player.GetComponentInChildren<MeshRenderer>();
        if (_menuOpen)
        {
            Host.Tap(KeyCode.Escape);
        }
        Host.frameTime = _frameTime;
        Host.Run(20f);

        // Only 60 fps frames with the menu open give distance 120 and body shadows on; 25 fps
        // frames, or a closed menu, give 70 and off.
        Assert.Equal(_distance, QualitySettings.shadowDistance);
        Assert.Equal(_shadows, body.shadowCastingMode);
    }

    [Fact]
    public void L26_LogsAJoinAndSpanksAListedAddress()
    {
        string log = DedFiles("localClient");
        GameObject player = HostLevel();
        // The dedicated flag is set after hosting, and 2.1 s later the join has been logged.
        PlayerPrefs.SetInt("isDedicatedServer", 1);
        Host.Run(2.1f);

        // One line: date, time, the player's name, two spaces, then the connection address, which
        // matches the listed "localClient".
        Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d Alice  localClient$", File.ReadAllLines(log).Single());
        // A listed address gets its player flung upward, over 10 units per second.
        Assert.True(player.GetComponent<Rigidbody>().velocity.y > 10f);
    }

    [Theory]
    [InlineData(1, "127.0.0.3")]
    [InlineData(0, "localClient")]
    public void L26_OnlyADedicatedServerLogsAndOnlyListedAddressesAreSpanked(int _dedicated, string _listed)
    {
        string log = DedFiles(_listed);
        GameObject player = HostLevel();
        PlayerPrefs.SetInt("isDedicatedServer", _dedicated);
        Host.Run(2.1f);

        // The log is written only on a dedicated server, and neither row flings the player.
        Assert.Equal(_dedicated == 1, File.Exists(log));
        Assert.True(player.GetComponent<Rigidbody>().velocity.y < 1f);
    }

    [Fact]
    public void L27_RelaysFeedbackOnlyOnADedicatedServer()
    {
        HostLevel("DM");
        // Port 0 lets the system pick a free port, which is read and freed for the SMTP server.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using SimpleSmtpServer smtp = SimpleSmtpServer.Start(port);
        EmailTextComments email = Level().GetComponent<EmailTextComments>();
        email.smtpHost = "127.0.0.1";
        email.smtpPort = port;
        // Sent before the dedicated flag, so this message must not be relayed.
        Level().CallCmdEmail("Not relayed");
        PlayerPrefs.SetInt("isDedicatedServer", 1);
        Level().CallCmdEmail("Great game");

        // Mail goes out asynchronously, so the test waits up to 10 s for the first message.
        Assert.True(SpinWait.SpinUntil(() => smtp.ReceivedEmailCount > 0, 10000));
        // The extra wait lets a late second message arrive, so Single really proves only one was
        // relayed.
        Thread.Sleep(300);
        Assert.Single(smtp.ReceivedEmail);
        Assert.Contains("Great game", smtp.ReceivedEmail[0].MessageParts[0].BodyData);
    }
}
