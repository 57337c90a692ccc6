/*
 * Checks each stage source file against the Stage that StageLoader returns for the same world and
 * number. Each source is read as lines of whitespace-separated words, with text after '#' dropped
 * and each "use" line replaced by the lines of the file it names. each_stage pairs the 20 stages,
 * in heaven, earth, hell order, with their sources. The second test puts a dude on every platform
 * link's start and replays its recorded input frames at every power level. The dude must stand on
 * the start platform, land exactly once and end on the end platform.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AI;
using meta.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tests
{
    /// <summary>
    /// The 20 stages built from meta/Content/stages by the pipeline extension, loaded through
    /// StageLoader and the game's readers.
    /// </summary>
    public class StageContentTests
    {
        /// <summary>
        /// Parallel arrays indexed by world. COUNTS gives how many stages each world has, numbered
        /// from 1.
        /// </summary>
        static readonly string[] WORLDS = { "heaven", "earth", "hell" };
        static readonly e_stage_type[] TYPES = { e_stage_type.HEAVEN_STAGE, e_stage_type.EARTH_STAGE, e_stage_type.HELL_STAGE };
        static readonly int[] COUNTS = { 6, 8, 6 };

        static string stages_dir()
        {
            // Walks up from the test binary's directory to the first ancestor that holds
            // meta/Content/stages. If none does, GetDirectoryName reaches null at the root and
            // Path.Combine throws.
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "meta/Content/stages")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "meta/Content/stages");
        }

        /// <summary>
        /// The source's lines as words, with the layout that a "use" line names read in its place.
        /// </summary>
        static List<string[]> source(string file)
        {
            List<string[]> lines = new List<string[]>();
            foreach (string raw in File.ReadAllLines(Path.Combine(stages_dir(), file)))
            {
                // For example, "p 10 20 300 16 # ledge" gives the words p, 10, 20, 300 and 16.
                // Blank and comment-only lines give no words and are skipped.
                string[] w = raw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // A used file is expanded in place by the same method, so "use" inside it expands
                // too.
                if (w.Length > 0 && w[0] == "use") lines.AddRange(source(w[1]));
                else if (w.Length > 0) lines.Add(w);
            }
            return lines;
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same under any locale.
        /// </summary>
        static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static List<Vector2> points(List<string[]> src, string key)
        {
            // Takes every word after the key on every line that starts with it, in file order. For
            // example, "ball 100,200 300,50" gives (100, 200) and (300, 50).
            return src.Where(w => w[0] == key).SelectMany(w => w.Skip(1)).Select(p => new Vector2(num(p.Split(',')[0]), num(p.Split(',')[1]))).ToList();
        }

        /// <summary>
        /// Calls the body with every stage, loaded, and its source.
        /// </summary>
        static void each_stage(Action<string, Stage, List<string[]>> body)
        {
            for (int world = 0; world < 3; world++)
            {
                for (int i = 1; i <= COUNTS[world]; i++)
                {
                    // {1:00} pads the number to two digits, so earth stage 3 is "level_earth03".
                    string name = string.Format("level_{0}{1:00}", WORLDS[world], i);
                    body(name, StageLoader.instance.load_stage(TYPES[world], i), source(name + ".stage"));
                }
            }
        }

        [Fact]
        public void EveryStageLoadsWhatItsSourceSays()
        {
            GameHarness.Run(game => each_stage((name, stage, src) =>
            {
                // The name line's words are joined with single spaces, so extra spacing in the
                // source makes no difference.
                Assert.Equal(string.Join(" ", src.First(w => w[0] == "name").Skip(1)), stage.stage_name);
                // The type word's position in WORLDS selects the matching e_stage_type.
                Assert.Equal(TYPES[Array.IndexOf(WORLDS, src.First(w => w[0] == "type")[1])], stage.stage_type);

                // listed platforms, then the two walls and the floor that Stage.Load appends
                List<string[]> plats = src.Where(w => w[0] == "p").ToList();
                Assert.Equal(plats.Count + 3, stage.Platforms.Count);
                for (int i = 0; i < stage.Platforms.Count; i++)
                {
                    Platform p = stage.Platforms[i];
                    // Ids match list positions, the three appended platforms included.
                    Assert.Equal((uint)i, p.id);
                    if (i < plats.Count)
                    {
                        // A "p" line holds x, y, width and height, and any word after those marks
                        // the platform permeable.
                        Assert.Equal(new[] { num(plats[i][1]), num(plats[i][2]), num(plats[i][3]), num(plats[i][4]) }, new[] { p.x, p.y, p.width, p.height });
                        Assert.Equal(plats[i].Length > 5, p.permeable);
                    }
                }
                Assert.Contains(stage.Platforms, p => p.permeable);

                Assert.Equal(points(src, "ball"), stage.ball_spawn_points);
                Assert.Equal(points(src, "angel"), stage.angel_spawn_points);
                Assert.Equal(points(src, "devil"), stage.devil_spawn_points);
                Assert.Equal(4, stage.angel_spawn_points.Length);
                Assert.Equal(4, stage.devil_spawn_points.Length);

                // links: F is the floor, frames are runs "12A+1" of 12 frames each
                uint floor = (uint)plats.Count + 2;
                List<string[]> links = src.Where(w => w[0] == "l").ToList();
                Assert.Equal(links.Count, stage.platform_links.Count);
                for (int i = 0; i < links.Count; i++)
                {
                    AILink link = stage.platform_links[i];
                    Assert.Equal(links[i][1] == "F" ? floor : uint.Parse(links[i][1]), link.StartPlatformID);
                    Assert.Equal(links[i][2] == "F" ? floor : uint.Parse(links[i][2]), link.EndPlatformID);
                    Assert.Equal(num(links[i][3]), link.StartPosition.X);
                    // Each run word counts as its leading digits. For example, "l 0 F 340 12A+1
                    // 6A" expects 18 frames.
                    Assert.Equal(links[i].Skip(4).Sum(r => int.Parse(new string(r.TakeWhile(char.IsDigit).ToArray()))), link.InputFrames.Count);
                }

                // every platform a dude stands on leads somewhere, and the floor is reached too
                for (uint id = 0; id < plats.Count; id++)
                    Assert.True(stage.NavMeshManager.Nodes[(int)id].Connections.Count > 0, name + ": no link from platform " + id);
                Assert.True(stage.NavMeshManager.Nodes[(int)floor].Connections.Count > 0, name + ": no link from the floor");
                Assert.Contains(stage.platform_links, l => l.EndPlatformID == floor);
            }));
        }

        [Fact]
        public void EveryLinkCarriesADudeFromItsStartToItsEndPlatform()
        {
            GameHarness.Run(game =>
            {
                SoundManager.instance.registerAudioListener(new AudioListener());
                Dude dude = (Dude)game.game_objects[0];
                dude.set_player(e_team.ANGEL, e_model.ONE);
                dude.activate();
                // 166667 ticks is about 16.67 ms, one frame at 60 Hz.
                GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));
                List<string> failures = new List<string>();
                int count = 0;

                Action<ControlState> frame = input =>
                {
                    // Only the left stick and A from the recorded state reach player One's pad,
                    // which then moves the dude.
                    engine.input.c_input_manager.controller(PlayerIndex.One).update(new GamePadState(new Vector2(input.LeftStickX, input.LeftStickY), Vector2.Zero, 0, 0,
                        input.AButton == ButtonState.Pressed ? new[] { Buttons.A } : new Buttons[0]), default(KeyboardState));
                    dude.Update(time);
                };

                // every size a dude grows to, up to the max power of sudden death
                float small_height = dude._height;
                for (int power = 0; power <= (int)GameParams.instance.get(GameParams.ParameterRef.DUDE_MAX_POWER); power++)
                {
                    if (power > 0)
                    {
                        // Forty frames held at (1000, 0), with no stage collisions checked, let
                        // him grow before any link is tried.
                        dude.add_to_power(1);
                        for (int i = 0; i < 40; i++)
                        {
                            dude.SetPos(new Vector2(1000, 0));
                            frame(new ControlState());
                        }
                    }
                    each_stage((name, stage, src) =>
                    {
                        foreach (AILink link in stage.platform_links)
                        {
                            count++;
                            // stand on the start platform at the link's start, as a bot does before
                            // replaying it; a grown dude stands as much higher as it is taller
                            dude.SetPos(link.StartPosition - new Vector2(0, dude._height - small_height));
                            dude.m_vVel = Vector2.Zero;
                            // Four frames with collisions settle him onto the platform before the
                            // check below.
                            for (int i = 0; i < 4; i++)
                            {
                                frame(new ControlState());
                                stage.checkCollisions(dude, 0.16f);
                            }
                            bool standing = dude.isOnPlatform && dude.CurrentPlatformID == link.StartPlatformID;
                            // The link's start velocity is applied only after settling, so the
                            // settle frames cannot change it.
                            dude.m_vVel = link.StartVelocity;

                            // the frames, then standing still: one landing, on the end platform; at power 0
                            // right after the frames (a bigger dude may take a little longer to clear an edge)
                            int landed_at = -1, landings = 0;
                            uint landed_on = 0;
                            // The link's frames, then 30 idle frames to finish the landing.
                            for (int i = 0; i < link.InputFrames.Count + 30; i++)
                            {
                                frame(i < link.InputFrames.Count ? link.InputFrames[i] : new ControlState());
                                // The post-increment counts every landing but records only the
                                // first.
                                if (dude.LandedOnPlatformThisFrame && landings++ == 0)
                                {
                                    landed_at = i;
                                    landed_on = dude.CurrentPlatformID;
                                }
                                stage.checkCollisions(dude, 0.16f);
                            }
                            // For example, at power 0 a link of 18 frames must land by frame 18,
                            // the first idle frame.
                            if (!standing || landings != 1 || landed_on != link.EndPlatformID || (power == 0 && landed_at > link.InputFrames.Count) || !dude.isOnPlatform)
                            {
                                // Failures are collected rather than asserted one by one, so a
                                // single run reports every broken link.
                                failures.Add(string.Format("{0}: {1} to {2} from {3} at power {8} landed {4} times, first on {5} at frame {6} of {7}",
                                    name, link.StartPlatformID, link.EndPlatformID, link.StartPosition.X, landings, landed_on, landed_at, link.InputFrames.Count, power));
                            }
                        }
                    });
                }
                // Ensures at least one link was replayed, so an empty run cannot pass.
                Assert.NotEqual(0, count);
                Assert.Empty(failures);
            });
        }
    }
}
