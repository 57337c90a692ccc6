/*
 * Plays matches through SteppedGame inside GameHarness.Run and checks dudes, balls, the pause and
 * tuning menus and the path recorder. Private match fields are read by reflection with
 * SteppedGame.Field. Each test starts a match with one AI difficulty per seat, where null seats no
 * bot. It then steps some frames, scripts throws or key presses, and waits with StepUntil, which
 * fails with its label if the condition is not met within the given number of frames. Balls and
 * dead dudes are found at offsets from e_object_type in game_objects.
 */
using meta.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tests
{
    /// <summary>
    /// The match: contacts between balls and dudes, scoring, sudden death, pause, the tuning menu
    /// and path recording, on a real stage.
    /// </summary>
    public class MatchTests
    {
        /// <summary>
        /// Passes the stage through StageLoader, so the match runs on a stage built from the
        /// content files.
        /// </summary>
        static Stage earth(int index) { return StageLoader.instance.load_stage(e_stage_type.EARTH_STAGE, index); }

        /// <summary>
        /// Throws a ball at the dude from just beside him, as thrown by another dude.
        /// </summary>
        static Ball throw_at(SteppedGame game, int ball_index, Dude thrower, Dude target, bool so_deadly)
        {
            // Balls sit in game_objects from BALL_START onward, so ball_index 0 is the first ball.
            Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + ball_index];
            ball.reset();
            // Latching onto the thrower first makes the throw count as his, which is why his power
            // and score change when it hits.
            ball.latchOn(thrower);
            // The ball starts 130 units to the left of the target and moves right at 200 per unit
            // of time, so it reaches him within the 20-frame waits used below.
            ball.SetPos(target.m_vPos + new Vector2(-130, 10));
            ball.throwBall(new Vector2(200, 0), so_deadly);
            return ball;
        }

        [Fact]
        public void DeadlyBallHitsIsCaughtAndKillsForAScore()
        {
            GameHarness.Run(game =>
            {
                // The array is written out because a lone null argument would bind as a null
                // params array rather than as one seat with no bot.
                MainGameComponent match = game.StartMatch(e_game_type.FREE_FOR_ALL, earth(1), new AIDifficulty?[] { null });
                Dude player = (Dude)game.game_objects[0];
                Dude thrower = (Dude)game.game_objects[1];
                // 120 frames at the 16 ms a frame noted below run about 1.9 s of game clock before
                // the first throw.
                game.Step(120);

                Ball ball = throw_at(game, 0, thrower, player, false);
                game.StepUntil(() => player.isHit(), 20, "the hit");
                // A plain hit raises the thrower's power to 1 without a score, and the ball goes
                // back to respawning.
                Assert.Equal(1, thrower.power);
                Assert.True(ball.respawning);
                Assert.Equal(0, SteppedGame.Field<int[]>(match, "_scores")[1]);

                game.Step(90);
                // C is pressed and released before the ball is even thrown, yet the catch below
                // succeeds, so the catch stays open for some frames after the press.
                game.Hold(Keys.C);                 // right trigger: catch
                game.Step(2);
                game.Release(Keys.C);
                // Ball 1 is used here because ball 0 is still respawning after the hit.
                ball = throw_at(game, 1, thrower, player, false);
                game.StepUntil(() => ball.carrier == player, 20, "the catch");
                Assert.False(player.isHit());

                game.Step(60);
                // A deadly ball kills, where the plain one only hit. The kill adds the score,
                // switches on the dead-dude object and frees the ball from any carrier.
                throw_at(game, 2, thrower, player, true);
                game.StepUntil(() => !player.isAlive(), 20, "the kill");
                Assert.Equal(1, SteppedGame.Field<int[]>(match, "_scores")[1]);
                Assert.True(game.game_objects[(int)e_object_type.DEAD_DUDE0].active);
                Assert.Null(ball.carrier);

                // The dead player comes back within 150 frames.
                game.StepUntil(() => player.isAlive(), 150, "the respawn");
            });
        }

        [Fact]
        public void MaxPowerGrowsNoFurtherWhenTheBallHits()
        {
            GameHarness.Run(game =>
            {
                // the bot never catches, so every ball thrown at it hits
                game.StartMatch(e_game_type.FREE_FOR_ALL, earth(1), null, AIDifficulty.Easy);
                Dude player = (Dude)game.game_objects[0];
                Dude bot = (Dude)game.game_objects[1];
                game.Step(120);

                // a dude kept at max power, as in sudden death, stays at max when his ball hits
                player.SetDudePowerToMax();
                game.StepUntil(() => player.power == 3, 120, "max power");
                throw_at(game, 1, player, bot, false);
                game.StepUntil(() => bot.isHit(), 20, "the hit");
                Assert.Equal(3, player.power);
            });
        }

        [Fact]
        public void BallNeverHitsItsThrowerBeforeLeavingHim()
        {
            GameHarness.Run(game =>
            {
                game.StartMatch(e_game_type.FREE_FOR_ALL, earth(1), new AIDifficulty?[] { null });
                Dude player = (Dude)game.game_objects[0];
                game.Step(120);
                // The ball aimed at its own thrower is then moved onto him. Ten frames later he is
                // still alive and unhit, because the ball has not yet left him.
                Ball ball = throw_at(game, 0, player, player, true);
                ball.SetPos(player.m_vPos);
                game.Step(10);
                Assert.True(player.isAlive());
                Assert.False(player.isHit());
            });
        }

        [Fact]
        public void PauseStopsTheMatchAndOffersHowToPlayAndQuit()
        {
            GameHarness.Run(game =>
            {
                MainGameComponent match = game.StartMatch(e_game_type.FREE_FOR_ALL, earth(1), null, AIDifficulty.Hard);
                game.Step(120);
                // Enter pauses the match.
                game.Press(Keys.Enter);
                Assert.True(match.IsPaused);

                // The Hard bot's position is taken while paused. It is unchanged 60 frames later
                // and differs again after resuming.
                Vector2 bot = game.game_objects[1].m_vPos;
                game.Step(60);
                Assert.Equal(bot, game.game_objects[1].m_vPos);

                // The pause menu reads resume, how to play and quit from the top, so one Down
                // reaches how to play and two reach quit.
                game.Press(Keys.Down);
                game.Press(Keys.Space);            // how to play, over the paused match
                Assert.True(game.controls_menu_component.running);
                game.Press(Keys.Right);
                // Leaving how to play returns to the match, which is still paused.
                game.Press(Keys.Back);
                Assert.False(game.controls_menu_component.running);
                Assert.True(match.IsPaused);

                game.Press(Keys.Up);
                game.Press(Keys.Space);            // resume
                Assert.False(match.IsPaused);
                game.Step(30);
                Assert.NotEqual(bot, game.game_objects[1].m_vPos);

                game.Press(Keys.Enter);
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Space);            // quit
                Assert.Equal(e_component_type.START_MENU, game.Screen);
            });
        }

        [Fact]
        public void BackTogglesTheTuningMenuWhichStepsWithTheDPad()
        {
            GameHarness.Run(game =>
            {
                game.StartMatch(e_game_type.FREE_FOR_ALL, earth(1), new AIDifficulty?[] { null });
                game.Step(30);
                // Tab opens and closes the tuning menu.
                game.Press(Keys.Tab);
                Assert.True(GameParams.instance.active);

                game.Press(Keys.Down);
                // The parameter list and the current index are private, so both are read by
                // reflection. The selected item is compared through ToString because it is only
                // known as an object.
                System.Collections.IList list = SteppedGame.Field<System.Collections.IList>(GameParams.instance, "_params_list");
                object selected = list[SteppedGame.Field<int>(GameParams.instance, "_current_param")];
                string before = selected.ToString();
                // Right steps the selected parameter's value, which changes its text.
                game.Press(Keys.Right);
                Assert.NotEqual(before, selected.ToString());

                game.Press(Keys.Tab);
                Assert.False(GameParams.instance.active);
            });
        }

        [Fact]
        public void BotMatchReachesSuddenDeathAndAWinner()
        {
            GameHarness.Run(game =>
            {
                // The sudden-death timer is set to 20000 game-clock milliseconds.
                SteppedGame.SetParam(GameParams.ParameterRef.SUDDEN_DEATH_TIMER, 20000);
                MainGameComponent match = game.StartMatch(e_game_type.FREE_FOR_ALL, earth(2), AIDifficulty.Hard, AIDifficulty.Hard, AIDifficulty.Hard, AIDifficulty.Hard);
                // (20000 + 3001) / 16 is 1437 frames under integer division.
                game.Step((20000 + 3001) / 16);   // the game clock advances 16 ms a frame
                // Dudes that are dead or not in the match pass this check, so only the living must
                // reach power 3.
                game.StepUntil(() => System.Array.TrueForAll(game.game_objects, o => !(o is Dude) || !((Dude)o).isAlive() || ((Dude)o).power == 3), 60, "every dude at max power");

                // The game goes back to character selection once someone wins, which is allowed up
                // to 60 * 300 = 18000 frames.
                game.StepUntil(() => game.Screen == e_component_type.CHARACTER_SELECTION_MENU, 60 * 300, "a winner");
                // One seat's score must equal the SCORE_1 parameter.
                Assert.Contains((int)GameParams.instance.get(GameParams.ParameterRef.SCORE_1), SteppedGame.Field<int[]>(match, "_scores"));
            });
        }

        [Fact]
        public void RecordingSessionKeepsTheJumpsBetweenPlatforms()
        {
            GameHarness.Run(game =>
            {
                SteppedGame.SetParam(GameParams.ParameterRef.RECORD_AI_PATHS, 1);
                MainGameComponent match = game.StartMatch(e_game_type.FREE_FOR_ALL, earth(1), AIDifficulty.Hard, AIDifficulty.Hard);
                // The recorder is a private field of the match, read by reflection.
                AIPathRecorder recorder = SteppedGame.Field<AIPathRecorder>(match, "_path_recorder");
                // Two Hard bots play 1200 frames, and the recorder keeps the jumps that join two
                // different platforms.
                game.Step(60 * 20);
                System.Collections.Generic.List<AI.AILink> links = SteppedGame.Field<System.Collections.Generic.List<AI.AILink>>(recorder, "_Links");
                Assert.NotEmpty(links);
                Assert.All(links, link => Assert.NotEqual(link.StartPlatformID, link.EndPlatformID));
                game.start_component(e_component_type.START_MENU);
                // Leaving for the start menu stops the recording.
                Assert.False(recorder.IsRecording);
            });
        }
    }
}
