/*
 * Checks start-up timing: the loading screen is still current after 200 steps and has given way to
 * the start menu within 60 more.
 */
using meta.game;
using Xunit;

namespace tests
{
    public class StartTests
    {
        [Fact]
        public void LoadingScreenGivesWayToTheStartMenuAfterFourSeconds()
        {
            GameHarness.Run(game =>
            {
                Assert.Equal(e_component_type.LOADING_SCREEN, game.current_component._type);
                game.Step(200);
                Assert.Equal(e_component_type.LOADING_SCREEN, game.current_component._type);
                game.Step(60);
                Assert.Equal(e_component_type.START_MENU, game.current_component._type);
            });
        }
    }
}
