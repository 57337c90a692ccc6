/*
 * Holds one static System Link network session, runs the asynchronous search and join flow around
 * it, and relays gamepad input between machines over that session. initialize must run first: it
 * builds the handler lists, the async callbacks and the shared packet reader and writer that every
 * other call uses. A caller searches with find_sessions and then join_session takes the first
 * session found, or make_session hosts a new one; either path attaches every registered handler
 * set to the resulting session. Each frame, update pumps the session and decodes incoming gamepad
 * packets into NetControllers, while broadcast_input sends a local pad.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using engine.input;

namespace engine.net
{
    /// <summary>
    /// Signature of the completion callback handed to find_sessions and join_session; it carries no
    /// result, so the caller inspects hasSession or connected afterwards.
    /// </summary>
    public delegate void NetworkCallCompleteCallback();
    public static class NetworkManager
    {
        /// <summary>
        /// Every create and find uses this type, and find_sessions picks its BeginFind overload by
        /// comparing against it.
        /// </summary>
        static readonly NetworkSessionType SESSION_TYPE = NetworkSessionType.SystemLink;
        static NetworkSession                 _session = null;
        static AvailableNetworkSessionCollection _open_sessions;

        /// <summary>
        /// The four lists are filled together by add_handler_set, so index i in each holds one
        /// caller's set; assign_handlers relies on their equal lengths.
        /// </summary>
        static List<EventHandler<GamerJoinedEventArgs>>            _gamer_joined_handler;
        static List<EventHandler<GamerLeftEventArgs>>              _gamer_left_handler;
        static List<EventHandler<HostChangedEventArgs>>            _host_changed_handler;
        static List<EventHandler<NetworkSessionEndedEventArgs>>    _session_ended_handler;

        /// <summary>
        /// Built once in initialize and reused for every BeginFind and BeginJoin.
        /// </summary>
        static AsyncCallback _session_search_complete_callback;
        static AsyncCallback _session_join_complete_callback;

        /// <summary>
        /// Only the most recent caller's callback is kept; a new find or join replaces it even if
        /// an earlier operation has not completed.
        /// </summary>
        static NetworkCallCompleteCallback _on_complete_callback;

        /// <summary>
        /// Tracks which asynchronous operation may still deliver a result; the completion handlers
        /// ignore any result that no longer matches, which is how the cancel methods take effect.
        /// </summary>
        enum e_task
        {
            NONE,
            SEARCHING,
            JOINING,
            CREATING
        }

        static e_task _current_task;

        public static void initialize()
        {
            _gamer_joined_handler = new List<EventHandler<GamerJoinedEventArgs>>();
            _gamer_left_handler = new List<EventHandler<GamerLeftEventArgs>>();
            _host_changed_handler = new List<EventHandler<HostChangedEventArgs>>();
            _session_ended_handler = new List<EventHandler<NetworkSessionEndedEventArgs>>();

            _session_search_complete_callback = new AsyncCallback(session_search_complete);
            _session_join_complete_callback = new AsyncCallback(session_join_complete);

            _current_task = e_task.NONE;
            _reader = new PacketReader();
            _writer = new PacketWriter();
        }

        /// <summary>
        /// Handler sets are attached only when a session is created or joined, so a set added while
        /// a session already exists takes effect from the next session.
        /// </summary>
        public static void add_handler_set(EventHandler<GamerJoinedEventArgs>         gamer_joined_handler,
                                           EventHandler<GamerLeftEventArgs>           gamer_left_handler,
                                           EventHandler<HostChangedEventArgs>         host_changed_handler,
                                           EventHandler<NetworkSessionEndedEventArgs> session_ended_handler)
        {
            _gamer_joined_handler.Add(gamer_joined_handler);
            _gamer_left_handler.Add(gamer_left_handler);
            _host_changed_handler.Add(host_changed_handler);
            _session_ended_handler.Add(session_ended_handler);
        }

        /// <summary>
        /// Subscribes each registered set to the session's four events, walking the parallel lists
        /// by one shared index.
        /// </summary>
        public static void assign_handlers(NetworkSession netSession)
        {
            for ( int i = 0; i < _gamer_joined_handler.Count; i++ ) {
                netSession.GamerJoined += _gamer_joined_handler[i];
                netSession.GamerLeft += _gamer_left_handler[i];
                netSession.HostChanged += _host_changed_handler[i];
                netSession.SessionEnded += _session_ended_handler[i];
            }
        }

        /// <summary>
        /// Does nothing until a session exists. Exceptions from pumping the session or from
        /// decoding packets are logged and swallowed, so they do not propagate into the game loop.
        /// </summary>
        public static void update( GameTime game_time )
        {
            if ( _session == null ) return;

            try
            {
                _session.Update();
                process_incoming_packets();
            }
            catch ( Exception e )
            {
                Console.WriteLine("NetworkSession.Update threw " + e);
            }
        }

        public static void dispose()
        {
            leave_session();
        }

        /// <summary>
        /// Hosts a new session with up to four local and four total gamers. Host migration lets
        /// another gamer take over if the host leaves, and with join-in-progress off gamers can
        /// only join before the game is started. If Create throws, _session is left unchanged and
        /// NET_FAIL is returned.
        /// </summary>
        public static e_net_result make_session()
        {
            try
            {
                _session = NetworkSession.Create(SESSION_TYPE, 4, 4);

                _session.AllowHostMigration = true;
                _session.AllowJoinInProgress = false;

                assign_handlers(_session);
            }
            catch ( Exception e )
            {
                Console.WriteLine("Start Session failed with message: " + e.Message);
                return e_net_result.NET_FAIL;
            }

            return e_net_result.NET_SUCCESS;
        }

        /// <summary>
        /// Requires a session from make_session or join_session.
        /// </summary>
        public static void start_session()
        {
            _session.StartGame();
        }

        /// <summary>
        /// A second call while a search is pending returns without touching the stored callback.
        /// For System Link the gamer list is not used; a single local gamer is requested instead.
        /// </summary>
        public static void find_sessions( NetworkCallCompleteCallback callback, IEnumerable<SignedInGamer> gamers )
        {
            if ( _current_task == e_task.SEARCHING ) return;

            _on_complete_callback = callback;
            _current_task = e_task.SEARCHING;

            if ( SESSION_TYPE == NetworkSessionType.SystemLink )
                NetworkSession.BeginFind(SESSION_TYPE, 1, null, _session_search_complete_callback, null);
            else
                NetworkSession.BeginFind(SESSION_TYPE, gamers, null, _session_search_complete_callback, null);
        }

        /// <summary>
        /// Runs on an async completion; if cancel_search cleared the task first, EndFind is never
        /// called and the user callback never fires. A failed search leaves no open sessions.
        /// </summary>
        static void session_search_complete( IAsyncResult result )
        {
            if ( _current_task == e_task.SEARCHING )
            {
                try
                {
                    _open_sessions = NetworkSession.EndFind(result);
                }
                catch ( NetworkException e )
                {
                    Console.WriteLine("Failed to find sessions because: " + e.Message);
                    _open_sessions = null;
                }
                _current_task = e_task.NONE;
                _on_complete_callback();
            }
        }

        /// <summary>
        /// Only clears the task flag; the search keeps running and its completion is discarded.
        /// </summary>
        public static void cancel_search()
        {
            _current_task = e_task.NONE;
        }

        /// <summary>
        /// Always joins the first entry from the last search. With no search result, no join is
        /// attempted and the callback runs immediately on the caller's thread.
        /// </summary>
        public static void join_session( NetworkCallCompleteCallback callback )
        {
            _on_complete_callback = callback;

            if ( _open_sessions != null && _open_sessions.Count > 0 )
            {
                _current_task = e_task.JOINING;
                NetworkSession.BeginJoin(_open_sessions[0], _session_join_complete_callback, null);
            }
            else
                _on_complete_callback();
        }

        /// <summary>
        /// On success the joined session gets every registered handler set; on a join or network
        /// failure _session is cleared, so the callback can test connected to tell the outcome.
        /// </summary>
        static void session_join_complete( IAsyncResult result )
        {
            if ( _current_task == e_task.JOINING ) {
                try
                {
                    _session = NetworkSession.EndJoin(result);

                    assign_handlers(_session);
                }
                catch ( NetworkSessionJoinException e )
                {
                    Console.WriteLine("Failed to join because: " + e.JoinError);
                    _session = null;
                }
                catch ( NetworkException e )
                {
                    Console.WriteLine("Failed to join because: " + e.Message);
                    _session = null;
                }

                _on_complete_callback();
            }
        }

        /// <summary>
        /// Clears the flag so a pending join's completion is ignored: the callback does not fire
        /// and _session is not set from that join.
        /// </summary>
        public static void cancel_join()
        {
            _current_task = e_task.NONE;
        }

        /// <summary>
        /// Disposes and forgets the current session; with no session it does nothing, which lets
        /// dispose call it unconditionally.
        /// </summary>
        public static void leave_session()
        {
            if ( _session != null )
            {
                _session.Dispose();
                _session = null;
            }
        }

        public enum e_net_result
        {
            NET_FAIL,
            NET_SUCCESS
        }

        /// <summary>
        /// Wraps a rebuilt GamePadState so NetControllers can hold null for players whose input has
        /// not arrived yet.
        /// </summary>
        public class NetGamePadState
        {
            public NetGamePadState( GamePadState state )
            {
                this.state = state;
            }

            public GamePadState state;
        }

        /// <summary>
        /// Indexed by the player byte carried in each gamepad packet; an entry stays null until
        /// that player's first packet and is replaced by each later one.
        /// </summary>
        static NetGamePadState[] _netControllers = new NetGamePadState[4];
        public static NetGamePadState[] NetControllers { get { return _netControllers; } }

        public static bool connected
        {
            get { return (_session != null); }
        }

        public static bool hosting
        {
            get { return (_session != null && _session.IsHost); }
        }

        /// <summary>
        /// gamers and local_gamer read the current session directly, so they need connected to be
        /// true.
        /// </summary>
        public static GamerCollection<NetworkGamer> gamers
        {
            get { return _session.AllGamers; }
        }

        public static LocalNetworkGamer local_gamer
        {
            get { return _session.LocalGamers[0]; }
        }

        /// <summary>
        /// True when the last search returned at least one session, the same test join_session uses
        /// before joining.
        /// </summary>
        public static bool hasSession
        {
            get { return (_open_sessions != null && _open_sessions.Count > 0); }
        }

        // Carry all of our messages over this object
        static PacketReader _reader;
        static PacketWriter _writer;

        enum e_data_type
        {
            GAMEPAD
        }

        /// <summary>
        /// Packet layout is a type byte, the player index byte, the left thumbstick vector, the
        /// right trigger value and whether A is pressed. process_gamepad reads these fields back in
        /// exactly this order, so both must change together. The packet is sent in order through
        /// the first local gamer.
        /// </summary>
        public static void broadcast_input( PlayerIndex player_id )
        {
            if ( _session == null ) return;

            _writer.Write((byte)e_data_type.GAMEPAD);
            _writer.Write((byte)player_id);
            _writer.Write(input.c_input_manager.controller(player_id).State.ThumbSticks.Left);
            _writer.Write(input.c_input_manager.controller(player_id).State.Triggers.Right);
            _writer.Write(input.c_input_manager.controller(player_id).State.Buttons.A == ButtonState.Pressed);
            _session.LocalGamers[0].SendData(_writer, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Drains every local gamer's queue in full each update, passing along whether the sender
        /// is a gamer on this machine.
        /// </summary>
        static void process_incoming_packets()
        {
            NetworkGamer remote_gamer;

            foreach ( LocalNetworkGamer local_gamer in _session.LocalGamers )
            {
                while ( local_gamer.IsDataAvailable )
                {
                    local_gamer.ReceiveData(_reader, out remote_gamer);
                    process_message(remote_gamer.IsLocal);
                }
            }
        }

        /// <summary>
        /// The type byte is read before the local check; packets from this machine's own gamers are
        /// then dropped, so only remote input reaches NetControllers.
        /// </summary>
        static void process_message( bool local_message )
        {
            e_data_type type = (e_data_type)_reader.ReadByte();

            if ( local_message ) return;

            switch ( type )
            {
                case e_data_type.GAMEPAD:
                {
                    process_gamepad();
                    break;
                }
            }
        }

        /// <summary>
        /// All fields are read before the index check. The rebuilt state carries only the sent
        /// values: right stick and left trigger are zero and A is the only possible button. For
        /// example player 2, stick (0.5, -1), trigger 0.8 and A set give _netControllers[2] that
        /// stick and trigger with A pressed; a player byte of 4 or more is discarded.
        /// </summary>
        static void process_gamepad()
        {
            int player = _reader.ReadByte();
            Vector2 ls = _reader.ReadVector2();
            float rt = _reader.ReadSingle();
            bool a = _reader.ReadBoolean();

            if ( player < 0 || player >= _netControllers.Length ) return;

            Buttons[] pressedButtons = null;
            if ( a ) pressedButtons = new Buttons[1] { Buttons.A };

            GamePadState state = new GamePadState(ls, Vector2.Zero, 0.0f, rt, pressedButtons);
            _netControllers[player] = new NetGamePadState(state);
        }
    }
}
