using System.Collections.Generic;
using System.Linq;
using AI;
using Microsoft.Xna.Framework;
using engine.input;
using meta.game;
using Xunit;
using Xunit.Abstractions;

namespace tests
{
    /// <summary>
    /// Real headless matches with a bot in every seat, counted frame by frame.
    /// </summary>
    public class BotTests
    {
        readonly ITestOutputHelper _output;

        public BotTests(ITestOutputHelper output)
        {
            _output = output;
        }

        class Tally
        {
            public int moves;       // landings on a listed platform other than the one last stood on
            public int pickups;     // free balls latched
            public int throws;      // balls let go by a living carrier
            public int catches;     // deadly balls latched by someone other than their thrower
            public int hits;        // dudes knocked by a ball
            public int scored_hits; // thrower's power rose (hits on opponents)

            public override string ToString()
            {
                return "moves " + moves + ", pickups " + pickups + ", throws " + throws + ", catches " + catches +
                    ", hits " + hits + ", scored hits " + scored_hits;
            }
        }

        /// <summary>
        /// Seats four bots (angels in seats 0 and 1, devils in 2 and 3), starts the match on the
        /// first earth stage (a team match picks its own earth stage) and counts what happens until
        /// the frames run out or the match ends.
        /// </summary>
        static Tally PlayBotMatch(SteppedGame game, e_game_type type, AIDifficulty difficulty, int frames)
        {
            game.game_type = type;
            for (int i = 0; i < 4; i++)
            {
                ((Dude)game.game_objects[i]).set_player(i < 2 ? e_team.ANGEL : e_team.DEVIL, (e_model)(i % 2));
                game.game_objects[i].activate();
                c_input_manager.ActivateAIPlayer((PlayerIndex)i, game.GetAILogic(i), difficulty);
            }
            game.selected_stage = StageLoader.instance.load_stage(e_stage_type.EARTH_STAGE, 1);
            game.start_component(e_component_type.MAIN_GAME);

            int ball_count = (int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT);
            Dude[] carriers = new Dude[ball_count];
            Dude[] throwers = new Dude[ball_count];
            bool[] carrying = new bool[4];
            bool[] deadly = new bool[ball_count];
            uint[] stood_on = new uint[4];
            bool[] was_hit = new bool[4];
            int[] power = new int[4];
            for (int i = 0; i < 4; i++) stood_on[i] = uint.MaxValue;

            Tally tally = new Tally();
            for (int f = 0; f < frames && game.current_component._type == e_component_type.MAIN_GAME; f++)
            {
                game.Frame(f % 30 == 29);
                int listed = game.selected_stage.Platforms.Count - 3;   // walls and floor come last

                for (int i = 0; i < 4; i++)
                {
                    Dude dude = (Dude)game.game_objects[i];
                    if (!dude.isAlive())
                    {
                        stood_on[i] = uint.MaxValue;
                    }
                    else if (dude.LandedOnPlatformThisFrame && dude.CurrentPlatformID < listed)
                    {
                        if (stood_on[i] != uint.MaxValue && stood_on[i] != dude.CurrentPlatformID) tally.moves++;
                        stood_on[i] = dude.CurrentPlatformID;
                    }
                    if (carrying[i] && !dude.has_ball && dude.isAlive()) tally.throws++;
                    if (dude.isHit() && !was_hit[i]) tally.hits++;
                    if (dude.power > power[i]) tally.scored_hits++;
                    carrying[i] = dude.has_ball;
                    was_hit[i] = dude.isHit();
                    power[i] = dude.power;
                }

                for (int b = 0; b < ball_count; b++)
                {
                    Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + b];
                    if (carriers[b] == null && ball.carrier != null)
                    {
                        if (!deadly[b]) tally.pickups++;
                        else if (ball.carrier != throwers[b]) tally.catches++;
                    }
                    carriers[b] = ball.carrier;
                    throwers[b] = ball.thrower;
                    deadly[b] = ball.deadly;
                }
            }
            return tally;
        }

