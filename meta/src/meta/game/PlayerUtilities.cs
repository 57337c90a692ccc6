/*
 * True only if a gamer is signed in at that controller, is signed in to Live, and has the
 * privilege to buy content.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

namespace meta.game
{
    class PlayerUtilities
    {
        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            if (gamer == null)
                return false;

            if (!gamer.IsSignedInToLive)
                return false;

            return gamer.Privileges.AllowPurchaseContent;
        }
    }
}
