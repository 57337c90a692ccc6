// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, presence and marketplace),
// which MonoGame does not have. Nobody is signed in, the game is always in trial (unpaid) mode and
// the marketplace sells nothing; only a test's own call may change IsTrialMode.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        None,
        AtMenu,
        SettingUpMatch,
        PlayingWithFriends,
        Paused,
        GameOver
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// True (unpaid) unless a test sets it.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// Opens no store and buys nothing.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection _signed_in_gamers = new SignedInGamerCollection();

        /// <summary>
        /// Nobody signs in on this machine, so the collection stays empty.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get { return _signed_in_gamers; } }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        readonly GamerPresence _presence = new GamerPresence();
        readonly GamerPrivileges _privileges = new GamerPrivileges();

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPresence Presence { get { return _presence; } }
        public GamerPrivileges Privileges { get { return _privileges; } }
    }

    public class SignedInGamerCollection : List<SignedInGamer>
    {
        /// <summary>
        /// The gamer signed in on that controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return Find(gamer => gamer.PlayerIndex == index); }
        }
    }
}
