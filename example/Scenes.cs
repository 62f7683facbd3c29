// The host's part: the main menu and the levels, as Unity would load them from the scene files.
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    // The mode of the next "Level0_Lobby" build: "Lobby", "DM" or "CoOp" ("Level1_Town_CTF" is CTF).
    public static string lobbyMode = "Lobby";

    /// <summary>
    /// Maps each scene name to its builder. The Level0_Lobby lambda reads lobbyMode when the scene
    /// loads, not here, so a mode set by the "scene" command takes effect on that load.
    /// </summary>
    public static void Register()
    {
        Host.Register("MainMenu", MainMenuScene);
        Host.Register("Level0_Lobby", () => Level(lobbyMode));
        Host.Register("Level1_Town_CTF", () => Level("CTF"));
        Host.Register("PreLoadedObjects", PreLoadedObjectsScene);
        Host.Register("StressTest", StressTestScene);
    }

    static void MainMenuScene()
    {
        // The network manager goes online to Level0_Lobby and back to MainMenu when offline. Its
        // player prefab is built again on each menu load.
        NetManagerPlayerSelector netManager = Add<NetManagerPlayerSelector>("NetworkManager");
        netManager.onlineScene = "Level0_Lobby";
        netManager.offlineScene = "MainMenu";
        netManager.playerPrefab = PlayerPrefab();

        GameObject menuGM = Obj("MainMenu");
        MainMenu menu = menuGM.AddComponent<MainMenu>();
        menuGM.AddComponent<EmailTextComments>();
        // Each named field gets its own child of the MainMenu object, found by that name.
        Wire(menu, menuGM.transform, "openSupportSetButton", "SupDisplaySet", "supHat", "supHat2", "helmet",
            "sendMeMessageInputField", "sendMeMessageButton", "sendMeMessageNameInputField", "sendMeMessageEmailInputField",
            "sendMeMessageText", "typedMessageText",
            "hostButtonFirst", "buttonHost", "buttonHostInternet", "buttonJoinByIP", "buttonQuit", "buttonHomepage", "supportBuy",
            "buttonSM_FB", "buttonSM_Home", "buttonSM_IG", "buttonSM_Patreon", "buttonSM_Twitter", "buttonSM_Steam",
            "buttonSM_YouTube", "buttonSM_PayPalDonate", "buttonPlayerModel1", "buttonPlayerModel2", "playDateText",
            "inputFieldPlayerName", "inputFieldServerName", "inputFieldIP", "textPlayerName", "textServerName", "textIP",
            "sliderRoundTime", "sliderFlagCaptureLimit", "textRoundTime", "textFlagCapLimit", "dropdownGameMode",
            "toggleFriendlyFire", "toggleBloodEffects",
            "musicManVolumeSlider", "musicManAudioScrouse", "menuMusicAudioSource", "musicManOffScreenTrans",
            "musicManOnScreenTrans", "musicManOnScreenBackTrans", "sun", "spotLight", "pointLight", "spinningCenterPieceTrans");
        // The supporter toggles sit inside the panel; the supporter hats start hidden.
        Wire(menu, menu.SupDisplaySet.transform, "supHatToggle", "supSeedsToggle");
        // Both supporter hats start hidden.
        menu.supHat.SetActive(false);
        menu.supHat2.SetActive(false);
        // The menu's audio sources play on awake.
        menu.musicManAudioScrouse.Play();
        menu.menuMusicAudioSource.Play();
        // Round time runs from 1 to 30 and starts at 7. The flag capture limit runs from 1 to 10
        // and starts at 3.
        menu.sliderRoundTime.minValue = 1f;
        menu.sliderRoundTime.maxValue = 30f;
        menu.sliderRoundTime.value = 7f;
        menu.sliderFlagCaptureLimit.minValue = 1f;
        menu.sliderFlagCaptureLimit.maxValue = 10f;
        menu.sliderFlagCaptureLimit.value = 3f;
        // The music man's marks: off screen at x -12, on screen at x -2, and the on-screen back
        // mark 7 further in z.
        menu.musicManOffScreenTrans.position = new Vector3(-12f, 0f, 5f);
        menu.musicManOnScreenTrans.position = new Vector3(-2f, 0f, 5f);
        menu.musicManOnScreenBackTrans.position = new Vector3(-2f, 0f, 12f);

        MusicMan musicMan = Add<MusicMan>("MusicMan");
        // The arms object is a child of MusicMan, so it moves with it.
        musicMan.musicMansArmsTrans = Obj("Arms", musicMan.transform).transform;
        menu.musicMan = musicMan.transform;
    }

    /// <summary>
    /// Builds one level for a mode: "Lobby", "DM", "CoOp" or "CTF". The HUD, the escape menu and
    /// the vehicle prefabs are built for every mode; only flag bases, the co-op enemy and lobby
    /// spawning depend on it.
    /// </summary>
    static void Level(string _mode)
    {
        // The ground is 200 by 200 and 1 thick, centred at -0.5, so its top is at y 0.
        Box("Ground", null, new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f)).tag = "Terrain";
        Camera sceneCam = Add<Camera>("SceneCamera");
        sceneCam.gameObject.AddComponent<AudioListener>();
        sceneCam.tag = "MainCamera";

        GameObject levelGM = Obj("LevelSettings");
        // The level settings object carries a NetworkIdentity.
        levelGM.AddComponent<NetworkIdentity>();
        _LevelSettingsToPlayer level = levelGM.AddComponent<_LevelSettingsToPlayer>();
        levelGM.AddComponent<EmailTextComments>();
        // Each of the four known modes sets exactly one flag; any other string leaves all four
        // false.
        level.isLobby = _mode == "Lobby";
        level.isDM = _mode == "DM";
        level.isCoOp = _mode == "CoOp";
        level.isCTF = _mode == "CTF";
        level.SceneCamera = sceneCam;
        // Team 0 spawns at the centre, team 1 at x -7 and team 2 at x 7, turned 180 degrees to
        // face back.
        level.spawnBoundsTeam0MeshRend = SpawnBounds("SpawnBoundsTeam0", new Vector3(0f, 2.5f, 0f));
        level.spawnBoundsTeam1MeshRend = SpawnBounds("SpawnBoundsTeam1", new Vector3(-7f, 2.5f, 0f));
        level.spawnBoundsTeam2MeshRend = SpawnBounds("SpawnBoundsTeam2", new Vector3(7f, 2.5f, 0f));
        level.spawnBoundsTeam2MeshRend.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

        // The HUD objects the level finds by name; they must be active when it starts.
        Transform hud = Add<Canvas>("CanvasHUD").transform;
        // Every mode builds these HUD texts on CanvasHUD.
        foreach (string name in new[] { "Health Text", "Ammo Text", "Clips Text", "Reloading Text", "Coin Text", "TreeSeed Text" })
        {
            Add<Text>(name, hud);
        }
        // Shown in every mode: kills, cause of death, round time and the CTF scores.
        Transform score = Obj("CanvasScore").transform;
        foreach (string name in new[] { "Kills Text", "CaseOfDeath Text", "Text RoundTime", "Text Team1", "Text Team2" })
        {
            Add<Text>(name, score);
        }
        Obj("Grenade HUD Set", hud);
        Obj("CanvasDebug");
        Obj("CanvasDM");
        Add<Text>("Text COOPEnemiesKilledCount", Obj("CanvasCOOP").transform);
        Add<Button>("Button SpawnDM", Obj("CanvasCTF").transform);
        Transform escape = Obj("CanvasEscapeMenu").transform;
        foreach (string name in new[] { "Ping Text", "Text FPS", "Text biplane mouse", "Text player mouse", "Player List Green Text", "Player List Red Text" })
        {
            Add<Text>(name, escape);
        }
        Add<Slider>("Slider player sens", escape);
        Add<Slider>("Slider biplane sens", escape);
        Add<Button>("Green Team", escape);
        Add<Button>("Red Team", escape);
        // These fields get children of the escape menu, each named after its field.
        Wire(level, escape, "inputFieldPlayerName", "buttonFirstTimeLoadOk", "exitToMenuButton", "toggleBloodEffects", "toggleToolTips",
            "audioVolumeSlider", "pingText", "serverIPText", "playerListTextPrefab", "serverSettingsButtonSet");
        // Tool tips show until the player turns them off.
        level.toggleToolTips.isOn = true;
        // The level scales the name field through its RectTransform.
        level.inputFieldPlayerName.gameObject.AddComponent<RectTransform>();
        Transform settings = level.serverSettingsButtonSet.transform;
        // The server settings fields sit inside serverSettingsButtonSet, which was wired just
        // above; that is why the two Wire calls come in this order.
        Wire(level, settings, "buttonLoadLobby", "buttonLoadDesertTownCTF", "sliderRoundTime", "sliderFlagCapsToWin", "toggleFriedlyFire",
            "textRoundTime", "textflagCapsToWin", "flagsToWinText");
        // The level's sliders use the same ranges as the menu's: 1 to 30 and 1 to 10.
        level.sliderRoundTime.minValue = 1f;
        level.sliderRoundTime.maxValue = 30f;
        level.sliderFlagCapsToWin.minValue = 1f;
        level.sliderFlagCapsToWin.maxValue = 10f;
        Transform endGame = Obj("CanvasEndGame").transform;
        level.canvasEndGame = endGame.gameObject;
        Wire(level, endGame, "endGameGreenWinsText", "endGameRedWinsText", "endGameTieText");
        // A null parent puts these objects at the scene root.
        Wire(level, null, "ServerRestartText", "AmmoHudSet", "CanvasToolTip", "musicPosAudioS", "musicNegAudioS");
        // The tool-tip Text goes inside CanvasToolTip, which the Wire call above has just made.
        level.toolTipText = Add<Text>("Text ToolTip", level.CanvasToolTip.transform);

        level.ParaCratePrefab = ParaCratePrefab();
        level.biplanePrefab = BiplanePrefab();
        level.OstrichPrefab = OstrichPrefab();
        level.JeepPrefab = JeepPrefab();
        level.cloudPrefab = CloudPrefab();
        if (_mode == "CTF")
        {
            // The flag bases stand 80 apart, at x -40 and x 40.
            Add<Flag_Base_Team1>("FlagBaseTeam1_Prefab", null, new Vector3(-40f, 0f, 0f));
            Add<Flag_Base_Team2>("FlagBaseTeam2_Prefab", null, new Vector3(40f, 0f, 0f));
        }
        if (_mode == "CoOp")
        {
            // The co-op enemy stands at x -20. Its tagged body box spans 0 to 1.8 up.
            GameObject enemy = Obj("CoopEnemy", null, new Vector3(-20f, 0f, 0f));
            enemy.AddComponent<AI_CoopEnemy>();
            enemy.AddComponent<Rigidbody>();
            Box("CoopEnemy Body", enemy.transform, new Vector3(0f, 0.9f, 0f), new Vector3(0.6f, 1.8f, 0.6f)).tag = "CoopEnemy";
        }
        if (_mode == "Lobby")
        {
            // Only the lobby spawns biplanes, clouds and para crates.
            level.isSpawningBiplanes = true;
            level.isSpawningClounds = true;
            level.isSpawningParaCrates = true;
            // The two biplane spawn points are 20 apart along x, at y 1 and z -40.
            level.spawnPointBiplane1 = Obj("SpawnPointBiplane1", null, new Vector3(30f, 1f, -40f)).transform;
            level.spawnPointBiplane2 = Obj("SpawnPointBiplane2", null, new Vector3(50f, 1f, -40f)).transform;
            World(null);
        }
    }

    static MeshRenderer SpawnBounds(string _name, Vector3 _pos)
    {
        // Spawn bounds are root objects holding a blank MeshRenderer at the given position.
        MeshRenderer rend = Add<MeshRenderer>(_name, null, _pos);
        // The spawn search casts down the bounds' height, so they reach into the ground.
        rend.transform.localScale = new Vector3(6f, 6f, 6f);
        return rend;
    }
}
