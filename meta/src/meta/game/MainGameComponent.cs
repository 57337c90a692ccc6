/*
 * Runs a match as a state machine on _state (play, win banner, stage transition, endgame), with
 * three overlays checked first each update: the controls menu, a lost controller and the pause
 * menu. load resets scores and timers and calls start_round, which places dudes and balls on the
 * selected stage. During play, update_ball_contacts records the ball and dude of each hit, and
 * onPlayerDeath reads them to score. win_round picks a banner, a move to another world or the
 * endgame. A move keeps the old stage for drawing until it ends and a new round starts, and draw
 * follows the same states.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using engine.input;

namespace meta.game
{
    /// <summary>
    /// The match. Free-for-all is played on the stage picked in level selection; a team match
    /// starts on earth and each round won pushes the fight one world toward the losers' home, until
    /// a team wins there and the endgame plays.
    /// </summary>
    public class MainGameComponent : Component
    {
        public static Texture2D start_banner;
        public static Texture2D angels_win_banner;
        public static Texture2D devils_win_banner;
        public static Texture2D player_1_wins_banner;
        public static Texture2D player_2_wins_banner;
        public static Texture2D player_3_wins_banner;
        public static Texture2D player_4_wins_banner;
        /// <summary>
        /// Index 0 is the angels' score banner and 1 the devils', as draw_hud uses them.
        /// </summary>
        public static Texture2D[] score_banners;
        public static Texture2D sudden_death_banner;
        /// <summary>
        /// Indexed by player: drawn over each dude's head and behind free-for-all scores.
        /// </summary>
        public static Texture2D[] player_scrolls;
        public static Texture2D pause_resume;
        public static Texture2D pause_controls;
        public static Texture2D pause_quit;
        public static Texture2D texture_god_background;
        public static Texture2D texture_satan_background;
        /// <summary>
        /// Frame 0 is the face before the hit and frame 1 after it.
        /// </summary>
        public static Texture2D[] texture_god_frames;
        public static Texture2D[] texture_satan_frames;
        public static Texture2D texture_god;
        public static Texture2D texture_satan;
        public static Texture2D texture_angel;
        public static Texture2D texture_devil;
        public static Texture2D texture_ball;
        public static Texture2D texture_angryglow;
        public static Texture2D texture_cloud;
        public static Texture2D texture_lost_controller;
        /// <summary>
        /// Indexed by digit value, from 0 to 9.
        /// </summary>
        public static List<Texture2D> score_numbers;

        /// <summary>
        /// How long a killed player flies as a ghost before coming back at a spawn point (ms).
        /// </summary>
        const int PLAYER_RESPAWN_TIME = 2000;
        /// <summary>
        /// How long the start and win banners stay up (ms).
        /// </summary>
        const int BANNER_TIME = 2000;
        /// <summary>
        /// A fixed pool: spawn_cloud_puff only takes inactive particles, so a puff made while the
        /// pool is busy gets fewer of them.
        /// </summary>
        const int CLOUD_PARTICLE_COUNT = 64;
        /// <summary>
        /// How many doodads each load_doodads call makes.
        /// </summary>
        const int DOODAD_COUNT = 8;

        /// <summary>
        /// Overlays (pause, controls, lost controller) are separate flags on top of these states.
        /// </summary>
        enum e_match_state
        {
            PLAYING,
            WIN_BANNER,
            STAGE_TRANSITION,
            ENDGAME
        }

        /// <summary>
        /// Follows every tracked game object; see tracked_objects.
        /// </summary>
        ContainCamera _camera;
        AudioListener _audio_listener;
        AIPathRecorder _path_recorder;
        CloudParticle[] _cloud_particles;
        List<Doodad> _doodads;

        e_match_state _state;
        bool _paused;
        bool _lost_controller;
        bool _showing_controls;
        int _pause_selection;
        /// <summary>
        /// The previous frame's Back state per pad, so the tuning menu toggles only on the frame
        /// Back goes down.
        /// </summary>
        bool[] _back_was_down;

        // free-for-all counts kills per player, a team match per team (0 angels, 1 devils)
        int[] _scores;
        /// <summary>
        /// Milliseconds until each player respawns; a positive value means that player is waiting.
        /// </summary>
        int[] _respawn_timers;
        /// <summary>
        /// Set in update_ball_contacts for the latest hit and read by onPlayerDeath.
        /// </summary>
        Ball _hitting_ball;
        Dude _hit_dude;

        /// <summary>
        /// Milliseconds of play since the round started, compared with the sudden-death limits.
        /// </summary>
        int _match_timer;
        int _start_banner_timer;
        bool _sudden_death;
        int _sudden_death_timer;
        int _sudden_death_banner_timer;

        /// <summary>
        /// Picks the banner and the win sound in show_win_banner.
        /// </summary>
        e_winner _winner;
        int _win_banner_timer;

        /// <summary>
        /// The stage being left, kept only while a transition draws both stages.
        /// </summary>
        Stage _previous_stage;
        int _transition_timer;
        /// <summary>
        /// Where the new stage is drawn relative to the old one during a transition.
        /// </summary>
        Vector2 _transition_offset;
        Vector2 _transition_camera_start;
        float _transition_zoom_start;

        /// <summary>
        /// Stays true after the endgame hands over to the win banner, so the endgame scene stays
        /// drawn behind it; load clears it.
        /// </summary>
        bool _endgame_shown;
        e_end_type _end_type;
        e_end_state _end_state;
        int _end_timer;
        /// <summary>
        /// Endgame positions are in screen pixels, not world units.
        /// </summary>
        Vector2 _attacker_pos;
        Vector2 _attacker_vel;
        Vector2 _end_ball_pos;
        Vector2 _end_ball_vel;
        float _attacker_rotation;

        public MainGameComponent()
            : base(e_component_type.MAIN_GAME)
        {
        }

        public bool IsPaused { get { return _paused; } }

        /// <summary>
        /// Allocates once; the arrays of 4 hold one entry per player.
        /// </summary>
        public override void initialize()
        {
            _camera = new ContainCamera();
            _audio_listener = new AudioListener();
            _path_recorder = new AIPathRecorder();
            _cloud_particles = new CloudParticle[CLOUD_PARTICLE_COUNT];
            for (int i = 0; i < CLOUD_PARTICLE_COUNT; i++)
            {
                _cloud_particles[i] = new CloudParticle();
                _cloud_particles[i].initialize();
            }
            _doodads = new List<Doodad>();
            _back_was_down = new bool[4];
            _scores = new int[4];
            _respawn_timers = new int[4];
        }

        /// <summary>
        /// Called on each entry to the match; clears what a previous match left behind.
        /// </summary>
        public override void load(e_component_type last)
        {
            base.load(last);
            BaseGameComponent game = BaseGameComponent.instance;

            // the team match picks its own stage, starting in the middle world
            if (game.game_type == e_game_type.TEAM)
            {
                // A team match ignores level selection and always begins on a random earth stage.
                game.selected_stage = load_world_stage(e_stage_type.EARTH_STAGE);
            }

            _paused = false;
            _lost_controller = false;
            _showing_controls = false;
            _state = e_match_state.PLAYING;
            _match_timer = 0;
            _sudden_death = false;
            _sudden_death_banner_timer = 0;
            _endgame_shown = false;
            // Scores and respawn timers start from zero for the first round.
            for (int i = 0; i < 4; i++)
            {
                _scores[i] = 0;
                _respawn_timers[i] = 0;
            }

            SoundManager.instance.registerAudioListener(_audio_listener);
            game.setRichPresence(e_presence_modes.PLAYING_WITH_FRIENDS);
            // Must follow the stage choice above, since start_round places everything on the
            // selected stage.
            start_round();

            // Recording starts only when RECORD_AI_PATHS is exactly 1.
            if (GameParams.instance.get(GameParams.ParameterRef.RECORD_AI_PATHS) == 1)
            {
                _path_recorder.StartRecordingSession(game.selected_stage.stage_name);
            }
        }

        public override void unload()
        {
            // Stops every sound; a recording session still open is closed before the base unload.
            SoundManager.instance.stopAll();
            if (_path_recorder.IsRecording)
            {
                _path_recorder.EndRecordingSession();
            }
            base.unload();
        }

        /// <summary>
        /// Puts the players, bodies and balls on the selected stage and starts its music.
        /// </summary>
        void start_round()
        {
            // Also used after each transition, once the new stage is the selected one.
            BaseGameComponent game = BaseGameComponent.instance;
            Stage stage = game.selected_stage;

            for (int i = 0; i < 4; i++)
            {
                // The four dudes sit in consecutive slots from DUDE0, and their bodies in
                // consecutive slots from DEAD_DUDE0.
                Dude dude = (Dude)game.game_objects[(int)e_object_type.DUDE0 + i];
                if (dude.active)
                {
                    // At the start each player uses the spawn point numbered by his index, so
                    // players of a team start apart.
                    respawn_player(i, i);
                }
                // Bodies are reset for every slot, active or not.
                game.game_objects[(int)e_object_type.DEAD_DUDE0 + i].reset();
            }

            // BALL_COUNT slots are reset; the first START_BALL_COUNT are activated, cycling
            // through the spawn points: 3 balls on 2 points use points 0, 1, 0.
            int ball_count = (int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT);
            int start_balls = (int)GameParams.instance.get(GameParams.ParameterRef.START_BALL_COUNT);
            for (int i = 0; i < ball_count; i++)
            {
                Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + i];
                ball.reset();
                if (i < start_balls)
                {
                    ball.last_spawn_point = i % stage.ball_spawn_points.Count;
                    ball.SetPos(stage.ball_spawn_points[ball.last_spawn_point]);
                    ball.activate();
                }
                else
                {
                    ball.deactivate();
                }
            }

            foreach (CloudParticle particle in _cloud_particles)
            {
                particle.reset();
            }
            load_doodads(stage.stage_type, 0);

            // Milliseconds the start banner stays up; draw_hud shows it while positive and
            // playing.
            _start_banner_timer = BANNER_TIME;
            // Snaps so a new round does not glide in from the previous camera view.
            _camera.snap(tracked_objects());
            SoundManager.instance.playMusic(world_music(stage.stage_type));
        }

        /// <summary>
        /// Brings a player back to life at one of its team's spawn points.
        /// </summary>
        void respawn_player(int player, int spawn_index)
        {
            // Spawn points are picked by index modulo the list length: start_round passes the
            // player index and a respawn a random 0 to 3.
            Dude dude = (Dude)BaseGameComponent.instance.game_objects[(int)e_object_type.DUDE0 + player];
            Stage stage = BaseGameComponent.instance.selected_stage;
            // Devils use the devil points; every other team uses the angel points.
            Vector2[] spawns = dude.team == e_team.DEVIL ? stage.devil_spawn_points : stage.angel_spawn_points;

            dude.reset();
            dude.m_vVel = Vector2.Zero;
            dude.m_vAcc = Vector2.Zero;
            // A stage built by StageProcessor has four of each, so the modulo leaves any index
            // from 0 to 3 unchanged.
            dude.SetPos(spawns[spawn_index % spawns.Length]);
            // Once the sudden-death delay has run out, a respawned dude also comes back at full
            // power.
            if (_sudden_death && _sudden_death_timer <= 0)
            {
                dude.SetDudePowerToMax();
            }
        }

        /// <summary>
        /// Loads a stage of the given world: in trial mode only the trial stage, otherwise a random
        /// one. The stage loaded before stays in memory for the transition.
        /// </summary>
        Stage load_world_stage(e_stage_type type)
        {
            // Trial mode always asks for the TRIAL_MODE_LEVEL index, whatever world is requested.
            int index;
            if (Guide.IsTrialMode)
            {
                index = (int)GameParams.instance.get(GameParams.ParameterRef.TRIAL_MODE_LEVEL);
            }
            else
            {
                int count = type == e_stage_type.HEAVEN_STAGE ? BaseGameComponent.HEAVEN_STAGE_COUNT :
                            type == e_stage_type.EARTH_STAGE ? BaseGameComponent.EARTH_STAGE_COUNT : BaseGameComponent.HELL_STAGE_COUNT;
                // Stage indices start at 1: Next(count) gives 0 to count - 1.
                index = BaseGameComponent.rand.Next(count) + 1;
            }
            return StageLoader.instance.load_stage(type, index);
        }

        /// <summary>
        /// Replaces the scenery with DOODAD_COUNT new pieces at random positions and scales. A
        /// positive ramp_in_time makes them fade in; zero keeps the doodad's own default.
        /// </summary>
        void load_doodads(e_stage_type type, int ramp_in_time)
        {
            _doodads.Clear();
            for (int i = 0; i < DOODAD_COUNT; i++)
            {
                // Next's upper bound is exclusive: x runs from -1000 to 2999 and y from 0 to 1799.
                Vector2 pos = new Vector2(BaseGameComponent.rand.Next(-1000, 3000), BaseGameComponent.rand.Next(0, 1800));
                // Scale runs from 0.5 up to, but not including, 1.5.
                float scale = 0.5f + (float)BaseGameComponent.rand.NextDouble();
                Doodad doodad = null;
                // Heaven is all clouds, earth all leaves, and hell alternates: even i gives a hell
                // cloud and odd i a flame.
                if (type == e_stage_type.HEAVEN_STAGE || (type == e_stage_type.HELL_STAGE && i % 2 == 0))
                {
                    FloatyDoodad cloud = new FloatyDoodad();
                    cloud.initialize();
                    cloud.load(ref pos, scale, type == e_stage_type.HEAVEN_STAGE ? FloatyDoodad.e_floaty_type.HEAVEN_CLOUD : FloatyDoodad.e_floaty_type.HELL_CLOUD);
                    doodad = cloud;
                }
                else
                {
                    ShakyDoodad shaky = new ShakyDoodad();
                    shaky.initialize();
                    shaky.load(ref pos, scale, type == e_stage_type.EARTH_STAGE ? ShakyDoodad.e_shaky_type.EARTH_LEAF : ShakyDoodad.e_shaky_type.HELL_FLAME);
                    doodad = shaky;
                }
                if (ramp_in_time > 0)
                {
                    doodad.RampInAlphaDuration = ramp_in_time;
                }
                _doodads.Add(doodad);
            }
        }

        static SoundManager.e_music_type world_music(e_stage_type type)
        {
            switch (type)
            {
                case e_stage_type.HEAVEN_STAGE: return SoundManager.e_music_type.HEAVEN_THEME;
                case e_stage_type.HELL_STAGE: return SoundManager.e_music_type.HELL_THEME;
                default: return SoundManager.e_music_type.EARTH_THEME;
            }
        }

        /// <summary>
        /// Every game object is offered; ContainCamera keeps only the active ones and frames them
        /// by priority.
        /// </summary>
        IEnumerable<ITrackedObject> tracked_objects()
        {
            return BaseGameComponent.instance.game_objects;
        }

        public override void update(GameTime game_time)
        {
            BaseGameComponent game = BaseGameComponent.instance;
            // Frame time in milliseconds, used by all the timers below.
            int ms = game_time.ElapsedGameTime.Milliseconds;

            // The controls menu, opened from pause, takes over the whole update until it reports
            // exited.
            if (_showing_controls)
            {
                game.controls_menu_component.update(game_time);
                if (game.controls_menu_component.exited)
                {
                    game.controls_menu_component.unload();
                    _showing_controls = false;
                }
                return;
            }

            // Checked before pause, so a lost pad freezes the pause menu as well as the match.
            update_lost_controller();
            if (_lost_controller)
            {
                return;
            }

            if (_paused)
            {
                update_pause_menu();
                return;
            }

            // The Start press is consumed here, so the pause menu does not also see it on the
            // frame it opens.
            if (pausable() && c_input_manager.StartPressed())
            {
                pauseGame(true);
                return;
            }
            update_debug_menu(game_time);

            switch (_state)
            {
                case e_match_state.PLAYING:
                    update_play(game_time, ms);
                    break;
                // Scenery, stage and camera keep moving under the win banner, but game objects are
                // no longer updated.
                case e_match_state.WIN_BANNER:
                    update_world(game_time);
                    update_win_banner(ms);
                    break;
                case e_match_state.STAGE_TRANSITION:
                    update_transition(game_time, ms);
                    break;
                case e_match_state.ENDGAME:
                    update_endgame(game_time, ms);
                    break;
            }

            // Recording follows every match state, but not while an overlay or the pause menu has
            // returned early.
            if (_path_recorder.IsRecording)
            {
                _path_recorder.Update(game, game_time);
            }
        }

        void update_play(GameTime game_time, int ms)
        {
            BaseGameComponent game = BaseGameComponent.instance;
            Stage stage = game.selected_stage;
            // The game measures physics time in tenths of a second: a 16 ms frame gives 0.16.
            float frame_time = ms / 100.0f;

            _start_banner_timer -= ms;
            update_sudden_death(ms);

            // Each active object moves and is then resolved against the stage before the next
            // object moves.
            foreach (GameObject obj in game.game_objects)
            {
                if (obj.active)
                {
                    obj.Update(game_time);
                    stage.checkCollisions(obj, frame_time);
                }
            }

            // Ball contacts are checked only after every object has moved this frame.
            update_ball_contacts();

            for (int i = 0; i < 4; i++)
            {
                if (_respawn_timers[i] > 0)
                {
                    _respawn_timers[i] -= ms;
                    // The state is checked because a kill earlier this frame may have ended the
                    // round; otherwise a respawn takes a random spawn point from 0 to 3.
                    if (_respawn_timers[i] <= 0 && _state == e_match_state.PLAYING)
                    {
                        respawn_player(i, BaseGameComponent.rand.Next(4));
                    }
                }
            }

            update_world(game_time);
        }

        /// <summary>
        /// Particles, scenery, the stage, the camera and the listener.
        /// </summary>
        void update_world(GameTime game_time)
        {
            update_particles(game_time);
            foreach (Doodad doodad in _doodads)
            {
                doodad.update(game_time);
            }
            BaseGameComponent.instance.selected_stage.update(game_time);
            _camera.update(game_time, tracked_objects());
            // The audio listener follows the camera, so positional sound is heard from the centre
            // of the view.
            _audio_listener.Position = new Vector3(_camera.position, 0);
        }

        void update_particles(GameTime game_time)
        {
            foreach (CloudParticle particle in _cloud_particles)
            {
                if (particle.active)
                {
                    particle.update(game_time);
                }
            }
        }

        void draw_particles(SpriteBatch sprite_batch, Camera camera)
        {
            foreach (CloudParticle particle in _cloud_particles)
            {
                if (particle.active)
                {
                    particle.draw(sprite_batch, camera);
                }
            }
        }

        /// <summary>
        /// A free ball is picked up while its dude is picking up, a thrown ball is caught while its
        /// dude is catching, and otherwise a deadly ball hits; a ball never hits its thrower before
        /// it has left him.
        /// </summary>
        void update_ball_contacts()
        {
            BaseGameComponent game = BaseGameComponent.instance;
            int ball_count = (int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT);
            for (int b = 0; b < ball_count; b++)
            {
                Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + b];
                // Balls that are inactive, respawning or held can touch nobody.
                if (!ball.active || ball.respawning || ball.carrier != null)
                {
                    continue;
                }
                for (int i = 0; i < 4; i++)
                {
                    Dude dude = (Dude)game.game_objects[(int)e_object_type.DUDE0 + i];
                    if (!dude.active || !dude.isAlive())
                    {
                        continue;
                    }
                    // When a ball no longer overlaps its thrower it is released; while it still
                    // overlaps him, the check below skips him.
                    if (!ball.tryCollision(dude))
                    {
                        if (ball.recently_thrown_by == dude)
                        {
                            ball.release();
                        }
                        continue;
                    }
                    if (ball.recently_thrown_by == dude)
                    {
                        continue;
                    }
                    // A deadly ball is caught by an empty-handed catching dude and hits anyone
                    // else; break means a ball touches at most one dude per frame.
                    if (ball.deadly)
                    {
                        if (dude.isCatching() && !dude.has_ball)
                        {
                            ball.latchOn(dude);
                        }
                        else
                        {
                            // onPlayerDeath reads these two fields to find the victim and the
                            // thrower; they are set before hit is called.
                            _hitting_ball = ball;
                            _hit_dude = dude;
                            dude.hit(ball);
                            ball.recoil(dude);
                        }
                        break;
                    }
                    // A ball that is not deadly can only be picked up, and only by an empty-handed
                    // dude who is picking up.
                    if (dude.isPickingUp() && !dude.has_ball)
                    {
                        ball.latchOn(dude);
                        break;
                    }
                }
            }
        }

        void update_sudden_death(int ms)
        {
            // Counts active dudes: exactly two uses the two-player limit, any other count the
            // normal one.
            int active = 0;
            foreach (GameObject obj in BaseGameComponent.instance.game_objects)
            {
                if (obj is Dude && obj.active) active++;
            }

            _match_timer += ms;
            // Three phases. Once the limit is passed, the delay counts down. When the delay runs
            // out, the banner is shown and every living dude gets full power. From then on only
            // the banner timer runs. With a 3000 ms delay, power maxes 3000 ms after the limit.
            if (!_sudden_death)
            {
                float limit = GameParams.instance.get(active == 2 ? GameParams.ParameterRef.SUDDEN_DEATH_TIMER_2P : GameParams.ParameterRef.SUDDEN_DEATH_TIMER);
                if (_match_timer >= limit)
                {
                    _sudden_death = true;
                    _sudden_death_timer = (int)GameParams.instance.get(GameParams.ParameterRef.SUDDEN_DEATH_TIMER_DELAY);
                    SoundManager.instance.playSound(SoundManager.e_sound_type.TRANSITION_SWELL);
                }
            }
            else if (_sudden_death_timer > 0)
            {
                _sudden_death_timer -= ms;
                if (_sudden_death_timer <= 0)
                {
                    _sudden_death_banner_timer = (int)GameParams.instance.get(GameParams.ParameterRef.SUDDEN_DEATH_BANNER_DRAW_TIME);
                    for (int i = 0; i < 4; i++)
                    {
                        Dude dude = (Dude)BaseGameComponent.instance.game_objects[(int)e_object_type.DUDE0 + i];
                        if (dude.active && dude.isAlive())
                        {
                            dude.SetDudePowerToMax();
                        }
                    }
                }
            }
            else
            {
                // Keeps falling below zero; the banner is drawn only while it is positive.
                _sudden_death_banner_timer -= ms;
            }
        }

        /// <summary>
        /// Back toggles the tuning menu for whoever pressed it; while it is open it reads the D-pad.
        /// </summary>
        void update_debug_menu(GameTime game_time)
        {
            // Reads the raw Back state with its own edge detection, so it does not consume
            // game_pad presses that others read.
            for (int i = 0; i < 4; i++)
            {
                bool down = c_input_manager.controller(i).State.Buttons.Back == ButtonState.Pressed;
                if (down && !_back_was_down[i])
                {
                    GameParams.instance.toggle_debug_menu((PlayerIndex)i);
                }
                _back_was_down[i] = down;
            }
            // While open, the tuning menu handles its input each frame, with time in seconds.
            if (GameParams.instance.active)
            {
                GameParams.instance.handle_input((float)game_time.ElapsedGameTime.TotalSeconds);
            }
        }

        /// <summary>
        /// A human's pad that is no longer connected stops the match until it is back.
        /// </summary>
        void update_lost_controller()
        {
            // A slot counts as lost when its game object is active, its controller is not
            // activated and the pad reports itself disconnected.
            bool lost = false;
            for (int i = 0; i < 4; i++)
            {
                AIController pad = c_input_manager.controller(i);
                if (BaseGameComponent.instance.game_objects[i].active && !pad.IsActivated && !pad.State.IsConnected)
                {
                    lost = true;
                }
            }
            // Rich presence changes only when the lost state flips, not every frame.
            if (lost != _lost_controller)
            {
                _lost_controller = lost;
                BaseGameComponent.instance.setRichPresence(lost ? e_presence_modes.PAUSED : e_presence_modes.PLAYING_WITH_FRIENDS);
            }
        }

        void update_pause_menu()
        {
            // Start or B resumes from any selection.
            if (c_input_manager.StartPressed() || c_input_manager.BPressed())
            {
                SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK);
                pauseGame(false);
            }
            else if (c_input_manager.UpPressed())
            {
                // The selection stops at 0 and 2 rather than wrapping.
                if (_pause_selection > 0)
                {
                    _pause_selection--;
                    SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_FLAP_FAST);
                }
            }
            else if (c_input_manager.DownPressed())
            {
                if (_pause_selection < 2)
                {
                    _pause_selection++;
                    SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_FLAP_FAST);
                }
            }
            else if (c_input_manager.APressed())
            {
                SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_SELECT);
                // 0 resumes, 1 opens the controls menu over the pause screen, 2 quits to the start
                // menu.
                switch (_pause_selection)
                {
                    case 0:
                        pauseGame(false);
                        break;
                    case 1:
                        // MAIN_GAME is passed as the component it was opened from; update runs the
                        // menu until it exits.
                        BaseGameComponent.instance.controls_menu_component.load(e_component_type.MAIN_GAME);
                        _showing_controls = true;
                        break;
                    case 2:
                        BaseGameComponent.instance.start_component(e_component_type.START_MENU);
                        break;
                }
            }
        }

        /// <summary>
        /// Scores the kill made by the ball that just hit; a player killed by his own ball scores
        /// nothing. The first to SCORE_1 kills wins the round.
        /// </summary>
        public void onPlayerDeath(Vector2 position)
        {
            // The puff and the respawn timer apply to every death, including self-kills and deaths
            // outside play.
            spawn_cloud_puff(position);
            BaseGameComponent game = BaseGameComponent.instance;
            // The timer is indexed by the hit dude's slot in game_objects.
            _respawn_timers[Array.IndexOf(game.game_objects, _hit_dude)] = PLAYER_RESPAWN_TIME;

            Dude killer = _hitting_ball.thrower;
            // Self-kills and kills once the round is over do not score.
            if (killer == _hit_dude || _state != e_match_state.PLAYING)
            {
                return;
            }
            int goal = (int)GameParams.instance.get(GameParams.ParameterRef.SCORE_1);

            if (game.game_type == e_game_type.TEAM)
            {
                // The killer's team value indexes _scores: 0 angels, 1 devils.
                int team = (int)killer.team;
                _scores[team]++;
                if (_scores[team] >= goal)
                {
                    win_round(team == (int)e_team.ANGEL ? e_winner.ANGELS : e_winner.DEVILS);
                }
            }
            else
            {
                int player = Array.IndexOf(game.game_objects, killer);
                _scores[player]++;
                if (_scores[player] >= goal)
                {
                    // Free-for-all winners follow ANGELS and DEVILS in e_winner, starting at
                    // PLAYER0.
                    win_round((e_winner)((int)e_winner.PLAYER0 + player));
                }
            }
        }

        /// <summary>
        /// A free-for-all or trial team match ends here. A team round moves the fight one world
        /// toward the losers' home, or plays the endgame when it was won there.
        /// </summary>
        void win_round(e_winner winner)
        {
            // Called when a score reaches SCORE_1.
            BaseGameComponent game = BaseGameComponent.instance;
            _winner = winner;

            // A trial team match gets the banner like a free-for-all.
            if (game.game_type == e_game_type.TEAM && !Guide.IsTrialMode)
            {
                e_stage_type world = game.selected_stage.stage_type;
                // The endgame comes only from a win in the losers' home: devils winning in heaven,
                // or angels winning in hell.
                if (winner == e_winner.DEVILS && world == e_stage_type.HEAVEN_STAGE)
                {
                    start_endgame(e_end_type.GOD_ENDING);
                    return;
                }
                if (winner == e_winner.ANGELS && world == e_stage_type.HELL_STAGE)
                {
                    start_endgame(e_end_type.SATAN_ENDING);
                    return;
                }
                // Devils winning moves the fight up toward heaven and angels winning moves it
                // down: devils winning on earth lead to heaven.
                start_transition(winner == e_winner.DEVILS ? e_transition_type.UP : e_transition_type.DOWN);
                return;
            }
            show_win_banner();
        }

        void show_win_banner()
        {
            // The timer covers BANNER_TIME of standing banner plus the swoop, which draw_hud plays
            // in the last WIN_BANNER_SWOOP_OUT_TIME.
            _state = e_match_state.WIN_BANNER;
            _win_banner_timer = BANNER_TIME + (int)GameParams.instance.get(GameParams.ParameterRef.WIN_BANNER_SWOOP_OUT_TIME);
            BaseGameComponent.instance.setRichPresence(e_presence_modes.WON_GAME);

            bool angels = _winner == e_winner.ANGELS;
            // A player win plays the sound of that player's team.
            if (_winner >= e_winner.PLAYER0)
            {
                angels = ((Dude)BaseGameComponent.instance.game_objects[(int)_winner - (int)e_winner.PLAYER0]).team == e_team.ANGEL;
            }
            SoundManager.instance.playSound(angels ? SoundManager.e_sound_type.ANGEL_WIN : SoundManager.e_sound_type.DEVIL_WIN);
        }

        /// <summary>
        /// The banner stays up, swoops out over WIN_BANNER_SWOOP_OUT_TIME, and the players go back
        /// to character selection.
        /// </summary>
        void update_win_banner(int ms)
        {
            _win_banner_timer -= ms;
            if (_win_banner_timer <= 0)
            {
                // Leaving for character selection ends the match.
                BaseGameComponent.instance.start_component(e_component_type.CHARACTER_SELECTION_MENU);
            }
        }

        void start_transition(e_transition_type type)
        {
            BaseGameComponent game = BaseGameComponent.instance;
            e_stage_type world = game.selected_stage.stage_type;
            // Up from hell goes to earth, and from anywhere else to heaven; down from heaven goes
            // to earth, and from anywhere else to hell.
            e_stage_type next = type == e_transition_type.UP ?
                (world == e_stage_type.HELL_STAGE ? e_stage_type.EARTH_STAGE : e_stage_type.HEAVEN_STAGE) :
                (world == e_stage_type.HEAVEN_STAGE ? e_stage_type.EARTH_STAGE : e_stage_type.HELL_STAGE);

            _state = e_match_state.STAGE_TRANSITION;
            _transition_timer = (int)GameParams.instance.get(GameParams.ParameterRef.STAGE_TRANSITION_TIME);
            // the next world is drawn a stage above or below the current one
            _transition_offset = new Vector2(0, type == e_transition_type.UP ? -2048 : 2048);
            // The camera's view at this moment is where the transition starts.
            _transition_camera_start = _camera.position;
            _transition_zoom_start = _camera.zoom;

            _previous_stage = game.selected_stage;
            // The new stage is loaded while the old one is still kept for drawing.
            game.selected_stage = load_world_stage(next);
            SoundManager.instance.playMusic(type == e_transition_type.UP ? SoundManager.e_music_type.TRANSITION_UP : SoundManager.e_music_type.TRANSITION_DOWN);
            // Each world starts with fresh scores and no one waiting to respawn.
            for (int i = 0; i < 4; i++)
            {
                _scores[i] = 0;
                _respawn_timers[i] = 0;
            }
            // the old stage's balls and platform ids are done with
            foreach (GameObject obj in game.game_objects)
            {
                if (obj is Ball)
                {
                    obj.deactivate();
                }
                else if (obj is Dude)
                {
                    obj.reset();
                }
            }
        }

        /// <summary>
        /// The camera travels from the old stage to the new one, easing in and out and pulling
        /// back to STAGE_TRANSITION_MID_ZOOM halfway; the new world's scenery fades in.
        /// </summary>
        void update_transition(GameTime game_time, int ms)
        {
            // t runs from 0 to 1 as the timer runs out; eased is a power curve mirrored about the
            // middle. With exp 2, t = 0.25 gives 0.125 and t = 0.75 gives 0.875.
            float total = GameParams.instance.get(GameParams.ParameterRef.STAGE_TRANSITION_TIME);
            float exp = GameParams.instance.get(GameParams.ParameterRef.STAGE_TRANSITION_EXP_VALUE);
            _transition_timer -= ms;
            float t = MathHelper.Clamp(1.0f - _transition_timer / total, 0, 1);
            float eased = t < 0.5f ? 0.5f * (float)Math.Pow(2 * t, exp) : 1.0f - 0.5f * (float)Math.Pow(2 * (1 - t), exp);

            Vector2 target = _transition_camera_start + _transition_offset;
            _camera.position = Vector2.Lerp(_transition_camera_start, target, eased);
            // sin(πt) is 0 at both ends and 1 halfway, so the zoom starts and ends at its starting
            // value and reaches STAGE_TRANSITION_MID_ZOOM halfway.
            _camera.zoom = MathHelper.Lerp(_transition_zoom_start, GameParams.instance.get(GameParams.ParameterRef.STAGE_TRANSITION_MID_ZOOM), (float)Math.Sin(Math.PI * t));

            if (_transition_timer <= 0)
            {
                // the new stage now sits at the origin, so the camera moves with it
                _camera.position = _transition_camera_start;
                // Restored to the starting zoom along with the position.
                _camera.zoom = _transition_zoom_start;
                _previous_stage = null;
                _state = e_match_state.PLAYING;
                // The new world gets a fresh match timer and no sudden death.
                _match_timer = 0;
                _sudden_death = false;
                start_round();
                // Replaces the doodads start_round just made with ones that fade in over
                // STAGE_TRANSITION_DOODAD_RAMP_IN_TIME.
                load_doodads(BaseGameComponent.instance.selected_stage.stage_type, (int)GameParams.instance.get(GameParams.ParameterRef.STAGE_TRANSITION_DOODAD_RAMP_IN_TIME));
            }
        }

        void start_endgame(e_end_type type)
        {
            _state = e_match_state.ENDGAME;
            // From here draw shows the endgame scene instead of the world.
            _endgame_shown = true;
            _end_type = type;
            _end_state = e_end_state.TRANSITION_UP;
            _end_timer = (int)GameParams.instance.get(GameParams.ParameterRef.ENDGAME_TRANSITION_UP_TIME);
            // The attacker starts 200 px below the bottom of the screen, moving up at 20 per tenth
            // of a second.
            _attacker_pos = new Vector2(GameParams.preferred_screen_width / 2, GameParams.preferred_screen_height + 200);
            _attacker_vel = new Vector2(0, -20);
            _attacker_rotation = 0;
            SoundManager.instance.playMusic(type == e_end_type.GOD_ENDING ? SoundManager.e_music_type.ENDGAME_TRANSITION_UP : SoundManager.e_music_type.ENDGAME_TRANSITION_DOWN);
            SoundManager.instance.playSound(type == e_end_type.GOD_ENDING ? SoundManager.e_sound_type.END_GAME_DEVIL_TAUNT : SoundManager.e_sound_type.END_GAME_ANGEL_TAUNT);
        }

        /// <summary>
        /// The winners' champion flies up to the losers' god, throws the ball at his face, the hit
        /// explodes in clouds and the screen fades out before the win banner.
        /// </summary>
        void update_endgame(GameTime game_time, int ms)
        {
            float frame_time = ms / 100.0f;
            Vector2 swoop_end = new Vector2(GameParams.instance.get(GameParams.ParameterRef.ENDGAME_ATTACKER_SWOOPEND_X), GameParams.instance.get(GameParams.ParameterRef.ENDGAME_ATTACKER_SWOOPEND_Y));
            // The boss face's screen point, the same point draw_endgame centres the face on.
            Vector2 face = new Vector2(GameParams.preferred_screen_width / 2, 160);
            _end_timer -= ms;

            switch (_end_state)
            {
                case e_end_state.TRANSITION_UP:
                    // slows down toward the swoop end, then holds there
                    if (_attacker_pos.Y > swoop_end.Y)
                    {
                        // Pulled toward the swoop end in proportion to the distance, damped by 0.9
                        // each update; movement stops once the attacker is level with or above it.
                        _attacker_vel += (swoop_end - _attacker_pos) * GameParams.instance.get(GameParams.ParameterRef.ENDGAME_ATTACKER_ACCEL) * frame_time;
                        _attacker_vel *= 0.9f;
                        _attacker_pos += _attacker_vel * frame_time;
                    }
                    // The spin is scaled by milliseconds, not by tenths of a second.
                    _attacker_rotation += GameParams.instance.get(GameParams.ParameterRef.ENDGAME_ATTACKER_ROTATION) * ms;
                    if (_end_timer <= 0)
                    {
                        _end_state = e_end_state.BALL_THROW;
                        _end_timer = (int)GameParams.instance.get(GameParams.ParameterRef.ENDGAME_BALL_THROW_TIME);
                        // The ball leaves from the attacker's position, starting at rest.
                        _end_ball_pos = _attacker_pos;
                        _end_ball_vel = Vector2.Zero;
                    }
                    break;
                case e_end_state.BALL_THROW:
                    Vector2 to_face = face - _end_ball_pos;
                    // Past 1 px the direction is normalized, so the ball gains the same speed each
                    // frame whatever its distance.
                    if (to_face.LengthSquared() > 1)
                    {
                        to_face.Normalize();
                    }
                    _end_ball_vel += to_face * GameParams.instance.get(GameParams.ParameterRef.ENDGAME_BALL_ACCEL) * frame_time;
                    _end_ball_pos += _end_ball_vel * frame_time;
                    // Hits when it comes within 40 px of the face, or when the throw time runs
                    // out.
                    if (_end_timer <= 0 || Vector2.Distance(_end_ball_pos, face) < 40)
                    {
                        _end_state = e_end_state.EXPLODE;
                        _end_timer = (int)GameParams.instance.get(GameParams.ParameterRef.ENDGAME_CLOUD_EXPLODE_TIME);
                        SoundManager.instance.playSound(_end_type == e_end_type.GOD_ENDING ? SoundManager.e_sound_type.END_GAME_GOD_HIT : SoundManager.e_sound_type.END_GAME_SATAN_HIT);
                        // The puff is spawned in screen pixels; draw_endgame draws the particles
                        // through a camera that maps screen points to themselves.
                        spawn_cloud_puff(face);
                    }
                    break;
                case e_end_state.EXPLODE:
                    // the attacker flies off again
                    _attacker_vel.Y -= GameParams.instance.get(GameParams.ParameterRef.ENDGAME_ATTACKER_ACCEL_OUT) * frame_time;
                    _attacker_pos += _attacker_vel * frame_time;
                    if (_end_timer <= 0)
                    {
                        _end_state = e_end_state.FADE_OUT;
                        _end_timer = (int)GameParams.instance.get(GameParams.ParameterRef.ENDGAME_FADE_OUT_TIME);
                    }
                    break;
                case e_end_state.FADE_OUT:
                    if (_end_timer <= 0)
                    {
                        // _endgame_shown stays true, so the endgame scene stays drawn behind the
                        // win banner.
                        show_win_banner();
                    }
                    break;
            }

            // Only the particles move here; game objects and the stage are left alone.
            update_particles(game_time);
        }

        public override void draw(SpriteBatch sprite_batch)
        {
            BaseGameComponent game = BaseGameComponent.instance;

            // Once the endgame has started, it replaces the world for the rest of the match.
            if (_endgame_shown)
            {
                draw_endgame(sprite_batch);
            }
            else
            {
                draw_world(sprite_batch);
            }

            // The HUD goes over the scene, then the pause menu, the controls menu and the
            // lost-controller screen, each over the last.
            draw_hud(sprite_batch);

            if (_paused)
            {
                draw_pause_menu(sprite_batch);
            }
            if (_showing_controls)
            {
                game.controls_menu_component.draw(sprite_batch);
            }
            if (_lost_controller)
            {
                sprite_batch.Draw(texture_lost_controller, Vector2.Zero, Color.White);
            }
        }

        void draw_world(SpriteBatch sprite_batch)
        {
            BaseGameComponent game = BaseGameComponent.instance;
            Stage stage = game.selected_stage;

            // While moving, the old stage is drawn in place and the new one at the offset.
            if (_state == e_match_state.STAGE_TRANSITION)
            {
                _previous_stage.draw_background(sprite_batch, _camera);
                stage.draw_background_during_transition(sprite_batch, _camera, (int)_transition_offset.X, (int)_transition_offset.Y);
                foreach (Doodad doodad in _doodads)
                {
                    doodad.draw(sprite_batch, _camera);
                }
                _previous_stage.draw(sprite_batch, _camera);
                stage.draw_during_transition(sprite_batch, _camera, (int)_transition_offset.X, (int)_transition_offset.Y);
            }
            else
            {
                stage.draw_background(sprite_batch, _camera);
                foreach (Doodad doodad in _doodads)
                {
                    doodad.draw(sprite_batch, _camera);
                }
                stage.draw(sprite_batch, _camera);
            }

            // Balls were deactivated and dudes reset when the transition began.
            foreach (GameObject obj in game.game_objects)
            {
                if (obj.active)
                {
                    obj.Draw(sprite_batch, _camera);
                }
            }
            draw_particles(sprite_batch, _camera);

            // each player's name scroll over his head
            for (int i = 0; i < 4; i++)
            {
                Dude dude = (Dude)game.game_objects[(int)e_object_type.DUDE0 + i];
                // Scrolls are hidden during transitions. Each is centred over the dude, with its
                // bottom at the dude's top.
                if (dude.active && _state != e_match_state.STAGE_TRANSITION)
                {
                    Texture2D scroll = player_scrolls[i];
                    sprite_batch.Draw(scroll, _camera.calculate_draw_rectangle(dude.m_vPos.X + dude._width / 2 - scroll.Width / 2, dude.m_vPos.Y - scroll.Height, scroll.Width, scroll.Height), Color.White);
                }
            }

            // Any nonzero AI_DEBUG_DRAW draws every controller's AI overlay.
            if (GameParams.instance.get(GameParams.ParameterRef.AI_DEBUG_DRAW) != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    c_input_manager.controller(i).AIPlayer.DebugDraw(game, sprite_batch, _camera);
                }
            }
        }

        void draw_endgame(SpriteBatch sprite_batch)
        {
            bool god = _end_type == e_end_type.GOD_ENDING;
            bool hit = _end_state == e_end_state.EXPLODE || _end_state == e_end_state.FADE_OUT;
            Texture2D background = god ? texture_god_background : texture_satan_background;
            Texture2D boss = god ? texture_god : texture_satan;
            // The hit frame is shown from the explosion on.
            Texture2D face = (god ? texture_god_frames : texture_satan_frames)[hit ? 1 : 0];
            // The God ending sends a devil up, and the Satan ending an angel.
            Texture2D attacker = god ? texture_devil : texture_angel;
            Vector2 centre = new Vector2(GameParams.preferred_screen_width / 2, 160);

            sprite_batch.Draw(background, new Rectangle(0, 0, GameParams.preferred_screen_width, GameParams.preferred_screen_height), Color.White);
            // The origin sits a quarter of the way down the boss, so that part lands on the face
            // point.
            sprite_batch.Draw(boss, centre, null, Color.White, 0, new Vector2(boss.Width / 2, boss.Height / 4), 1.0f, SpriteEffects.None, 0);
            if (hit)
            {
                sprite_batch.Draw(texture_angryglow, centre, null, Color.White, 0, new Vector2(texture_angryglow.Width / 2, texture_angryglow.Height / 2), 1.0f, SpriteEffects.None, 0);
            }
            sprite_batch.Draw(face, centre, null, Color.White, 0, new Vector2(face.Width / 2, face.Height / 2), 1.0f, SpriteEffects.None, 0);
            sprite_batch.Draw(attacker, _attacker_pos, null, Color.White, _attacker_rotation, new Vector2(attacker.Width / 2, attacker.Height / 2), 1.0f, SpriteEffects.None, 0);
            if (_end_state == e_end_state.BALL_THROW)
            {
                sprite_batch.Draw(texture_ball, _end_ball_pos, null, Color.White, 0, new Vector2(texture_ball.Width / 2, texture_ball.Height / 2), 0.5f, SpriteEffects.None, 0);
            }

            // With position at the screen centre and zoom 1, calculate_draw_rectangle maps x to (x
            // - w/2) + w/2 = x, so particles spawned in screen pixels land where they were
            // spawned.
            Camera screen = new Camera();
            screen.position = new Vector2(GameParams.preferred_screen_width / 2, GameParams.preferred_screen_height / 2);
            draw_particles(sprite_batch, screen);

            if (_end_state == e_end_state.FADE_OUT)
            {
                float total = GameParams.instance.get(GameParams.ParameterRef.ENDGAME_FADE_OUT_TIME);
                // Opacity rises from 0 to 1 as the fade timer falls from its full length to 0.
                Color fade = Color.Black * MathHelper.Clamp(1.0f - _end_timer / total, 0, 1);
                sprite_batch.Draw(BaseGameComponent.pixel, new Rectangle(0, 0, GameParams.preferred_screen_width, GameParams.preferred_screen_height), fade);
            }
        }

        /// <summary>
        /// Scores, the start, sudden death and win banners.
        /// </summary>
        void draw_hud(SpriteBatch sprite_batch)
        {
            BaseGameComponent game = BaseGameComponent.instance;

            // Scores are hidden only while the endgame plays; they return under the win banner.
            if (_state != e_match_state.ENDGAME)
            {
                if (game.game_type == e_game_type.TEAM)
                {
                    draw_score(sprite_batch, score_banners[0], new Vector2(160, 70), _scores[(int)e_team.ANGEL], GameParams.ParameterRef.SCORE_1_X, GameParams.ParameterRef.SCORE_1_Y);
                    draw_score(sprite_batch, score_banners[1], new Vector2(GameParams.preferred_screen_width - 160, 70), _scores[(int)e_team.DEVIL], GameParams.ParameterRef.SCORE_2_X, GameParams.ParameterRef.SCORE_2_Y);
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (game.game_objects[(int)e_object_type.DUDE0 + i].active)
                        {
                            // Free-for-all scores sit at x 160, 480, 800 and 1120, for active
                            // players only.
                            draw_score(sprite_batch, player_scrolls[i], new Vector2(160 + i * 320, 50), _scores[i], GameParams.ParameterRef.SCORE_1_X, GameParams.ParameterRef.SCORE_1_Y);
                        }
                    }
                }
            }

            if (_state == e_match_state.PLAYING && _start_banner_timer > 0)
            {
                draw_banner(sprite_batch, start_banner, 0);
            }
            if (_sudden_death_banner_timer > 0)
            {
                draw_banner(sprite_batch, sudden_death_banner, 0);
            }
            if (_state == e_match_state.WIN_BANNER)
            {
                // the banner leaves the screen upward in its last WIN_BANNER_SWOOP_OUT_TIME
                float swoop = GameParams.instance.get(GameParams.ParameterRef.WIN_BANNER_SWOOP_OUT_TIME);
                // out_part stays 0 until the timer falls below the swoop time, then rises to 1.
                // With a swoop of 500 and 250 ms left, the banner is half a screen height higher.
                float out_part = MathHelper.Clamp(1.0f - _win_banner_timer / swoop, 0, 1);
                draw_banner(sprite_batch, win_banner(), -out_part * GameParams.preferred_screen_height);
            }
        }

        Texture2D win_banner()
        {
            switch (_winner)
            {
                case e_winner.ANGELS: return angels_win_banner;
                case e_winner.DEVILS: return devils_win_banner;
                case e_winner.PLAYER0: return player_1_wins_banner;
                case e_winner.PLAYER1: return player_2_wins_banner;
                case e_winner.PLAYER2: return player_3_wins_banner;
                // PLAYER3, and any other value, gets player 4's banner.
                default: return player_4_wins_banner;
            }
        }

        static void draw_banner(SpriteBatch sprite_batch, Texture2D banner, float offset_y)
        {
            Vector2 pos = new Vector2(GameParams.preferred_screen_width / 2, GameParams.preferred_screen_height / 2 + offset_y);
            sprite_batch.Draw(banner, pos, null, Color.White, 0, new Vector2(banner.Width / 2, banner.Height / 2), 1.0f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// A banner centred at the given point with the score's digits over it, moved by the score
        /// position parameters.
        /// </summary>
        static void draw_score(SpriteBatch sprite_batch, Texture2D banner, Vector2 centre, int score, GameParams.ParameterRef x, GameParams.ParameterRef y)
        {
            sprite_batch.Draw(banner, centre, null, Color.White, 0, new Vector2(banner.Width / 2, banner.Height / 2), 1.0f, SpriteEffects.None, 0);

            string digits = score.ToString();
            Texture2D digit = score_numbers[0];
            Vector2 pos = centre + new Vector2(GameParams.instance.get(x), GameParams.instance.get(y));
            // Digits are drawn at half scale, so each takes Width / 2; moving back length × Width
            // / 4 centres the number, using digit 0's width.
            pos.X -= digits.Length * digit.Width / 4.0f;
            foreach (char c in digits)
            {
                // Each character's digit value indexes score_numbers.
                Texture2D number = score_numbers[c - '0'];
                sprite_batch.Draw(number, pos, null, Color.White, 0, new Vector2(0, number.Height / 2), 0.5f, SpriteEffects.None, 0);
                pos.X += number.Width / 2.0f;
            }
        }

        void draw_pause_menu(SpriteBatch sprite_batch)
        {
            // The paused scene is dimmed to half brightness.
            sprite_batch.Draw(BaseGameComponent.pixel, new Rectangle(0, 0, GameParams.preferred_screen_width, GameParams.preferred_screen_height), Color.Black * 0.5f);
            Texture2D[] items = { pause_resume, pause_controls, pause_quit };
            for (int i = 0; i < items.Length; i++)
            {
                bool selected = i == _pause_selection;
                // Items at y 180, 360 and 540; the selected one is white and larger.
                Vector2 pos = new Vector2(GameParams.preferred_screen_width / 2, 180 + i * 180);
                sprite_batch.Draw(items[i], pos, null, selected ? Color.White : Color.Gray, 0, new Vector2(items[i].Width / 2, items[i].Height / 2), selected ? 0.4f : 0.3f, SpriteEffects.None, 0);
            }
        }

        public override bool IsTransitionComplete()
        {
            return true;
        }

        /// <summary>
        /// Only a match in play can pause; banners, transitions and the endgame run through.
        /// </summary>
        public bool pausable()
        {
            // Also requires the component's running flag.
            return running && _state == e_match_state.PLAYING && !_paused;
        }

        public void pauseGame(bool pause)
        {
            _paused = pause;
            // The selection goes back to Resume each time the menu opens or closes.
            _pause_selection = 0;
            BaseGameComponent.instance.setRichPresence(pause ? e_presence_modes.PAUSED : e_presence_modes.PLAYING_WITH_FRIENDS);
        }

        /// <summary>
        /// Sends a ball flying back to a ball spawn point other than its last one.
        /// </summary>
        public void spawn_ball(int index)
        {
            BaseGameComponent game = BaseGameComponent.instance;
            List<Vector2> points = game.selected_stage.ball_spawn_points;
            Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + index];

            // Avoids the last point by stepping to the next one: with 3 points, last 1 and a roll
            // of 1, point 2 is used. A single point is reused.
            int point = BaseGameComponent.rand.Next(points.Count);
            if (points.Count > 1 && point == ball.last_spawn_point)
            {
                point = (point + 1) % points.Count;
            }
            ball.last_spawn_point = point;
            ball.reset();
            ball.respawn_at(points[point]);
        }

        /// <summary>
        /// A burst of cloud particles from a point, sized and timed by the CLOUD_ parameters.
        /// </summary>
        public void spawn_cloud_puff(Vector2 position)
        {
            GameParams p = GameParams.instance;
            Random rand = BaseGameComponent.rand;
            // Next's upper bound is exclusive, so the + 1 makes CLOUD_MAX_COUNT reachable.
            int count = rand.Next((int)p.get(GameParams.ParameterRef.CLOUD_MIN_COUNT), (int)p.get(GameParams.ParameterRef.CLOUD_MAX_COUNT) + 1);

            foreach (CloudParticle particle in _cloud_particles)
            {
                // Stops once enough particles are loaded or the pool runs out.
                if (count == 0)
                {
                    break;
                }
                if (particle.active)
                {
                    continue;
                }
                // A random direction around the full circle; speed and every other property are
                // picked at random between their MIN and MAX parameters.
                double angle = rand.NextDouble() * Math.PI * 2;
                float speed = MathHelper.Lerp(p.get(GameParams.ParameterRef.CLOUD_MIN_VEL), p.get(GameParams.ParameterRef.CLOUD_MAX_VEL), (float)rand.NextDouble());
                particle.load(position,
                    new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed,
                    MathHelper.Lerp(p.get(GameParams.ParameterRef.CLOUD_MIN_ACCEL), p.get(GameParams.ParameterRef.CLOUD_MAX_ACCEL), (float)rand.NextDouble()),
                    MathHelper.Lerp(p.get(GameParams.ParameterRef.CLOUD_MIN_SCALE), p.get(GameParams.ParameterRef.CLOUD_MAX_SCALE), (float)rand.NextDouble()),
                    MathHelper.Lerp(p.get(GameParams.ParameterRef.CLOUD_MIN_SCALE_DELTA), p.get(GameParams.ParameterRef.CLOUD_MAX_SCALE_DELTA), (float)rand.NextDouble()),
                    MathHelper.Lerp(p.get(GameParams.ParameterRef.CLOUD_MIN_LIFETIME), p.get(GameParams.ParameterRef.CLOUD_MAX_LIFETIME), (float)rand.NextDouble()));
                count--;
            }
        }

        /// <summary>
        /// The network session handlers do nothing in a match.
        /// </summary>
        public void GamerJoined(Object sender, GamerJoinedEventArgs e)
        {
        }

        public void GamerLeft(Object sender, GamerLeftEventArgs e)
        {
        }

        public void HostChanged(Object sender, HostChangedEventArgs e)
        {
        }

        public void SessionEnded(Object sender, NetworkSessionEndedEventArgs e)
        {
        }
    }
}
