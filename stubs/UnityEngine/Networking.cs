// Stand-in for Unity's UNet networking (NetworkBehaviour and its weaver surface, NetworkIdentity, NetworkServer,
// NetworkClient, NetworkConnection, ClientScene, NetworkWriter/Reader, attributes): not Unity; host mode in one
// process, no sockets; only the members this game calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel;
        /// <summary>
        /// UNet's attribute starts sendInterval at 0.1 seconds; this one starts it at 0, so a class
        /// that sets only channel reads an interval of 0 here.
        /// </summary>
        public float sendInterval;
    }

    public static class MsgType
    {
        public const short Rpc = 2;
        public const short Command = 5;
    }

    public static class NetworkCRC
    {
        /// <summary>
        /// Empty here: UNet records each script's name and channel for the CRC check made when a
        /// client connects; nothing is recorded or checked in this process.
        /// </summary>
        public static void RegisterBehaviour(string name, int channel)
        {
        }
    }

    public struct NetworkInstanceId
    {
        readonly uint m_Value;

        internal NetworkInstanceId(uint value)
        {
            m_Value = value;
        }

        internal uint Value => m_Value;
        public override string ToString() => m_Value.ToString();
    }

    // UNet's wire format: little-endian fixed sizes, packed uints, strings as ushort byte count + UTF-8.
    public class NetworkWriter
    {
        readonly List<byte> m_Buffer = new List<byte>();

        public NetworkWriter()
        {
        }

        internal byte[] ToArray() => m_Buffer.ToArray();

        void WriteByte(uint value) => m_Buffer.Add((byte)value);

        public void Write(short value)
        {
            WriteByte((uint)value & 0xFF);
            WriteByte(((uint)value >> 8) & 0xFF);
        }

        public void Write(bool value) => WriteByte(value ? 1u : 0u);

        public void Write(float value)
        {
            uint bits = (uint)BitConverter.SingleToInt32Bits(value);
            for (int i = 0; i < 4; i++)
            {
                WriteByte((bits >> (8 * i)) & 0xFF);
            }
        }

        public void Write(string value)
        {
            if (value == null)
            {
                Write((short)0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            // The byte count is cast to short with no check, and the reader takes it back as
            // ushort, so a string over 65535 bytes writes a wrapped count; UNet throws instead for
            // strings past its 32 KB limit.
            Write((short)bytes.Length);
            m_Buffer.AddRange(bytes);
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);

        public void WritePackedUInt32(uint value)
        {
            if (value <= 240)
            {
                WriteByte(value);
            }
            else if (value <= 2287)
            {
                WriteByte((value - 240) / 256 + 241);
                WriteByte((value - 240) % 256);
            }
            else if (value <= 67823)
            {
                WriteByte(249);
                WriteByte((value - 2288) / 256);
                WriteByte((value - 2288) % 256);
            }
            else
            {
                int n = value <= 16777215 ? 3 : 4;
                WriteByte(n == 3 ? 250u : 251u);
                for (int i = 0; i < n; i++)
                {
                    WriteByte((value >> (8 * i)) & 0xFF);
                }
            }
        }
    }

    public class NetworkReader
    {
        readonly byte[] m_Buffer;
        int m_Pos;

        internal NetworkReader(NetworkWriter writer)
        {
            m_Buffer = writer.ToArray();
        }

        byte ReadByte() => m_Buffer[m_Pos++];

        internal short ReadInt16() => (short)(ReadByte() | ReadByte() << 8);

        public bool ReadBoolean() => ReadByte() != 0;

        public float ReadSingle()
        {
            uint bits = 0;
            for (int i = 0; i < 4; i++)
            {
                bits |= (uint)ReadByte() << (8 * i);
            }
            return BitConverter.Int32BitsToSingle((int)bits);
        }

        public string ReadString()
        {
            int count = (ushort)ReadInt16();
            string s = Encoding.UTF8.GetString(m_Buffer, m_Pos, count);
            m_Pos += count;
            return s;
        }

        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());

        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

        internal NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());

        public uint ReadPackedUInt32()
        {
            uint a0 = ReadByte();
            if (a0 < 241)
            {
                return a0;
            }
            uint a1 = ReadByte();
            if (a0 <= 248)
            {
                return 240 + 256 * (a0 - 241) + a1;
            }
            uint a2 = ReadByte();
            if (a0 == 249)
            {
                return 2288 + 256 * a1 + a2;
            }
            uint a3 = ReadByte();
            if (a0 == 250)
            {
                return a1 | a2 << 8 | a3 << 16;
            }
            return a1 | a2 << 8 | a3 << 16 | (uint)ReadByte() << 24;
        }
    }

    public class NetworkConnection
    {
        public string address;

        internal NetworkConnection(string address)
        {
            this.address = address;
        }

        // As UNet: clears the address, and unreadies the client scene when this is its ready connection.
        public void Disconnect()
        {
            address = "";
            ClientScene.HandleClientDisconnect(this);
        }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;

        // In a readonly holder, which Instantiate does not copy: a clone starts unspawned.
        internal sealed class State
        {
            internal uint netId;
            internal bool isLocalPlayer;
            internal NetworkConnection connectionToClient;
            internal NetworkConnection clientAuthorityOwner;

            internal void Clear()
            {
                netId = 0;
                isLocalPlayer = false;
                connectionToClient = null;
                clientAuthorityOwner = null;
            }
        }

        internal readonly State state = new State();

        internal NetworkIdentity()
        {
        }

        public NetworkInstanceId netId => new NetworkInstanceId(state.netId);
        public bool isLocalPlayer => state.isLocalPlayer;
        public NetworkConnection connectionToClient => state.connectionToClient;
        public NetworkConnection clientAuthorityOwner => state.clientAuthorityOwner;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        sealed class Invoker
        {
            internal short msgType;
            internal Type invokeClass;
            internal CmdDelegate func;
        }

        // Registered by the scripts' static constructors, which run once per process: kept across Host.Reset.
        static readonly Dictionary<int, List<Invoker>> s_Invokers = new Dictionary<int, List<Invoker>>();

        protected NetworkBehaviour()
        {
        }

        /// <summary>
        /// True for every behaviour while the server runs, spawned or not; UNet's isServer is true
        /// only once the object's identity has been spawned on the active server.
        /// </summary>
        public bool isServer => NetworkServer.active;

        public bool isLocalPlayer
        {
            get
            {
                NetworkIdentity id = GetComponent<NetworkIdentity>();
                return id != null && id.isLocalPlayer;
            }
        }

        /// <summary>
        /// Nothing here clears these bits: UNet clears them after the object is serialized to
        /// clients, so here a bit stays set once SetSyncVar has raised it.
        /// </summary>
        protected uint syncVarDirtyBits { get; private set; }
        protected bool syncVarHookGuard { get; set; }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (value == null ? fieldValue != null : !value.Equals(fieldValue))
            {
                fieldValue = value;
                syncVarDirtyBits |= dirtyBit;
            }
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            Register(MsgType.Command, invokeClass, cmdHash, func);
        }

        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            Register(MsgType.Rpc, invokeClass, cmdHash, func);
        }

        static void Register(short msgType, Type invokeClass, int hash, CmdDelegate func)
        {
            if (!s_Invokers.TryGetValue(hash, out List<Invoker> list))
            {
                s_Invokers[hash] = list = new List<Invoker>();
            }
            list.Add(new Invoker { msgType = msgType, invokeClass = invokeClass, func = func });
        }

        // The server is this process: a command runs on this object, the server's copy.
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            // Unlike UNet, nothing checks that this object is the local player or has authority,
            // channelId is ignored, and with no active server the command is dropped without any
            // message.
            if (ClientScene.readyConnection == null)
            {
                Debug.LogError("Command " + cmdName + " not sent: no client connection is ready.");
                return;
            }
            if (NetworkServer.active)
            {
                Dispatch(writer, cmdName);
            }
        }

        // The only client that can exist here is the host's own: an RPC runs once, on this object.
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            // channelId is ignored; with no local client the RPC goes nowhere, where UNet would
            // still send it to remote clients.
            if (!isServer)
            {
                Debug.LogWarning("Rpc " + rpcName + " not sent: the object is not spawned on this server.");
                return;
            }
            if (NetworkServer.localClientActive)
            {
                Dispatch(writer, rpcName);
            }
        }

        void Dispatch(NetworkWriter writer, string name)
        {
            var reader = new NetworkReader(writer);
            reader.ReadInt16();
            short msgType = reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            reader.ReadNetworkId();
            Invoker found = null;
            if (s_Invokers.TryGetValue(hash, out List<Invoker> list))
            {
                found = list.Find(i => i.msgType == msgType && i.invokeClass.IsAssignableFrom(GetType()));
            }
            if (found == null)
            {
                Debug.LogError("Found no receiver for " + name + " (message " + msgType + ", hash " + hash + ") on " + GetType().Name);
                return;
            }
            found.func(this, reader);
        }

        // Overridden by the scripts; nothing in this process serializes.
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        public virtual int GetNetworkChannel() => 0;
    }

    public class NetworkClient
    {
        static bool s_Active;

        internal NetworkClient(string serverIp, int serverPort, NetworkConnection connection)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            this.connection = connection;
            s_Active = true;
        }

        static NetworkClient()
        {
            NetworkServer.EnsureHooks();
        }

        public static bool active => s_Active;
        public NetworkConnection connection { get; }
        internal string serverIp { get; }
        internal int serverPort { get; }

        // The host's client talks to its server inside the process.
        public int GetRTT() => 0;

        internal static void ShutdownAll() => s_Active = false;
    }

    public static class ClientScene
    {
        static bool s_Ready;
        static NetworkConnection s_ReadyConnection;
        static readonly Dictionary<short, GameObject> s_LocalPlayers = new Dictionary<short, GameObject>();

        static ClientScene()
        {
            NetworkServer.EnsureHooks();
        }

        public static bool ready => s_Ready;
        public static NetworkConnection readyConnection => s_ReadyConnection;

        public static bool Ready(NetworkConnection conn)
        {
            if (s_Ready)
            {
                Debug.LogError("Ready refused: a connection is ready already.");
                return false;
            }
            if (conn == null)
            {
                Debug.LogError("Ready refused: no connection given.");
                return false;
            }
            s_Ready = true;
            s_ReadyConnection = conn;
            return true;
        }

        // On a host the server at once spawns the manager's player prefab as this client's local player.
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            // Unlike UNet, which sends the server a message it answers through the manager, a
            // ready connection other than the host client's returns true but adds no player.
            if (s_LocalPlayers.TryGetValue(playerControllerId, out GameObject existing) && existing != null)
            {
                Debug.LogError("AddPlayer refused: player controller id " + playerControllerId + " is taken.");
                return false;
            }
            if (readyConn == null)
            {
                Debug.LogError("AddPlayer refused: no connection is ready.");
                return false;
            }
            s_Ready = true;
            s_ReadyConnection = readyConn;
            if (NetworkServer.localClientActive && s_ReadyConnection == NetworkServer.localClient.connection)
            {
                GameObject player = NetworkServer.AddLocalPlayer(playerControllerId);
                if (player != null)
                {
                    s_LocalPlayers[playerControllerId] = player;
                }
            }
            return true;
        }

        internal static void SetNotReady() => s_Ready = false;

        internal static void HandleClientDisconnect(NetworkConnection conn)
        {
            if (s_ReadyConnection == conn && s_Ready)
            {
                s_Ready = false;
                s_ReadyConnection = null;
            }
        }

        internal static void Reset()
        {
            s_Ready = false;
            s_ReadyConnection = null;
            s_LocalPlayers.Clear();
        }
    }

    public static class NetworkServer
    {
        static bool s_Active;
        static bool s_Hooked;
        static uint s_NextNetId = 1;
        static readonly Dictionary<uint, NetworkIdentity> s_Spawned = new Dictionary<uint, NetworkIdentity>();
        static readonly List<GameObject> s_Players = new List<GameObject>();
        internal static NetworkConnection localConnection;
        internal static NetworkClient localClient;

        static NetworkServer()
        {
            EnsureHooks();
        }

        // Every class of this stand-in that holds static state calls this from its static constructor.
        internal static void EnsureHooks()
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Host.resetHooks += ResetAll;
                Host.sceneLoaded += OnSceneLoaded;
            }
        }

        public static bool active => s_Active;
        public static bool localClientActive => localClient != null;

        internal static int numPlayers => s_Players.FindAll(p => p != null).Count;

        /// <summary>
        /// Spawning here only assigns a net id, once per identity: no OnStartServer or
        /// OnStartClient callbacks run and nothing is sent, where UNet calls both on the object's
        /// scripts.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            if (!s_Active)
            {
                Debug.LogError("Spawn of " + obj + " refused: the server is not running.");
                return;
            }
            NetworkIdentity id = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (id == null)
            {
                Debug.LogError("Spawn of " + obj + " refused: it has no NetworkIdentity.");
                return;
            }
            if (id.state.netId == 0)
            {
                id.state.netId = s_NextNetId++;
                s_Spawned[id.state.netId] = id;
            }
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("Destroy of " + obj.name + " refused: it has no NetworkIdentity.");
                return;
            }
            s_Spawned.Remove(id.state.netId);
            // The object is destroyed without the scripts' OnNetworkDestroy being called, which
            // UNet does.
            Object.Destroy(obj);
        }

        public static void SetAllClientsNotReady()
        {
            if (localClientActive)
            {
                ClientScene.SetNotReady();
            }
        }

        internal static void Listen()
        {
            s_Active = true;
            localConnection = new NetworkConnection("localClient");
        }

        // As UNet's cleanup: the identities left in the scene become unspawned.
        internal static void Shutdown()
        {
            s_Active = false;
            localConnection = null;
            foreach (NetworkIdentity id in s_Spawned.Values)
            {
                id.state.Clear();
            }
            s_Spawned.Clear();
            s_Players.Clear();
        }

        internal static GameObject AddLocalPlayer(short playerControllerId)
        {
            NetworkManager manager = NetworkManager.singleton;
            GameObject prefab = manager != null ? manager.playerPrefab : null;
            if (prefab == null)
            {
                Debug.LogError("No player added: the NetworkManager has no player prefab.");
                return null;
            }
            if (prefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("No player added: the player prefab has no NetworkIdentity.");
                return null;
            }
            // The player always goes to the origin; UNet passes this to the manager's
            // OnServerAddPlayer, whose default uses a start position when the scene has one.
            GameObject player = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            NetworkIdentity id = player.GetComponent<NetworkIdentity>();
            id.state.isLocalPlayer = true;
            id.state.connectionToClient = localConnection;
            id.state.clientAuthorityOwner = localConnection;
            Spawn(player);
            s_Players.Add(player);
            return player;
        }

        // A server spawns the scene's identities when it loads; the host's client becomes ready there.
        internal static void SpawnSceneObjects()
        {
            foreach (NetworkIdentity id in Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (id.state.netId == 0)
                {
                    Spawn(id.gameObject);
                }
            }
        }

        static void OnSceneLoaded()
        {
            if (!s_Active)
            {
                return;
            }
            SpawnSceneObjects();
            if (localClientActive && !ClientScene.ready)
            {
                ClientScene.Ready(localClient.connection);
            }
        }

        // Between tests; registered delegates stay, as static constructors do not run again.
        internal static void ResetAll()
        {
            Shutdown();
            s_NextNetId = 1;
            localClient = null;
            NetworkClient.ShutdownAll();
            ClientScene.Reset();
            NetworkManager.singleton = null;
            Match.NetworkMatch.Reset();
            Network.Disconnect();
            MasterServer.Reset();
        }
    }
}
