using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using meta.game;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Runs the real game for tests, stepped frame by frame at 60 frames a second. One thread owns
    /// every game window and its GL context, so all game work goes through Run.
    /// </summary>
    public static class GameHarness
    {
        static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        static Thread _thread;

        public static void OnGameThread(Action action)
        {
            lock (_work)
            {
                if (_thread == null)
                {
                    _thread = new Thread(() => { foreach (Action a in _work.GetConsumingEnumerable()) a(); });
                    _thread.IsBackground = true;
                    _thread.Start();
                }
            }
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() => { try { action(); } catch (Exception e) { failure = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (failure != null) ExceptionDispatchRethrow(failure);
        }

        /// <summary>
        /// Each test's game loads the sound banks anew; the last game's are released here, before
        /// the next game loads, so the OpenAL buffers they free are not freed again later by the
        /// garbage collector while the next game uses the same ids.
        /// </summary>
        static void ReleaseAudio()
        {
            SoundManager.instance.stopAll();
            foreach (string name in new[] { "_sfx_sound_bank", "_music_sound_bank", "_sound_wave_bank", "_audio_engine" })
            {
                ((IDisposable)typeof(SoundManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Dispose();
            }
        }

        static void ExceptionDispatchRethrow(Exception e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
        }

        /// <summary>
        /// Starts a fresh game (Initialize and LoadContent: the loading screen), hands it to the
        /// body and closes it afterwards.
        /// </summary>
        public static void Run(Action<SteppedGame> body)
        {
            OnGameThread(() =>
            {
                using (SteppedGame game = new SteppedGame())
                {
                    game.RunOneFrame();
                    try { body(game); }
                    finally { ReleaseAudio(); }
                }
            });
        }
    }

    /// <summary>
    /// The game with a clock the test controls and a keyboard the test presses.
    /// </summary>
    public class SteppedGame : BaseGameComponent
    {
        static readonly TimeSpan FRAME = TimeSpan.FromTicks(166667);
        TimeSpan _total;

        static List<Keys> keys
        {
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        /// <summary>
        /// Runs frames: every one is updated; drawing, which is slow in software GL, happens every
        /// half second of game time and on the last frame.
        /// </summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame(i % 30 == 29 || i == frames - 1);
            }
        }

        public void Frame(bool draw)
        {
            _total += FRAME;
            GameTime time = new GameTime(_total, FRAME);
            FrameworkDispatcher.Update();
            Update(time);
            if (draw && BeginDraw())
            {
                Draw(time);
                EndDraw();
            }
        }

        /// <summary>
        /// Holds the keys down for a few frames, then lets go for a few.
        /// </summary>
        public void Press(params Keys[] pressed)
        {
            keys.AddRange(pressed);
            Step(3);
            foreach (Keys k in pressed) keys.Remove(k);
            Step(3);
        }

        /// <summary>
        /// True once something asked the game to close.
        /// </summary>
        public bool ExitRequested
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
        }

        public e_component_type Screen { get { return current_component._type; } }

        /// <summary>
        /// Steps past the loading screen to the start menu's press-start prescreen.
        /// </summary>
        public void ToStartMenu()
        {
            StepUntil(() => Screen == e_component_type.START_MENU, 400, "the start menu");
        }

        /// <summary>
        /// Waits for a screen change to finish and the new screen to take input.
        /// </summary>
        public void Await(e_component_type screen)
        {
            StepUntil(() => Screen == screen, 600, screen.ToString());
            Step(70);
        }

        /// <summary>
        /// Sets a tuning value as the tuning menu would.
        /// </summary>
        public static void SetParam(GameParams.ParameterRef param, float value)
        {
            object[] all = (object[])typeof(GameParams).GetField("_params", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameParams.instance);
            FieldInfo field = all[(int)param].GetType().GetField("value");
            field.SetValue(all[(int)param], Convert.ChangeType(value, field.FieldType));
        }

        /// <summary>
        /// A private field of one of the game's objects.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Seats the players (a null difficulty is a human) and starts a match on the stage.
        /// </summary>
        public MainGameComponent StartMatch(e_game_type type, Stage stage, params AIDifficulty?[] seats)
        {
            game_type = type;
            for (int i = 0; i < 4; i++)
            {
                game_objects[i].deactivate();
            }
            for (int i = 0; i < seats.Length; i++)
            {
                ((Dude)game_objects[i]).set_player(i % 2 == 0 ? e_team.ANGEL : e_team.DEVIL, (e_model)(i / 2));
                game_objects[i].activate();
                if (seats[i] != null)
                {
                    engine.input.c_input_manager.ActivateAIPlayer((PlayerIndex)i, GetAILogic(i), seats[i].Value);
                }
            }
            selected_stage = stage;
            start_component(e_component_type.MAIN_GAME);
            return (MainGameComponent)current_component;
        }

        public void Hold(Keys key) { keys.Add(key); }
        public void Release(Keys key) { keys.Remove(key); }

        /// <summary>
        /// Steps until the condition holds, failing after the given number of frames.
        /// </summary>
        public void StepUntil(Func<bool> condition, int max_frames, string what)
        {
            for (int i = 0; i < max_frames && !condition(); i++)
            {
                Frame(i % 30 == 29);
            }
            Assert.True(condition(), "timed out waiting for " + what);
        }
    }
}