        /// <summary>
        /// The nav search on platforms 0 to 3 in a row, linked 0-1, 0-2, 1-0, 2-3 and 3-0.
        /// </summary>
        [Fact]
        public void NavSearchLeavesTheStartPlatformForTheGoalAndKeepsThePathThatReachesIt()
        {
            GameHarness.Run(game =>
            {
                List<Platform> platforms = new List<Platform>();
                for (uint i = 0; i < 4; i++) platforms.Add(new Platform(i * 300, 500, 200, 20, false, i));
                List<AILink> links = new List<AILink>();
                foreach (uint[] ends in new[] { new uint[] { 0, 1 }, new uint[] { 0, 2 }, new uint[] { 1, 0 }, new uint[] { 2, 3 }, new uint[] { 3, 0 } })
                {
                    AILink link = new AILink(0);
                    link.StartPlatformID = ends[0];
                    link.EndPlatformID = ends[1];
                    links.Add(link);
                }
                AINavManager nav = new AINavManager();
                nav.Construct(platforms, links);
                float[] heuristic = new float[(int)NodeAttribute.NUM_VALUES];
                List<AINodeConnection> path = new List<AINodeConnection>();

                // every platform costs the same: the goal is the nearest other one, even from platform 0
                Assert.True(nav.FindPathHeuristic(ref path, heuristic, 2, 0, PlayerIndex.One));
                Assert.Equal(new[] { platforms[1] }, path.Select(c => c.Destination.Platform));

                // with two balls on each of 1, 2 and 3 the dead end 0-2-3 sums less than the path to
                // the goal, platform 1, but does not reach it
                for (int i = 1; i < 4; i++)
                {
                    nav.SetNodeAttribute(i, NodeAttribute.BALL);
                    nav.SetNodeAttribute(i, NodeAttribute.BALL);
                }
                heuristic[(int)NodeAttribute.BALL] = -100;
                Assert.True(nav.FindPathHeuristic(ref path, heuristic, 2, 0, PlayerIndex.One));
                Assert.Equal(new[] { platforms[1] }, path.Select(c => c.Destination.Platform));
            });
        }

        [Fact]
        public void BotsRoamPickUpThrowHitAndCatch()
        {
            GameHarness.Run(game =>
            {
                // OMG bots catch every ball they go for: catch chance 3000 against 2000
                Tally tally = PlayBotMatch(game, e_game_type.FREE_FOR_ALL, AIDifficulty.OMG, 3000);
                _output.WriteLine("OMG free-for-all: " + tally);

                Assert.True(tally.moves > 0, "no bot moved to another platform: " + tally);
                Assert.True(tally.pickups > 0, "no bot picked a ball up: " + tally);
                Assert.True(tally.throws > 0, "no bot threw: " + tally);
                Assert.True(tally.scored_hits > 0, "no bot hit an opponent: " + tally);
                Assert.True(tally.catches > 0, "no bot caught a ball: " + tally);
            });
        }

        [Theory]
        [InlineData(AIDifficulty.Easy, e_game_type.FREE_FOR_ALL)]
        [InlineData(AIDifficulty.Medium, e_game_type.TEAM)]
        [InlineData(AIDifficulty.Hard, e_game_type.FREE_FOR_ALL)]
        [InlineData(AIDifficulty.OMG, e_game_type.TEAM)]
        public void EveryDifficultyThrows(AIDifficulty difficulty, e_game_type type)
        {
            GameHarness.Run(game =>
            {
                Tally tally = PlayBotMatch(game, type, difficulty, 800);
                _output.WriteLine(difficulty + " " + type + ": " + tally);

                Assert.True(tally.pickups > 0, "no bot picked a ball up: " + tally);
                Assert.True(tally.throws > 0, "no bot threw: " + tally);
            });
        }
    }
}
