// Stand-in for Unity's UNet networking (NetworkManager): not Unity; host mode in one process, no sockets; only the
// members this game calls.
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string onlineScene = "";
        public string offlineScene = "";
        public GameObject playerPrefab;
        public NetworkClient client;
        public NetworkMatch matchMaker;

        NetworkID m_HostedMatch = NetworkID.Invalid;

        static NetworkManager()
        {
            NetworkServer.EnsureHooks();
        }

        protected NetworkManager()
        {
        }

        public string networkAddress { get; set; } = "localhost";
        public int networkPort { get; set; } = 7777;

        public int numPlayers => NetworkServer.numPlayers;

        // One manager persists across scenes; a second one arriving with a scene destroys itself, as UNet's does.
        void Awake()
        {
            if (singleton != null && singleton != this)
            {
                Object.DestroyNow(gameObject);
                return;
            }
            singleton = this;
            transform.root.gameObject.persistent = true;
        }

        // Server and local client in this process; the online scene loads unless it is already the current one.
        public NetworkClient StartHost()
        {
            if (NetworkServer.active)
            {
                return client;
            }
            NetworkServer.Listen();
            client = new NetworkClient("localhost", networkPort, new NetworkConnection("localServer"));
            NetworkServer.localClient = client;
            ClientScene.Ready(client.connection);
            if (!string.IsNullOrEmpty(onlineScene) && onlineScene != Application.loadedLevelName && onlineScene != offlineScene)
            {
                Host.LoadScene(onlineScene);
            }
            else
            {
                NetworkServer.SpawnSceneObjects();
            }
            return client;
        }

        // No remote server here: the client records the address and stays unconnected; no socket opens.
        public NetworkClient StartClient() => StartClient(networkAddress, networkPort);

        NetworkClient StartClient(string address, int port)
        {
            string ip = address == "localhost" ? "127.0.0.1" : address;
            client = new NetworkClient(ip, port, new NetworkConnection(ip));
            return client;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        void StopServer()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            if (m_HostedMatch != NetworkID.Invalid)
            {
                NetworkMatch.DropMatch(m_HostedMatch);
                m_HostedMatch = NetworkID.Invalid;
            }
            NetworkServer.Shutdown();
            LoadOfflineScene();
        }

        public void StopClient()
        {
            client = null;
            NetworkServer.localClient = null;
            NetworkClient.ShutdownAll();
            ClientScene.Reset();
            LoadOfflineScene();
        }

        // UNet skips reloading the current scene; two stops in one frame ask for one pending load.
        void LoadOfflineScene()
        {
            if (!string.IsNullOrEmpty(offlineScene) && offlineScene != Application.loadedLevelName)
            {
                Host.LoadScene(offlineScene);
            }
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene: no scene name given.");
                return;
            }
            NetworkServer.SetAllClientsNotReady();
            // Loads the new scene only in this process; UNet's ServerChangeScene also sends the
            // scene name to every client so they load it too, but no such message goes out in this
            // stub.
            Host.LoadScene(newSceneName);
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null)
            {
                matchMaker = gameObject.AddComponent<NetworkMatch>();
            }
        }

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (!success)
            {
                Debug.LogError("Match not created: " + extendedInfo);
                return;
            }
            m_HostedMatch = matchInfo.networkId;
            // The match info is not passed on, so the host runs without the relay; UNet's
            // OnMatchCreate hands the match info to StartHost.
            StartHost();
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (!success)
            {
                Debug.LogError("Match not joined: " + extendedInfo);
                return;
            }
            StartClient(matchInfo.address, matchInfo.port);
        }
    }
}
