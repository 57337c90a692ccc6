using engine.input;
using engine.net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace tests
{
    public class StandInTests
    {
        [Fact]
        public void SessionHostsTheLocalGamerAndSkipsItsOwnPackets()
        {
            c_input_manager.initialize();
            NetworkManager.initialize();
            Assert.Equal(NetworkManager.e_net_result.NET_SUCCESS, NetworkManager.make_session());
            Assert.True(NetworkManager.connected);
            Assert.True(NetworkManager.hosting);

            // Input sent for player two lands in the local gamer's own queue, so one update has to
            // drain it; NetControllers[1], the slot for PlayerIndex.Two, is still null after that.
            NetworkManager.broadcast_input(PlayerIndex.Two);
            Assert.True(NetworkManager.local_gamer.IsDataAvailable);
            NetworkManager.update(new GameTime());
            Assert.False(NetworkManager.local_gamer.IsDataAvailable);
            Assert.Null(NetworkManager.NetControllers[1]);

            NetworkManager.leave_session();
            Assert.False(NetworkManager.connected);
        }

        [Fact]
        public void SearchCompletesWithNoSessions()
        {
            NetworkManager.initialize();
            bool done = false;
            // done is already true when the next line runs, so the completion callback has run
            // before find_sessions returns.
            NetworkManager.find_sessions(() => done = true, Gamer.SignedInGamers);
            Assert.True(done);
            Assert.False(NetworkManager.hasSession);
        }

        [Fact]
        public void GameIsUnpaidTrialAndNobodyCanBuy()
        {
            Assert.True(Guide.IsTrialMode);
            Assert.False(meta.game.PlayerUtilities.CanPlayerBuyGame(PlayerIndex.One));
        }
    }
}
