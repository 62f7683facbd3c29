// Stand-in for Unity's UNet networking (the matchmaker: NetworkMatch, MatchInfo, MatchInfoSnapshot, NetworkID): not
// Unity; host mode in one process, no sockets; the match list lives in this process; only the members this game calls.
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        internal MatchInfo(string address, int port, NetworkID networkId)
        {
            this.address = address;
            this.port = port;
            this.networkId = networkId;
        }

        internal string address { get; }
        internal int port { get; }
        internal NetworkID networkId { get; }
    }

    public class MatchInfoSnapshot
    {
        internal MatchInfoSnapshot(NetworkID networkId, string name)
        {
            this.networkId = networkId;
            this.name = name;
        }

        public NetworkID networkId { get; }
        internal string name { get; }
    }

    // The matchmaking service, answered in this process: callbacks run before the call returns.
    public class NetworkMatch : MonoBehaviour
    {
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        sealed class Entry
        {
            internal NetworkID id;
            internal string name;
            internal uint size;
            internal uint players;
            internal int port;
        }

        static readonly List<Entry> s_Matches = new List<Entry>();
        static ulong s_NextId = 1;

        static NetworkMatch()
        {
            NetworkServer.EnsureHooks();
        }

        internal NetworkMatch()
        {
        }

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            NetworkManager manager = GetComponent<NetworkManager>();
            var e = new Entry
            {
                id = (NetworkID)s_NextId++, name = matchName ?? "", size = matchSize, players = 1,
                port = manager != null ? manager.networkPort : 7777
            };
            s_Matches.Add(e);
            callback?.Invoke(true, "", new MatchInfo("127.0.0.1", e.port, e.id));
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            // Ignores paging, the name filter and the private-match flag and lists every match,
            // while Unity's matchmaker applies the name filter and pages its results.
            callback?.Invoke(true, "", s_Matches.ConvertAll(e => new MatchInfoSnapshot(e.id, e.name)));
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            Entry e = s_Matches.Find(m => m.id == netId);
            // The password is never checked here, while Unity's matchmaker refuses a join with the
            // wrong password.
            string error = e == null ? "Match not found" : e.players >= e.size ? "Match is full" : null;
            if (error != null)
            {
                callback?.Invoke(false, error, null);
                return;
            }
            e.players++;
            callback?.Invoke(true, "", new MatchInfo("127.0.0.1", e.port, e.id));
        }

        // The service drops a match when its host stops.
        internal static void DropMatch(NetworkID id) => s_Matches.RemoveAll(m => m.id == id);

        internal static void Reset()
        {
            s_Matches.Clear();
            s_NextId = 1;
        }
    }
}
