/*
 * Walks the front-end screens in SteppedGame with player One's keyboard, where Space acts as A and
 * Back as B. After each Press the test checks Screen, game_type, current_component or
 * ExitRequested, and Await steps until a given screen is current. The main menu's entries are
 * Team, Free-for-all, how to play and quit, reached with zero to three Downs. Guide.IsTrialMode is
 * static, so a test that clears it puts it back in finally, and later tests run in trial mode
 * again.
 */
using meta.game;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tests
{
    /// <summary>
    /// The screens, driven by player One's keyboard as a player drives them.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void StartMenuLeadsToEachEntryAndBackToThePrescreen()
        {
            GameHarness.Run(game =>
            {
                game.ToStartMenu();
                game.Press(Keys.Enter);            // prescreen to the main menu
                game.Press(Keys.Back);             // B: back to the prescreen
                game.Press(Keys.Space);            // main menu again
                // Picking the entry sets game_type at once, and the screen change follows, hence
                // the Await.
                game.Press(Keys.Space);            // Team (the first entry)
                Assert.Equal(e_game_type.TEAM, game.game_type);
                game.Await(e_component_type.CHARACTER_SELECTION_MENU);

                game.Press(Keys.Back);             // an unjoined pad's B leaves for the start menu
                game.Await(e_component_type.START_MENU);
                game.Press(Keys.Down);
                game.Press(Keys.Space);            // Free-for-all
                Assert.Equal(e_game_type.FREE_FOR_ALL, game.game_type);
                game.Await(e_component_type.CHARACTER_SELECTION_MENU);
            });
        }

        [Fact]
        public void HowToPlayPagesThroughItsFramesAndReturns()
        {
            GameHarness.Run(game =>
            {
                game.ToStartMenu();
                game.Press(Keys.Enter);
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Space);
                game.Await(e_component_type.CONTROLS_MENU);
                // Nine Rights in a row all stay on the how-to-play screen.
                for (int i = 0; i < 9; i++)
                {
                    game.Press(Keys.Right);
                    Assert.Equal(e_component_type.CONTROLS_MENU, game.Screen);
                }
                game.Press(Keys.Space);            // paging past the last frame returns
                game.Await(e_component_type.START_MENU);

                // The start menu reopens with its selection still on how to play.
                game.Press(Keys.Space);            // how to play is still selected
                game.Await(e_component_type.CONTROLS_MENU);
                game.Press(Keys.Left);             // paging before the first frame returns
                game.Await(e_component_type.START_MENU);
            });
        }

        [Fact]
        public void QuitInTrialModeLeadsToTheBuyScreenWhichExits()
        {
            GameHarness.Run(game =>
            {
                game.ToStartMenu();
                game.Press(Keys.Enter);
                for (int i = 0; i < 3; i++) game.Press(Keys.Down);
                game.Press(Keys.Space);
                Assert.IsType<BuyScreenComponent>(game.current_component);
                game.Press(Keys.X);                // nobody may buy: the marketplace sells nothing
                Assert.True(game.ExitRequested);
            });
            // A fresh harness repeats the walk so that Back can be tried on a new buy screen.
            GameHarness.Run(game =>
            {
                game.ToStartMenu();
                game.Press(Keys.Enter);
                for (int i = 0; i < 3; i++) game.Press(Keys.Down);
                game.Press(Keys.Space);
                // B on the buy screen exits as well.
                game.Press(Keys.Back);
                Assert.True(game.ExitRequested);
            });
        }

        [Fact]
        public void QuitInTheFullGameExits()
        {
            GameHarness.Run(game =>
            {
                // Full-game mode skips the buy screen, so quit exits at once.
                Guide.IsTrialMode = false;
                try
                {
                    game.ToStartMenu();
                    game.Press(Keys.Enter);
                    for (int i = 0; i < 3; i++) game.Press(Keys.Down);
                    game.Press(Keys.Space);
                    Assert.True(game.ExitRequested);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            });
        }
    }
}
