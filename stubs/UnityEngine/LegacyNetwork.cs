// Stand-in for Unity's legacy networking (Network, MasterServer, HostData, NetworkPlayer, NetworkConnectionError,
// NetworkDisconnection): not Unity; in-process state and host list, no sockets; only the members this game calls.
using UnityEngine.Networking;

namespace UnityEngine
{
    public enum NetworkConnectionError
    {
        NoError = 0,
        AlreadyConnectedToAnotherServer = -1,
        EmptyConnectTarget = -4
    }

    public enum NetworkDisconnection
    {
        Disconnected = 19
    }

    public struct NetworkPlayer
    {
        public string ipAddress => "127.0.0.1";
        public string externalIP => "127.0.0.1";
    }

    public sealed class HostData
    {
        public string gameType;
        public string gameName;
        public string comment;
        public string[] ip;

        internal HostData()
        {
        }
    }

    // Server and client state only: nothing listens and nothing is dialled.
    public static class Network
    {
        static bool s_IsServer;
        static bool s_IsClient;
        internal static int listenPort;
        internal static string connectAddress;
        internal static int connectPort;

        static Network()
        {
            NetworkServer.EnsureHooks();
        }

        public static bool isServer => s_IsServer;
        public static bool isClient => s_IsClient;
        public static NetworkPlayer player => new NetworkPlayer();

        public static bool HavePublicAddress() => false;

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (s_IsServer || s_IsClient)
            {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }
            s_IsServer = true;
            Network.listenPort = listenPort;
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (string.IsNullOrEmpty(IP))
            {
                return NetworkConnectionError.EmptyConnectTarget;
            }
            if (s_IsServer || s_IsClient)
            {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }
            s_IsClient = true;
            connectAddress = IP;
            connectPort = remotePort;
            return NetworkConnectionError.NoError;
        }

        // A server that shuts down leaves the master server's list.
        public static void Disconnect()
        {
            if (s_IsServer)
            {
                MasterServer.UnregisterHost();
            }
            s_IsServer = false;
            s_IsClient = false;
            listenPort = 0;
            connectAddress = null;
            connectPort = 0;
        }
    }

    // The master server's list lives in this process; this process registers at most one host in it.
    public static class MasterServer
    {
        static HostData s_Registered;
        static HostData[] s_Received;

        static MasterServer()
        {
            NetworkServer.EnsureHooks();
        }

        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            s_Registered = new HostData
            {
                gameType = gameTypeName, gameName = gameName, comment = comment, ip = new[] { "127.0.0.1" }
            };
        }

        public static void UnregisterHost() => s_Registered = null;

        public static void RequestHostList(string gameTypeName)
        {
            s_Received = s_Registered != null && s_Registered.gameType == gameTypeName ? new[] { s_Registered } : null;
        }

        // The last list received; null while no host has been listed.
        public static HostData[] PollHostList() => s_Received;

        internal static void Reset()
        {
            s_Registered = null;
            s_Received = null;
        }
    }
}
