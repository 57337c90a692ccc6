/*
 * Walks character selection, the bot screen and level selection with player One's keyboard. Each
 * step is checked through private arrays and flags on the current component, read with
 * SteppedGame.Field. to_character_selection opens Team with zero Downs and Free-for-all with one,
 * and player One takes seat 0 while the added bot takes seat 1. Each walk ends by checking which
 * game objects and controllers are active, which stage or team a seat got, or which screen
 * follows.
 */
using engine.input;
using meta.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tests
{
    /// <summary>
    /// Character, bot and level selection, driven by player One's keyboard.
    /// </summary>
    public class SelectionTests
    {
        /// <summary>
        /// menu_downs picks the main-menu entry, with 0 for Team and 1 for Free-for-all.
        /// </summary>
        static void to_character_selection(SteppedGame game, int menu_downs)
        {
            game.ToStartMenu();
            game.Press(Keys.Enter);
            for (int i = 0; i < menu_downs; i++) game.Press(Keys.Down);
            game.Press(Keys.Space);
            game.Await(e_component_type.CHARACTER_SELECTION_MENU);
        }

        static bool[] flags(SteppedGame game, string name)
        {
            // Reads the field from whichever component is current, so it is called only while the
            // selection screen is shown.
            return SteppedGame.Field<bool[]>(game.current_component, name);
        }

        [Fact]
        public void FreeForAllPlayerJoinsLocksInAndAddsAHardBot()
        {
            GameHarness.Run(game =>
            {
                to_character_selection(game, 1);
                game.Press(Keys.Space);                            // join
                Assert.True(flags(game, "_player_active")[0]);
                // The array is fetched once. Field returns a reference to the component's own
                // array, so colours[0] shows later changes.
                int[] colours = SteppedGame.Field<int[]>(game.current_component, "player_color_selections");
                int colour = colours[0];
                // Right steps player One's colour.
                game.Press(Keys.Right);
                Assert.NotEqual(colour, colours[0]);
                game.Press(Keys.Space);                            // lock in
                Assert.True(flags(game, "selections_finalized")[0]);
                game.Press(Keys.Back);                             // cancel the lock
                Assert.False(flags(game, "selections_finalized")[0]);
                // Locks the seat in again, ready to continue.
                game.Press(Keys.Space);

                game.Press(Keys.Enter);                            // fewer than four: the bot screen
                // Waits up to 600 frames until the bot screen is showing and its transition from
                // the character screen is over.
                game.StepUntil(() => SteppedGame.Field<bool>(game.current_component, "_onBotScreen") && !SteppedGame.Field<bool>(game.current_component, "_transitioningCharToBot"), 600, "the bot screen");
                game.Press(Keys.X);                                // add a bot in seat two
                // The bot starts at medium.
                game.Press(Keys.Right);                            // medium to hard
                game.Press(Keys.Space);
                // After the two A presses below, seat two's bot is locked in.
                game.Press(Keys.Space);
                Assert.True(flags(game, "selections_finalized")[1]);

                game.Press(Keys.Enter);
                game.Await(e_component_type.LEVEL_SELECTION_MENU);
                // Seats 0 and 1 are active and seat 2 is not.
                Assert.True(game.game_objects[0].active && game.game_objects[1].active);
                Assert.False(game.game_objects[2].active);
                Assert.False(c_input_manager.controller(PlayerIndex.One).IsActivated);
                Assert.True(c_input_manager.controller(PlayerIndex.Two).IsActivated);
            });
        }

        [Fact]
        public void TeamPlayerChangesTeamAndStartsTheMatchWithABot()
        {
            GameHarness.Run(game =>
            {
                to_character_selection(game, 0);
                game.Press(Keys.Space);
                game.Press(Keys.Y);                                // angels to devils
                game.Press(Keys.Space);
                // The team arrays store e_team values as ints.
                Assert.Equal((int)e_team.DEVIL, SteppedGame.Field<int[]>(game.current_component, "player_team_selections")[0]);

                game.Press(Keys.Enter);
                game.StepUntil(() => SteppedGame.Field<bool>(game.current_component, "_onBotScreen") && !SteppedGame.Field<bool>(game.current_component, "_transitioningCharToBot"), 600, "the bot screen");
                game.Press(Keys.X);
                game.Press(Keys.Space);
                game.Press(Keys.Y);                                // the bot joins the angels
                game.Press(Keys.Space);
                // In Team mode, Enter on the bot screen goes straight into the match, not to level
                // selection.
                game.Press(Keys.Enter);

                Assert.Equal(e_component_type.MAIN_GAME, game.Screen);
                Assert.Equal(e_team.DEVIL, ((Dude)game.game_objects[0]).team);
                Assert.Equal(e_team.ANGEL, ((Dude)game.game_objects[1]).team);
                // The match runs 60 frames with the chosen teams.
                game.Step(60);
            });
        }

        [Fact]
        public void TrialLevelSelectionOffersTheUpsellOnLockedStagesAndStartsTheTrialStage()
        {
            GameHarness.Run(game =>
            {
                // A match is started first, and level selection is then opened over it with
                // start_component.
                game.StartMatch(e_game_type.FREE_FOR_ALL, StageLoader.instance.load_stage(e_stage_type.EARTH_STAGE, 1), new AIDifficulty?[] { null });
                game.start_component(e_component_type.LEVEL_SELECTION_MENU);
                game.Step(70);
                Component menu = game.current_component;

                game.Press(Keys.Up);                               // a locked stage
                game.Press(Keys.Space);
                // A on a locked stage opens the upsell, X leaves it open, and Back closes it while
                // staying on level selection.
                Assert.True(SteppedGame.Field<bool>(menu, "_LockedLevelUpsellVisible"));
                game.Press(Keys.X);                                // nobody here may buy
                Assert.True(SteppedGame.Field<bool>(menu, "_LockedLevelUpsellVisible"));
                game.Press(Keys.Back);
                Assert.False(SteppedGame.Field<bool>(menu, "_LockedLevelUpsellVisible"));
                Assert.Equal(e_component_type.LEVEL_SELECTION_MENU, game.Screen);

                game.Press(Keys.Down);                             // back on the trial stage
                game.Press(Keys.Space);
                Assert.Equal(e_component_type.MAIN_GAME, game.Screen);
                // In trial mode the playable stage is earth 7. Assert.Same also shows that
                // load_stage returns the same Stage object for the same type and index.
                Assert.Same(StageLoader.instance.load_stage(e_stage_type.EARTH_STAGE, 7), game.selected_stage);
            });
        }

        [Fact]
        public void FullGameLevelSelectionWalksTheWorldsAndGoesBack()
        {
            GameHarness.Run(game =>
            {
                // Full-game mode unlocks every world. It is restored in finally.
                Guide.IsTrialMode = false;
                try
                {
                    game.StartMatch(e_game_type.FREE_FOR_ALL, StageLoader.instance.load_stage(e_stage_type.EARTH_STAGE, 1), new AIDifficulty?[] { null });
                    game.start_component(e_component_type.LEVEL_SELECTION_MENU);
                    game.Step(70);
                    Component menu = game.current_component;

                    // Selection starts on earth's first stage and wraps across worlds. For
                    // example, Down gives HELL_STAGE_COUNT - 1 in hell.
                    game.Press(Keys.Down);                         // before earth's first: hell's last
                    Assert.Equal(e_stage_type.HELL_STAGE, SteppedGame.Field<e_stage_type>(menu, "_selected_type"));
                    Assert.Equal(BaseGameComponent.HELL_STAGE_COUNT - 1, SteppedGame.Field<int>(menu, "_selected_index"));
                    game.Press(Keys.Up);                           // past hell's last: earth's first
                    Assert.Equal(e_stage_type.EARTH_STAGE, SteppedGame.Field<e_stage_type>(menu, "_selected_type"));
                    Assert.Equal(0, SteppedGame.Field<int>(menu, "_selected_index"));
                    game.Press(Keys.Y);                            // a random stage
                    game.Press(Keys.Space);
                    Assert.Equal(e_component_type.MAIN_GAME, game.Screen);
                    // Only the world is checked, because the stage within it is random.
                    Assert.Equal(SteppedGame.Field<e_stage_type>(menu, "_selected_type"), game.selected_stage.stage_type);

                    game.start_component(e_component_type.LEVEL_SELECTION_MENU);
                    game.Step(10);
                    // Back on level selection returns to character selection.
                    game.Press(Keys.Back);
                    game.Await(e_component_type.CHARACTER_SELECTION_MENU);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            });
        }
    }
}
