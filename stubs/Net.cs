// Stand-in for Microsoft.Xna.Framework.Net (system-link sessions), which MonoGame does not have.
// No network is used: a created session holds this machine's one local gamer and is its host,
// data a local gamer sends comes back to every local gamer, and a search finds no sessions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Packets move as byte arrays that SendData copies out of a PacketWriter into each local
    /// gamer's queue and ReceiveData copies back into a PacketReader; session events fire only from
    /// Update and Dispose, and the find and join calls finish before they return.
    /// </summary>
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    public enum SendDataOptions
    {
        None,
        Reliable,
        InOrder,
        ReliableInOrder
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message) { }
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(string message) : base(message) { }
        public string JoinError { get { return Message; } }
    }

    public class NetworkSessionProperties
    {
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class HostChangedEventArgs : EventArgs
    {
        public HostChangedEventArgs(NetworkGamer old_host, NetworkGamer new_host) { OldHost = old_host; NewHost = new_host; }
        public NetworkGamer OldHost { get; private set; }
        public NetworkGamer NewHost { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        /// <summary>
        /// Hands out what was written since the last call and empties the writer.
        /// </summary>
        internal byte[] TakeData()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public Vector2 ReadVector2()
        {
            return new Vector2(ReadSingle(), ReadSingle());
        }

        internal void Fill(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag, bool is_local, bool is_host)
        {
            Gamertag = gamertag;
            IsLocal = is_local;
            IsHost = is_host;
        }

        public bool IsLocal { get; private set; }
        public bool IsHost { get; private set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession _session;
        readonly Queue<KeyValuePair<NetworkGamer, byte[]>> _inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag)
            : base(gamertag, true, true)
        {
            _session = session;
        }

        public bool IsDataAvailable { get { return _inbox.Count > 0; } }

        /// <summary>
        /// Every gamer in the session is on this machine, so the packet goes to each local gamer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] packet = data.TakeData();
            foreach (LocalNetworkGamer gamer in _session.LocalGamers)
            {
                gamer._inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, packet));
            }
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = _inbox.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerCollection<T> : List<T> where T : Gamer
    {
    }

    public class AvailableNetworkSession
    {
    }

    public class AvailableNetworkSessionCollection : List<AvailableNetworkSession>
    {
    }

    public class NetworkSession : IDisposable
    {
        readonly GamerCollection<NetworkGamer> _all_gamers = new GamerCollection<NetworkGamer>();
        readonly GamerCollection<LocalNetworkGamer> _local_gamers = new GamerCollection<LocalNetworkGamer>();
        bool _joined_raised;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<HostChangedEventArgs> HostChanged;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        NetworkSession()
        {
            LocalNetworkGamer local = new LocalNetworkGamer(this, Environment.MachineName);
            _local_gamers.Add(local);
            _all_gamers.Add(local);
        }

        /// <summary>
        /// The type and both gamer limits are ignored here, unlike XNA, where they set the kind of
        /// session and how many gamers it can hold.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType session_type, int max_local_gamers, int max_gamers)
        {
            return new NetworkSession();
        }

        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public bool IsHost { get { return true; } }
        public bool IsDisposed { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get { return _all_gamers; } }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return _local_gamers; } }

        /// <summary>
        /// The first update after creation tells the subscribers that the local gamer joined.
        /// </summary>
        public void Update()
        {
            if (!_joined_raised)
            {
                _joined_raised = true;
                foreach (NetworkGamer gamer in _all_gamers)
                {
                    if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer));
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub; in XNA it moves the session from the lobby into gameplay.
        /// </summary>
        public void StartGame()
        {
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            foreach (NetworkGamer gamer in _all_gamers)
            {
                if (GamerLeft != null) GamerLeft(this, new GamerLeftEventArgs(gamer));
            }
            if (SessionEnded != null) SessionEnded(this, new NetworkSessionEndedEventArgs());
        }

        public static IAsyncResult BeginFind(NetworkSessionType session_type, int max_local_gamers, NetworkSessionProperties properties, AsyncCallback callback, object state)
        {
            return Complete(callback, state);
        }

        public static IAsyncResult BeginFind(NetworkSessionType session_type, IEnumerable<SignedInGamer> local_gamers, NetworkSessionProperties properties, AsyncCallback callback, object state)
        {
            return Complete(callback, state);
        }

        /// <summary>
        /// No other machine answers, so the search finds nothing.
        /// </summary>
        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return new AvailableNetworkSessionCollection();
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession session, AsyncCallback callback, object state)
        {
            return Complete(callback, state);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            // Always throws here, so a join never succeeds; XNA's EndJoin returns the joined
            // session.
            throw new NetworkSessionJoinException("SessionNotFound");
        }

        /// <summary>
        /// The callback runs on the calling thread before the Begin call returns, unlike XNA, which
        /// completes these operations in the background.
        /// </summary>
        static IAsyncResult Complete(AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(state);
            if (callback != null) callback(result);
            return result;
        }

        class CompletedResult : IAsyncResult
        {
            readonly ManualResetEvent _wait_handle = new ManualResetEvent(true);

            public CompletedResult(object state) { AsyncState = state; }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return _wait_handle; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
