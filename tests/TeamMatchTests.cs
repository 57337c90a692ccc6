/*
 * Drives team matches of four bots through the harness. Round results are forced by calling the
 * match's private win_round through reflection, and its private _state is read the same way. Wins
 * carry the fight from Earth toward one side's world, and a win in that world selects an ending
 * and returns to character selection. Trial mode limits the match to one round. Most tests clear
 * trial mode through full_game, which restores it afterwards.
 */
using System.Reflection;
using meta.game;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace tests
{
    /// <summary>
    /// The team match: its first stage, the fight moving between worlds, the endgame, and the
    /// trial lock.
    /// </summary>
    public class TeamMatchTests
    {
        /// <summary>
        /// Four bot difficulties, alternating Easy and Hard, used by every StartMatch here.
        /// </summary>
        static readonly AIDifficulty?[] BOTS = { AIDifficulty.Easy, AIDifficulty.Hard, AIDifficulty.Easy, AIDifficulty.Hard };

        static void win_round(MainGameComponent match, e_winner winner)
        {
            // Ends the current round with the given winner by invoking the match's non-public
            // instance method win_round, so no test has to fight a round out.
            typeof(MainGameComponent).GetMethod("win_round", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(match, new object[] { winner });
        }

        static string state(MainGameComponent match)
        {
            // Returns the private _state as text, so tests can compare it with names such as
            // PLAYING or ENDGAME.
            return SteppedGame.Field<object>(match, "_state").ToString();
        }

        static void full_game(System.Action<SteppedGame> body)
        {
            GameHarness.Run(game =>
            {
                // Trial mode is restored in finally even when the body throws, because the harness
                // otherwise runs in trial mode and other tests assert on it.
                Guide.IsTrialMode = false;
                try { body(game); }
                finally { Guide.IsTrialMode = true; }
            });
        }

        [Fact]
        public void RoundWinsMoveTheFightTowardTheLosersHomeFromEarth()
        {
            full_game(game =>
            {
                MainGameComponent match = game.StartMatch(e_game_type.TEAM, null, BOTS);
                Assert.Equal(e_stage_type.EARTH_STAGE, game.selected_stage.stage_type);
                game.Step(60);

                win_round(match, e_winner.DEVILS);
                // A devils win on Earth moves the fight to Heaven and enters STAGE_TRANSITION at
                // once.
                Assert.Equal("STAGE_TRANSITION", state(match));
                Assert.Equal(e_stage_type.HEAVEN_STAGE, game.selected_stage.stage_type);
                game.StepUntil(() => state(match) == "PLAYING", 400, "the new round");
                // Once the new round is PLAYING, all four _scores entries are zero again.
                Assert.Equal(new int[4], SteppedGame.Field<int[]>(match, "_scores"));

                win_round(match, e_winner.ANGELS);
                // Trace: an angels win in Heaven goes back to Earth, and a second angels win goes
                // on to Hell, one world per round.
                Assert.Equal(e_stage_type.EARTH_STAGE, game.selected_stage.stage_type);
                game.StepUntil(() => state(match) == "PLAYING", 400, "the new round");
                win_round(match, e_winner.ANGELS);
                Assert.Equal(e_stage_type.HELL_STAGE, game.selected_stage.stage_type);
            });
        }

        [Theory]
        [InlineData(e_stage_type.HEAVEN_STAGE, e_winner.DEVILS, e_end_type.GOD_ENDING)]
        [InlineData(e_stage_type.HELL_STAGE, e_winner.ANGELS, e_end_type.SATAN_ENDING)]
        public void WinningInTheLosersHomePlaysTheirEnding(e_stage_type world, e_winner winner, e_end_type ending)
        {
            full_game(game =>
            {
                MainGameComponent match = game.StartMatch(e_game_type.TEAM, null, BOTS);
                // Puts the fight straight into the given world at level 1 instead of fighting
                // there from Earth.
                game.selected_stage = StageLoader.instance.load_stage(world, 1);
                game.Step(10);
                win_round(match, winner);
                Assert.Equal("ENDGAME", state(match));
                // A devils win in Heaven gives GOD_ENDING, and an angels win in Hell gives
                // SATAN_ENDING. The win banner must follow within 600 steps, then character
                // selection within 300 more.
                Assert.Equal(ending, SteppedGame.Field<e_end_type>(match, "_end_type"));
                game.StepUntil(() => state(match) == "WIN_BANNER", 60 * 10, "the win banner");
                game.StepUntil(() => game.Screen == e_component_type.CHARACTER_SELECTION_MENU, 60 * 5, "character selection");
            });
        }

        [Fact]
        public void TrialTeamMatchIsOneRoundOnTheTrialStage()
        {
            GameHarness.Run(game =>
            {
                MainGameComponent match = game.StartMatch(e_game_type.TEAM, null, BOTS);
                Stage trial = game.selected_stage;
                // Assert.Same shows that load_stage returns the same Stage object for the same
                // world and level, here Earth at TRIAL_MODE_LEVEL.
                Assert.Same(StageLoader.instance.load_stage(e_stage_type.EARTH_STAGE, (int)GameParams.instance.get(GameParams.ParameterRef.TRIAL_MODE_LEVEL)), trial);
                win_round(match, e_winner.DEVILS);
                // In trial mode one win skips any transition and goes straight to WIN_BANNER, with
                // the stage unchanged.
                Assert.Equal("WIN_BANNER", state(match));
                Assert.Same(trial, game.selected_stage);
            });
        }

        [Fact]
        public void BotTeamsFightThroughTheWorldsToAnEnding()
        {
            full_game(game =>
            {
                // SCORE_1 and SUDDEN_DEATH_TIMER are set before StartMatch, so the match is
                // created with them.
                SteppedGame.SetParam(GameParams.ParameterRef.SCORE_1, 1);
                SteppedGame.SetParam(GameParams.ParameterRef.SUDDEN_DEATH_TIMER, 5000);
                MainGameComponent match = game.StartMatch(e_game_type.TEAM, null, BOTS);
                int transitions = 0;
                string last = state(match);
                game.StepUntil(() =>
                {
                    string now = state(match);
                    // Counts only the step where the state changes into STAGE_TRANSITION, so a
                    // transition that lasts many steps counts once.
                    if (now != last && now == "STAGE_TRANSITION") transitions++;
                    last = now;
                    return now == "ENDGAME";
                }, 60 * 600, "an ending");
                // At least one world change must happen before the ending, which the bots have up
                // to 36000 steps to reach.
                Assert.True(transitions >= 1);
                game.StepUntil(() => game.Screen == e_component_type.CHARACTER_SELECTION_MENU, 60 * 15, "the win banner and character selection");
            });
        }
    }
}
