using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a reset host with its own PlayerPrefs file and the example's scenes.
public abstract class GameTest : IDisposable
{
    protected readonly string prefsFile = Path.GetTempFileName();

    protected GameTest()
    {
        Host.Reset();
        Host.SetPrefsFile(prefsFile);
        Host.SetDataPath(Path.GetTempPath());
        Scenes.lobbyMode = "Lobby";
        Scenes.Register();
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(prefsFile);
    }

    protected static object Field(object _target, string _name)
    {
        return _target.GetType().GetField(_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_target);
    }

    protected static MainMenu Menu()
    {
        Host.LoadScene("MainMenu");
        Host.Step();
        return UnityEngine.Object.FindObjectOfType<MainMenu>();
    }

    // Hosts from the menu as a player does, into the lobby built in the given mode; returns the local player.
    protected static GameObject HostLevel(string _mode = "Lobby")
    {
        Scenes.lobbyMode = _mode;
        PlayerPrefs.SetString("Player Name", "Alice");
        Menu();
        Host.Click("hostButtonFirst");
        Host.Click("buttonHost");
        Host.Step(2);
        return Level().localPlayer;
    }

    // Dev mode's chord: 7, 8 and 9 held while 0 is pressed (it toggles).
    protected static void DevMode()
    {
        Host.Press(KeyCode.Alpha7);
        Host.Press(KeyCode.Alpha8);
        Host.Press(KeyCode.Alpha9);
        Host.Tap(KeyCode.Alpha0);
        Host.Release(KeyCode.Alpha7);
        Host.Release(KeyCode.Alpha8);
        Host.Release(KeyCode.Alpha9);
    }

    protected static _LevelSettingsToPlayer Level() => UnityEngine.Object.FindObjectOfType<_LevelSettingsToPlayer>();

    protected static T Find<T>(string _name) where T : Component => GameObject.Find(_name).GetComponent<T>();

    protected static string TextOf(string _name) => Find<Text>(_name).text;

    protected static bool Logged(string _part) => Host.Log.Any(l => l.Contains(_part));

    // A second player, as a remote client's copy spawned by the server.
    protected static GameObject RemotePlayer(Vector3 _pos)
    {
        GameObject player = UnityEngine.Object.Instantiate(NetworkManager.singleton.playerPrefab, _pos, Quaternion.identity);
        NetworkServer.Spawn(player);
        Host.Step(2);
        return player;
    }
}
