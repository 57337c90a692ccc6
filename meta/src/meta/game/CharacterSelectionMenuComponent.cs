/*
 * Runs the pre-match screen where up to four controllers join, pick an angel or devil in a color,
 * and lock the choice in, with a second bot screen that fills empty slots with AI players. load
 * resets per-match state. update reads the pads and drives a small state machine of flags
 * (_onBotScreen, _transitioningCharToBot, _transitioningBotToChar) whose steps wait for the two
 * SwoopingMenuItem banners to finish swooping. draw renders the scrolls, characters, glows and
 * pulses, and also advances the fade and pulse alpha once per call. When Start is accepted,
 * apply_character_selections writes the picks into the four game objects and hands off to level
 * selection or straight into the game.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using engine.input;
using AI;

namespace meta.game
{
    class CharacterSelectionMenuComponent : Component
    {
        public static Texture2D background_texture;

        /// <summary>
        /// Shared by every instance. initialize reads free_banner_texture's size and
        /// bot_banner_texture, so these statics must be assigned before initialize runs.
        /// </summary>
        public static Texture2D team_banner_texture;
        public static Texture2D team_controls_texture;
        public static Texture2D free_banner_texture;
        public static Texture2D free_controls_texture;
        public static Texture2D bot_banner_texture;

        // textures for selecting teams, etc.
        Texture2D _current_controls;
        /// <summary>
        /// Per-slot scroll textures. Indices 0 and 1 are drawn by team in TEAM mode, and index 2 is
        /// the neutral scroll used in free-for-all and for idle or bot slots, so each array needs
        /// at least three entries.
        /// </summary>
        public static Texture2D[] player1_textures;
        public static Texture2D[] player2_textures;
        public static Texture2D[] player3_textures;
        public static Texture2D[] player4_textures;
        public static Texture2D _press_a_texture;
        public static Texture2D _press_x_texture;
        /// <summary>
        /// Indexed by _AI_difficulty, which cycles through 0..3, so four entries are read.
        /// </summary>
        public static Texture2D[] _difficulty_textures;
        /// <summary>
        /// pulse_a_texture flashes over idle unfinalized players; pulse_start_texture flashes over
        /// finalized players whenever start_valid allows starting.
        /// </summary>
        public static Texture2D pulse_a_texture;
        public static Texture2D pulse_start_texture;
        /// <summary>
        /// Angel and devil glows mark finalized human players; the AI glow marks finalized bots and
        /// is drawn spinning by _cogRotation.
        /// </summary>
        public static Texture2D player_angel_glow;
        public static Texture2D player_devil_glow;
        public static Texture2D player_ai_glow;

        // banner for flying into screen
        SwoopingMenuItem _flying_banner;
        /// <summary>
        /// Uses the same flight path and placement as _flying_banner, and is drawn instead of it
        /// while _onBotScreen is set.
        /// </summary>
        SwoopingMenuItem _bot_banner;

        Vector2 background_pos;
        Vector2 banner_pos;
        Vector2 controls_pos;

        /// <summary>
        /// Set once a slot has joined: a human pressing A, or a bot slot activated with X. Only
        /// active slots get their game object activated at match start.
        /// </summary>
        bool[] _player_active;

        /// <summary>
        /// Jagged array built in initialize from the four static arrays and indexed as
        /// [slot][scroll variant].
        /// </summary>
        Texture2D[][] player_textures;
        Vector2[] player_scroll_pos;
        Vector2[] player_character_pos;
        /// <summary>
        /// Team values are 0 or 1 and are compared against e_team values. Color values index
        /// Dude.angel_tex or Dude.devil_tex and are cast to e_model in apply_character_selections.
        /// </summary>
        int[] player_team_selections;
        int[] player_color_selections;
        /// <summary>
        /// A finalized slot's color is reserved: the availability helpers treat it as taken for
        /// every other player on the same team.
        /// </summary>
        bool[] selections_finalized;

        /// <summary>
        /// Scratch buffer shared by every availability query. Each query resets and refills it, so
        /// its contents are only meaningful inside a single call.
        /// </summary>
        bool[] _available_colors = new bool[BaseGameComponent.PLAYER_COLORS];

        /// <summary>
        /// Fade alpha for the controls, scrolls and characters. draw adds the delta and clamps to
        /// 0..255 on each call, so the fade speed is per frame rather than per millisecond.
        /// </summary>
        byte _TransitionAlpha;
        int _TransitionAlphaDelta;

        bool _ScrollsTransitionedIn;
        /// <summary>
        /// Milliseconds left before the scrolls start fading in; counted down in update.
        /// </summary>
        int _ScrollsTransitionTimer;

        /// <summary>
        /// Alpha shared by all pulsing overlays, swung between 0 and 255 in draw.
        /// </summary>
        byte _PulseAlphaValue;
        byte _PulseAlphaDelta;

        // For showing inactive unfinalized items
        int[] _InactivityTimers;
        /// <summary>
        /// Set when a slot has been idle long enough to show the pulsing prompt; cleared by any
        /// interaction from that slot.
        /// </summary>
        bool[] _PulseActive;

        /// <summary>
        /// True while the bot screen is shown. It stays true during the swoop back out, so
        /// UpdateBotScreen keeps running until the bot banner finishes.
        /// </summary>
        bool _onBotScreen;
        /// <summary>
        /// These two flags are set when a screen switch starts and cleared by update once the
        /// relevant banner swoops finish.
        /// </summary>
        bool _transitioningBotToChar;
        bool _transitioningCharToBot;
        /// <summary>
        /// Bot bookkeeping per slot. Difficulty runs 0..3 and is reset to 1 whenever a bot slot is
        /// set up or cleared.
        /// </summary>
        bool[] _player_is_AI;
        bool[] _AI_difficulty_selected;
        int[] _AI_difficulty;

        /// <summary>
        /// The single bot slot that accepts input on the bot screen. It is set by ActivateNextBot.
        /// </summary>
        int _lastAI;

        /// <summary>
        /// Spin angle in radians for the AI glow, advanced by 0.01 on every draw call.
        /// </summary>
        float _cogRotation;

        public CharacterSelectionMenuComponent()
            : base(e_component_type.CHARACTER_SELECTION_MENU)
        {
        }

        /// <summary>
        /// Sets up fixed screen positions and the per-slot arrays. This runs once before load,
        /// which resets the values that change from match to match.
        /// </summary>
        public override void initialize()
        {
            background_pos = Vector2.Zero;
            banner_pos = new Vector2(128, -152);
            controls_pos = new Vector2(950, 430);

            // Slot order 0..3 matches PlayerIndex One..Four, so the array index and the controller
            // index are interchangeable throughout.
            player_textures = new Texture2D[4][];
            player_textures[0] = player1_textures;
            player_textures[1] = player2_textures;
            player_textures[2] = player3_textures;
            player_textures[3] = player4_textures;

            // Slots 0 and 2 form the left column (x 336) and slots 1 and 3 the right column (x
            // 676); the rows sit at y 181 and 423.
            player_scroll_pos = new Vector2[4];
            player_scroll_pos[0] = new Vector2(336, 181);
            player_scroll_pos[1] = new Vector2(676, 181);
            player_scroll_pos[2] = new Vector2(336, 423);
            player_scroll_pos[3] = new Vector2(676, 423);
            player_character_pos = new Vector2[4];
            player_character_pos[0] = new Vector2(413, 276);
            player_character_pos[1] = new Vector2(753, 276);
            player_character_pos[2] = new Vector2(413, 518);
            player_character_pos[3] = new Vector2(753, 518);
            player_team_selections = new int[4];
            player_color_selections = new int[4];
            selections_finalized = new bool[4];
            
            // Half the free banner's size is used as the banner origin so that its positions refer
            // to its center. The bot banner reuses this same center.
            Vector2 center = Vector2.Zero;
            center.X = free_banner_texture.Width / 2;
            center.Y = free_banner_texture.Height / 2;
            // Two-point path handed to both banners for their swoop, starting far off-screen to
            // the left.
            Vector2[] flying_banner_flight_path = new Vector2[2];
            flying_banner_flight_path[0].X = -540;
            flying_banner_flight_path[0].Y = -433;
            flying_banner_flight_path[1].X = 370;
            flying_banner_flight_path[1].Y = -440;
            // Created with no texture; load assigns the free or team banner texture before the
            // banner is first drawn.
            _flying_banner = new SwoopingMenuItem(null, new Vector2(banner_pos.X + center.X, banner_pos.Y + center.Y), new Vector2(banner_pos.X + center.X, banner_pos.Y + center.Y), center, true, flying_banner_flight_path, new Vector2(banner_pos.X + center.X, -300), new Vector2(0, 3.2f));
            _flying_banner.scaled = false;
            _bot_banner = new SwoopingMenuItem(bot_banner_texture, new Vector2(banner_pos.X + center.X, banner_pos.Y + center.Y), new Vector2(banner_pos.X + center.X, banner_pos.Y + center.Y), center, true, flying_banner_flight_path, new Vector2(banner_pos.X + center.X, -300), new Vector2(0, 3.2f));
            _bot_banner.scaled = false;

            _player_active = new bool[4];

            _InactivityTimers = new int[4];
            _PulseActive = new bool[4];

            _player_is_AI = new bool[4];
            _AI_difficulty_selected = new bool[4];
            _AI_difficulty = new int[4];
        }

        public override void load(e_component_type last)
        {
            // Updates the rich presence and music before base.load runs, every time this menu is
            // entered.
            BaseGameComponent.instance.setRichPresence(e_presence_modes.SETTING_UP_MATCH);
            SoundManager.instance.playMusic(SoundManager.e_music_type.MENU_THEME);

            base.load(last);

            // -1 matches no slot, so the loop leaves all four players inactive until they press A.
            int enter_player = -1;

            for (int i = 0; i < 4; i++)
                _player_active[i] = enter_player == i;

            // Both banners restart from their off-screen state and fade in over the configured
            // ramp time.
            _flying_banner.reset(true);
            _flying_banner.RampInAlphaDuration = (int)GameParams.instance.get(GameParams.ParameterRef.MENU_FLYER_ALPHA_RAMP_IN_TIME);

            _bot_banner.reset(true);
            _bot_banner.RampInAlphaDuration = (int)GameParams.instance.get(GameParams.ParameterRef.MENU_FLYER_ALPHA_RAMP_IN_TIME);

            if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
            {
                _flying_banner.texture = free_banner_texture;
                _current_controls = free_controls_texture;

                for (int i = 0; i < 4; i++)
                {
                    // Free-for-all defaults are random: team 0 or 1 and any color. Duplicate pairs
                    // are possible and are resolved by finalize_selection when a player locks in.
                    player_team_selections[i] = BaseGameComponent.rand.Next(2);
                    player_color_selections[i] = BaseGameComponent.rand.Next(BaseGameComponent.PLAYER_COLORS);
                }
            }
            else if (BaseGameComponent.instance.game_type == e_game_type.TEAM)
            {
                _flying_banner.texture = team_banner_texture;
                _current_controls = team_controls_texture;

                // TEAM defaults put slots 0 and 3 on team 0 and slots 1 and 2 on team 1. Colors
                // 0,0,1,1 then give each team pair distinct colors: team 0 gets slot 0 with color
                // 0 and slot 3 with color 1, and team 1 gets slot 1 with color 0 and slot 2 with
                // color 1.
                player_team_selections[0] = player_team_selections[3] = 0;
                player_team_selections[1] = player_team_selections[2] = 1;

                player_color_selections[0] = player_color_selections[1] = 0;
                player_color_selections[2] = player_color_selections[3] = 1;
            }

            for (int i = 0; i < 4; i++)
            {
                // Clears locks from the last visit and deactivates every game object, so only
                // slots chosen on this visit are activated later by apply_character_selections.
                selections_finalized[i] = false;

                // deactive all players
                BaseGameComponent.instance.game_objects[i].deactivate();
            }

            // The scrolls wait this long before fading in, leaving time for the banner swoop.
            _ScrollsTransitionTimer = (int)GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_SCROLL_TRANSITION_TIME);
            _ScrollsTransitionedIn = false;
            StartBannerTransitionIn();

            // The pulse starts at full alpha with a negative step, so it begins by dimming.
            _PulseAlphaValue = 255;
            _PulseAlphaDelta = (byte)(-1 * GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_ALPHA_PULSE_DELTA));

            for (int i = 0; i < 4; i++)
            {
                _InactivityTimers[i] = 0;
                _PulseActive[i] = false;
            }

            for (int i = 0; i < 4; i++)
            {
                // Releases any controller that was still driven by AI from a previous match.
                if (c_input_manager.controller((PlayerIndex)i).AIPlayer.IsActivated)
                {
                    c_input_manager.DeactivateAIPlayer((PlayerIndex)i);
                }
            }
        }

        public override void update(GameTime game_time)
        {
            // ElapsedGameTime.Milliseconds is only the millisecond component of the frame time,
            // which covers normal frame lengths.
            _ScrollsTransitionTimer -= game_time.ElapsedGameTime.Milliseconds;
            // The fade-in starts only once, because StartScrollsTransitionIn sets
            // _ScrollsTransitionedIn.
            if (!_ScrollsTransitionedIn && _ScrollsTransitionTimer < 0)
            {
                StartScrollsTransitionIn();
            }

            for (int i = 0; i < 4; i++)
            {
                // Every slot's idle timer grows each frame; interactions below reset it.
                _InactivityTimers[i] += game_time.ElapsedGameTime.Milliseconds;
            }

            // If we're transitioning from char selection to choosing bots we need to check to see if the transition is
            // complete while the screen isn't updating. However, just because the transition is complete doesn't mean
            // we're at the bot selection screen. We need to start the bot banner swooping in then update how the screen
            // should be displayed.
            if (_transitioningCharToBot)
            {
                // In the frame the flying banner stops swooping, the screen is flagged as the bot
                // screen and the bot banner starts swooping in. Later frames wait for that swoop
                // to finish.
                if (IsTransitionToBotsComplete() && !_onBotScreen)
                {
                    _onBotScreen = true;
                    StartBotBannerTransitionIn();
                }

                if (_onBotScreen && _bot_banner.SwoopComplete)
                {
                    // ActivateNextBot chooses the first inactive slot. Clearing the flag then lets
                    // input through, via UpdateBotScreen.
                    ActivateNextBot();
                    _transitioningCharToBot = false;
                }
            }

            // Going from the bot selection screen to the character selection screen
            if (_transitioningBotToChar)
            {
                // The bot banner's swoop out is started by B in UpdateBotScreen. When it finishes,
                // the screen flips back and the flying banner swoops in.
                if (_onBotScreen && _bot_banner.SwoopComplete)
                {
                    _onBotScreen = false;
                    _flying_banner.BeginSwoopIn();
                }

                // With _onBotScreen now false, this checks the flying banner, so the transition
                // ends when its swoop in is done.
                if (IsTransitionComplete())
                {
                    _transitioningBotToChar = false;
                }
            }

            // When we're in bot selection screen we need to update the bot screen
            if (_onBotScreen)
            {
                UpdateBotScreen();
            }
            // When we're in the character selection screen we need to update the character screen
            else if (!_transitioningCharToBot)
            {
                // player stuff
                for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                {
                    // Each controller drives the slot with its own index.
                    game_pad pad = c_input_manager.controller(player);

                    int index = (int)player;

                    bool WasInteraction = false;

                    // if a player is not active and he hits A, we want to activate him
                    if (!_player_active[index])
                    {
                        // An inactive slot joins on A and plays its own color-change sound.
                        if (pad.APressed)
                        {
                            // activate
                            _player_active[index] = true;
                            SoundManager.instance.playSound(changeColorSoundForPlayer(player), null);
                            WasInteraction = true;
                        }
                        else if (pad.BPressed)
                        {
                            // B from any idle controller leaves this menu for the start menu, even
                            // while other players have joined.
                            SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK, null);
                            StartTransitionOut();
                            BaseGameComponent.instance.StartTransition(_type, e_component_type.START_MENU);
                        }
                    }
                    else
                    {
                        // A is a positive

                        // B is a negative

                        if (pad.APressed)
                        {
                            // A locks the current pick; finalize_selection returns at once if the
                            // slot is already locked.
                            finalize_selection(player);
                            WasInteraction = true;
                        }
                        else if (pad.BPressed)
                        {
                            // de-activate
                            if (selections_finalized[index])
                            {
                                // B steps back one level: the first press unlocks the pick, and a
                                // second press drops the slot.
                                cancel_selection(player);
                            }
                            else
                            {
                                _player_active[index] = false;
                            }
                            WasInteraction = true;
                        }
                        else if (pad.YPressed && BaseGameComponent.instance.game_type == e_game_type.TEAM)
                        {
                            // Y switches team only in TEAM mode. For a locked player the press
                            // changes nothing but still counts as activity.
                            if (!selections_finalized[index])
                            {
                                // (x + 1) % 2 flips between team 0 and team 1.
                                player_team_selections[index] = (player_team_selections[index] + 1) % 2;
                                SoundManager.instance.playSound(changeTeamSoundForPlayer(player), null);
                            }
                            WasInteraction = true;
                        }
                        else if (pad.LeftPressed)
                        {
                            // Left and Right browse models only while unlocked. A locked player's
                            // press does not count as activity, so it does not reset the idle
                            // timer.
                            if (!selections_finalized[index])
                            {
                                switch_to_previous_model(index);
                                SoundManager.instance.playSound(changeColorSoundForPlayer(player), null);
                                WasInteraction = true;
                            }
                        }
                        else if (pad.RightPressed)
                        {
                            if (!selections_finalized[index])
                            {
                                switch_to_next_model(index);
                                SoundManager.instance.playSound(changeColorSoundForPlayer(player), null);
                                WasInteraction = true;
                            }
                        }
                    }

                    if (WasInteraction)
                    {
                        // Any interaction hides the pulsing prompt and restarts the idle
                        // countdown.
                        _InactivityTimers[index] = 0; // This player is active, just reset the timer
                        _PulseActive[index] = false;
                    }
                }
            }

            // if start is pressed then create game and goto next menu
            if (c_input_manager.StartPressed() && !_transitioningCharToBot)
            {
                // The early return also skips the banner updates for this frame.
                if (start_valid() == false)
                {
                    return;
                }

                // make sure all activeted players are finalized

                int finalizedCount = 0;
                // Slots that joined but are not locked are dropped before the branch below, even
                // when Start only moves on to the bot screen.
                for (int i = 0; i < 4; i++)
                {
                    if (selections_finalized[i])
                    {
                        finalizedCount++;
                    }
                    else
                    {
                        _player_active[i] = false;
                    }
                }

                if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
                {
                    // Four locked humans in free-for-all go straight to level selection with no
                    // bot screen.
                    if (!_onBotScreen && finalizedCount == 4)
                    {
                        apply_character_selections();
                        StartTransitionOut();
                        BaseGameComponent.instance.StartTransition(_type, e_component_type.LEVEL_SELECTION_MENU);
                    }
                    else if (_onBotScreen && finalizedCount > 1)
                    {
                        // The bot arrays are reset only after apply_character_selections has read
                        // them to hand AI control to the bot slots.
                        apply_character_selections();
                        for (int i = 0; i < 4; i++)
                        {
                            _player_is_AI[i] = false;
                            _AI_difficulty[i] = 1;
                            _AI_difficulty_selected[i] = false;

                            _player_active[i] = false;
                        }
                        _onBotScreen = false;
                        StartBotTransitionOut();
                        BaseGameComponent.instance.StartTransition(_type, e_component_type.LEVEL_SELECTION_MENU);
                    }
                    else if (!_onBotScreen && finalizedCount < 4)
                    {
                        // Fewer than four locked humans: the flying banner swoops out, and update
                        // completes the switch to the bot screen over the following frames.
                        StartTransitionOutToBots();
                        _transitioningCharToBot = true;
                    }
                }
                else if (BaseGameComponent.instance.game_type == e_game_type.TEAM)
                {
                    // On the bot screen, start_valid already requires one angel and one devil
                    // locked, so finalizedCount is at least 2 there. The else branch is therefore
                    // reached only off the bot screen with fewer than four locked players.
                    if ((!_onBotScreen && finalizedCount == 4) || (_onBotScreen && finalizedCount > 1))
                    {
                        apply_character_selections();
                        for (int i = 0; i < 4; i++)
                        {
                            _player_is_AI[i] = false;
                            _AI_difficulty[i] = 1;
                            _AI_difficulty_selected[i] = false;

                            _player_active[i] = false;
                        }
                        _onBotScreen = false;

                        // TEAM mode starts the match component directly instead of running a
                        // transition through level selection.
                        BaseGameComponent.instance.start_component(e_component_type.MAIN_GAME); // main menu goes directly into game currently
                    }
                    else
                    {
                        StartTransitionOutToBots();
                        _transitioningCharToBot = true;
                    }
                }
                // Plays for every Start press that passes start_valid, including the one that
                // moves to the bot screen.
                SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_SELECT, null);
            }

            // The banners advance every frame; the Swooping and SwoopComplete checks above read
            // the state these calls produce.
            _flying_banner.update(game_time);
            _bot_banner.update(game_time);

            c_input_manager.XPressed();
        }

        /// <summary>
        /// Has an empty body, so calling it does nothing.
        /// </summary>
        void FindSessionDone()
        {
        }

        void JoinSessionDone()
        {
        }

        /// <summary>
        /// The network session handlers below have empty bodies, so raising these events has no
        /// effect here.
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

        public override void draw(SpriteBatch sprite_batch)
        {
            // c carries the current fade alpha and is shared by the controls, scrolls and
            // characters drawn below.
            Color c = Color.White;
            c.A = _TransitionAlpha;
            // The step is applied after c has captured the alpha, so each frame draws with the
            // value computed on the previous frame.
            _TransitionAlpha = (byte)Math.Min(Math.Max(_TransitionAlpha + _TransitionAlphaDelta, 0), 255);

            // Both values are bytes, so the sum is truncated to a byte. The checks reload the
            // delta from the parameter when the value lands exactly on 0 or 255.
            _PulseAlphaValue += _PulseAlphaDelta;
            if (_PulseAlphaValue <= 0)
            {
                _PulseAlphaValue = 0;
                _PulseAlphaDelta = (byte)GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_ALPHA_PULSE_DELTA);
            }
            else if (_PulseAlphaValue >= 255)
            {
                _PulseAlphaValue = 255;
                _PulseAlphaDelta = (byte)(-1 * GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_ALPHA_PULSE_DELTA));
            }

            // Only one banner is drawn at a time, chosen by which screen is current.
            if (!_onBotScreen)
            {
                _flying_banner.draw(sprite_batch);
            }
            else
            {
                _bot_banner.draw(sprite_batch);
            }
            sprite_batch.Draw(_current_controls, controls_pos, c);

            // Setting up common offsets
            Vector2 offsetCenter = Vector2.Zero;
            // Offset from a character's position to where the pulsing A prompt is drawn.
            offsetCenter.X = -13;
            offsetCenter.Y = 41;

            int activePlayerCount = 0;

            _cogRotation += 0.01f;

            for (int i = 0; i < 4; i++)
            {
                if (_player_active[i])
                {
                    activePlayerCount++;
                    if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
                    {
                        // Free-for-all always uses the neutral scroll, index 2, whatever team is
                        // picked.
                        sprite_batch.Draw(player_textures[i][2], player_scroll_pos[i], c);
                    }
                    else
                    {
                        // In TEAM mode, the team value picks a team-colored scroll.
                        sprite_batch.Draw(player_textures[i][player_team_selections[i]], player_scroll_pos[i], c);
                    }

                    if (player_team_selections[i] == (int)e_team.ANGEL)
                    {
                        if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
                        {
                            // In free-for-all the stored position is shifted by (-15, -45) for
                            // drawing and shifted back after the character. Any exit between the
                            // two adjustments would leave it permanently moved.
                            player_character_pos[i].X -= 15;
                            player_character_pos[i].Y -= 45;
                        }

                        // Angel Selection
                        if (selections_finalized[i])
                        {
                            // Draw the glow
                            Vector2 glow_position = player_character_pos[i];
                            // Example for free-for-all: a human angel's glow sits 71 left and 54
                            // above the character. A bot's values are negative, so its glow sits
                            // 69 right and 55 below, where the centered origin lets it spin in
                            // place.
                            glow_position.X -= BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? (_player_is_AI[i] ? -69 : 71) : (_player_is_AI[i] ? -49 : 48);
                            glow_position.Y -= BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? (_player_is_AI[i] ? -55 : 54) : (_player_is_AI[i] ? -35 : 38);

                            Vector2 ai_origin = Vector2.Zero;
                            // The AI glow rotates about its own center; the human glows keep a
                            // top-left origin and no rotation.
                            ai_origin.X += player_ai_glow.Width / 2;
                            ai_origin.Y += player_ai_glow.Height / 2;

                            // Glow scales track the character scale of 1.1 in free-for-all and
                            // 0.75 in TEAM mode.
                            float glow_scale = BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? (_player_is_AI[i] ? .95f : 1.1f) : (_player_is_AI[i] ? .65f : .75f);
                            // Slots 0 and 2 in the left column are flipped horizontally and slots
                            // 1 and 3 are not, which mirrors the two columns.
                            sprite_batch.Draw(_player_is_AI[i] ? player_ai_glow : player_angel_glow, glow_position, null, c, _player_is_AI[i] ? _cogRotation : 0f, _player_is_AI[i] ? ai_origin : Vector2.Zero, glow_scale, i == 1 || i == 3 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0f);
                        }

                        // Draw the angel
                        sprite_batch.Draw(Dude.angel_tex[player_color_selections[i]][selections_finalized[i] ? (int)e_frames.WIN : (int)e_frames.ALIVE], player_character_pos[i], null, c, 0f, Vector2.Zero, BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? 1.1f : .75f, i == 1 || i == 3 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0f);

                        // Undoes the free-for-all shift so that player_character_pos keeps its
                        // initialize values between frames.
                        if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
                        {
                            player_character_pos[i].X += 15;
                            player_character_pos[i].Y += 45;
                        }
                    }
                    else if (player_team_selections[i] == (int)e_team.DEVIL)
                    {
                        // The devil branch uses the same temporary shift as the angel branch; only
                        // its glow offsets and scale differ.
                        if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
                        {
                            player_character_pos[i].X -= 15;
                            player_character_pos[i].Y -= 45;
                        }

                        // Devil Selection
                        if (selections_finalized[i])
                        {
                            // Draw the glow
                            Vector2 glow_position = player_character_pos[i];
                            // Example for free-for-all: a human devil's glow sits 56 left and 36
                            // above the character, nearer than the angel's (71 and 54). Bot
                            // offsets match the angel case.
                            glow_position.X -= BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? (_player_is_AI[i] ? -69 : 56) : (_player_is_AI[i] ? -47 : 33);
                            glow_position.Y -= BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? (_player_is_AI[i] ? -55 : 36) : (_player_is_AI[i] ? -35 : 16);

                            Vector2 ai_origin = Vector2.Zero;
                            ai_origin.X += player_ai_glow.Width / 2;
                            ai_origin.Y += player_ai_glow.Height / 2;

                            float glow_scale = BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? (_player_is_AI[i] ? .95f : .9f) : (_player_is_AI[i] ? .65f : .6f);
                            sprite_batch.Draw(_player_is_AI[i] ? player_ai_glow : player_devil_glow, glow_position, null, c, _player_is_AI[i] ? _cogRotation : 0f, _player_is_AI[i] ? ai_origin : Vector2.Zero, glow_scale, i == 1 || i == 3 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0f);
                        }

                        // Draw the devil
                        sprite_batch.Draw(Dude.devil_tex[player_color_selections[i]][selections_finalized[i] ? (int)e_frames.WIN : (int)e_frames.ALIVE], player_character_pos[i], null, c, 0f, Vector2.Zero, BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL ? 1.1f : .75f, i == 1 || i == 3 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0f);

                        if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
                        {
                            player_character_pos[i].X += 15;
                            player_character_pos[i].Y += 45;
                        }
                    }

                    // Not finalized
                    if (!selections_finalized[i])
                    {
                        // The prompt switches on only when the idle time passes the parameter and
                        // the pulse is at 0, so it always fades in from transparent.
                        if (_InactivityTimers[i] > GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_INACTIVITY_TIME) && !_PulseActive[i] && _PulseAlphaValue == 0)
                            _PulseActive[i] = true;

                        if (_PulseActive[i])
                        {
                            byte tempA = c.A;
                            // Uses the lower of the fade alpha and the pulse alpha, so the prompt
                            // never shows brighter than the fading scrolls.
                            c.A = (Math.Min(c.A, _PulseAlphaValue) < 0 ? (byte)0 : (byte)(Math.Min(c.A, _PulseAlphaValue)));
                            sprite_batch.Draw(pulse_a_texture, player_character_pos[i] + offsetCenter, c);
                            // Restores the fade alpha, because later draws in this loop reuse c.
                            c.A = tempA;
                        }
                    }
                }
                else
                {
                    // Waiting for input
                    if (c_input_manager.controller((PlayerIndex)i).State.IsConnected && !_onBotScreen && !_transitioningBotToChar && !_transitioningCharToBot)
                    {
                        // A connected controller that has not joined gets a neutral scroll with a
                        // press-A prompt, but only on the character screen and outside
                        // transitions.
                        sprite_batch.Draw(player_textures[i][2], player_scroll_pos[i], c);
                        sprite_batch.Draw(_press_a_texture, player_scroll_pos[i], c);
                    }
                    else if (_player_is_AI[i] && _onBotScreen && !_player_active[i] && !_transitioningBotToChar && !_transitioningCharToBot)
                    {
                        // A bot slot chosen by ActivateNextBot but not yet activated shows a
                        // press-X prompt.
                        sprite_batch.Draw(player_textures[i][2], player_scroll_pos[i], c);
                        sprite_batch.Draw(_press_x_texture, player_scroll_pos[i], c);
                    }
                }

                if (_player_active[i] && _player_is_AI[i] && !_AI_difficulty_selected[i] && !_transitioningBotToChar && !_transitioningCharToBot)
                {
                    // An active bot still choosing difficulty shows the neutral scroll with the
                    // current difficulty image drawn over it, offset (63, 59) from the scroll
                    // corner.
                    sprite_batch.Draw(player_textures[i][2], player_scroll_pos[i], c);
                    Vector2 positionOffset = player_scroll_pos[i];
                    positionOffset.X += 63;
                    positionOffset.Y += 59;
                    sprite_batch.Draw(_difficulty_textures[_AI_difficulty[i]], positionOffset, c);
                }
            }

            // If we're going to be allowed to start, flash the angels/devils/bots
            if (start_valid())
            {
                // Offset from a character's position to the start-ready braces, one pixel left of
                // offsetCenter.
                Vector2 offsetBraces = Vector2.Zero;
                offsetBraces.X = -14;
                offsetBraces.Y = 41;

                Color tintColor = new Color(255, 255, 255, 255);
                // Pulses with the same alpha rule as the idle prompt.
                tintColor.A = (Math.Min(c.A, _PulseAlphaValue) < 0 ? (byte)0 : (byte)(Math.Min(c.A, _PulseAlphaValue)));

                for (int i = 0; i < 4; i++)
                {
                    if (selections_finalized[i])
                    {
                        // Every locked slot gets the braces, human or bot.
                        sprite_batch.Draw(pulse_start_texture, player_character_pos[i] + offsetBraces, tintColor);
                    }
                }
            }
        }

        public override void unload()
        {
            base.unload();
        }

        /// <summary>
        /// Answers for whichever banner is current, so during a bot-screen switch the result
        /// depends on when _onBotScreen flips.
        /// </summary>
        public override bool IsTransitionComplete()
        {
            return _onBotScreen ? !_bot_banner.Swooping : !_flying_banner.Swooping;
        }

        /// <summary>
        /// Only checks the flying banner, which swoops out when leaving the character screen.
        /// </summary>
        public bool IsTransitionToBotsComplete()
        {
            return !_flying_banner.Swooping;
        }

        public bool IsBotScreenOutTransitionComplete()
        {
            return !_bot_banner.Swooping;
        }

        void StartBannerTransitionIn()
        {
            _flying_banner.BeginSwoopIn();
        }

        void StartBotBannerTransitionIn()
        {
            _bot_banner.BeginSwoopIn();
        }

        /// <summary>
        /// Fades the scrolls in from transparent; draw then raises the alpha by the parameter each
        /// frame.
        /// </summary>
        void StartScrollsTransitionIn()
        {
            _TransitionAlpha = 0;
            _TransitionAlphaDelta = (int)GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_TRANSITION_ALPHA_DELTA);

            _ScrollsTransitionedIn = true;
        }

        /// <summary>
        /// Used when leaving the menu: the banner swoops out and the scrolls fade from opaque
        /// towards 0.
        /// </summary>
        void StartTransitionOut()
        {
            _flying_banner.BeginSwoopOut();
            _TransitionAlpha = 255;
            _TransitionAlphaDelta = -1 * (int)GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_TRANSITION_ALPHA_DELTA);
        }

        /// <summary>
        /// Unlike StartTransitionOut this leaves the fade alpha alone, so the scrolls stay visible
        /// on the bot screen.
        /// </summary>
        void StartTransitionOutToBots()
        {
            _flying_banner.BeginSwoopOut();
        }

        void StartTransitionOut_BotsToChar()
        {
            _bot_banner.BeginSwoopOut();
        }

        /// <summary>
        /// Also puts every slot's difficulty back to its default, unselected state while fading out
        /// to level selection.
        /// </summary>
        void StartBotTransitionOut()
        {
            _flying_banner.BeginSwoopOut();
            _TransitionAlpha = 255;
            _TransitionAlphaDelta = -1 * (int)GameParams.instance.get(GameParams.ParameterRef.CHARACTER_SELECT_TRANSITION_ALPHA_DELTA);

            for (int i = 0; i < 4; i++)
            {
                _AI_difficulty_selected[i] = false;
                _AI_difficulty[i] = 1;
            }
        }

        /// <summary>
        /// Only clears the lock. The color stays picked but is no longer reserved against
        /// teammates.
        /// </summary>
        void cancel_selection(PlayerIndex index)
        {
            selections_finalized[(int)index] = false;
        }

        /// <summary>
        /// Locks a slot's pick and then moves any other slot sitting on the same team and color.
        /// </summary>
        void finalize_selection(PlayerIndex index)
        {
            // an already finalized player has nothing left to do
            if (selections_finalized[(int)index])
                return;

            // make sure team is not NEUTRAL
            if (check_validity(index))
            {
                selections_finalized[(int)index] = true;

                if (player_team_selections[(int)index] == (int)e_team.ANGEL)
                {
                    SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_TAUNT, null);
                }
                else
                {
                    SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_TAUNT, null);
                }
            }

            // This pass runs even when check_validity rejected the lock. Example: slot 0 locks
            // team 0 color 2 while slot 3 sits on team 0 color 2; slot 3 moves to the next free
            // color on team 0, or, if team 0 has none left, to the next team and its next free
            // color there.
            for (int i = 0; i < 4; i++)
            {
                if (i != (int)index && player_team_selections[i] == player_team_selections[(int)index] && player_color_selections[i] == player_color_selections[(int)index])
                {
                    if (colors_available(player_team_selections[i]))
                    {
                        player_color_selections[i] = next_available_color(player_team_selections[i], player_color_selections[i]);
                        continue;
                    }
                    else
                    {
                        player_team_selections[i] = next_available_team(player_team_selections[i]);
                        player_color_selections[i] = next_available_color(player_team_selections[i], player_color_selections[i]);
                        continue;
                    }
                }
            }


        }

        /// <summary>
        /// Steps right through the free colors on the current team and spills over to the other
        /// team. Example: if the current color is the highest free one, the wrapped result is not
        /// larger, so the team flips and the color becomes that team's lowest free one.
        /// </summary>
        void switch_to_next_model(int player)
        {
            int next_color = next_available_color(player_team_selections[player], player_color_selections[player]);
            if (next_color <= player_color_selections[player])
            {
                player_team_selections[player] = next_available_team(player_team_selections[player]);
                player_color_selections[player] = min_available_color(player_team_selections[player]);
            }
            else
            {
                player_color_selections[player] = next_color;
            }
        }

        /// <summary>
        /// Mirror of switch_to_next_model: stepping below the lowest free color moves to the other
        /// team's highest free color.
        /// </summary>
        void switch_to_previous_model(int player)
        {
            int prev_color = previous_available_color(player_team_selections[player], player_color_selections[player]);
            if (prev_color >= player_color_selections[player])
            {
                player_team_selections[player] = previous_available_team(player_team_selections[player]);
                player_color_selections[player] = max_available_color(player_team_selections[player]);
            }
            else
            {
                player_color_selections[player] = prev_color;
            }
        }

        void ResetAvailableColors()
        {
            // Marks every color free before the reserved ones are struck out.
            for (int c = 0; c < BaseGameComponent.PLAYER_COLORS; c++)
                _available_colors[c] = true;
        }

        /// <summary>
        /// Returns the highest color not locked by a teammate, or 0 when every color is locked.
        /// </summary>
        int max_available_color(int team)
        {
            ResetAvailableColors();
            for (int i = 0; i < 4; i++)
                if (selections_finalized[i] && player_team_selections[i] == team)
                    _available_colors[player_color_selections[i]] = false;

            for (int c = BaseGameComponent.PLAYER_COLORS - 1; c >= 0; c--)
                if (_available_colors[c])
                    return c;

            return 0;
        }

        int min_available_color(int team)
        {
            ResetAvailableColors();
            for (int i = 0; i < 4; i++)
                if (selections_finalized[i] && player_team_selections[i] == team)
                    _available_colors[player_color_selections[i]] = false;

            for (int c = 0; c < BaseGameComponent.PLAYER_COLORS; c++)
                if (_available_colors[c])
                    return c;

            return 0;
        }

        /// <summary>
        /// Searches downward from just below color, then wraps from the top down to color itself.
        /// If only the current color is free, it is returned; if none is free, the result is 0.
        /// </summary>
        int previous_available_color(int team, int color)
        {
            ResetAvailableColors();
            for (int i = 0; i < 4; i++)
                if (selections_finalized[i] && player_team_selections[i] == team)
                    _available_colors[player_color_selections[i]] = false;

            // we start just before given color and wrap until we reach given color
            for (int c = color - 1; c >= 0; c--)
                if (_available_colors[c])
                    return c;

            for (int c = BaseGameComponent.PLAYER_COLORS - 1; c >= color; c--)
                if (_available_colors[c])
                    return c;

            return 0;
        }

        /// <summary>
        /// Searches upward from just above color, then wraps from 0 up to color itself. The result
        /// is 0 when every color on the team is locked.
        /// </summary>
        int next_available_color(int team, int color)
        {
            ResetAvailableColors();
            for (int i = 0; i < 4; i++)
                if (selections_finalized[i] && player_team_selections[i] == team)
                    _available_colors[player_color_selections[i]] = false;

            // we start just after given color and wrap until we reach given color
            for (int c = color + 1; c < BaseGameComponent.PLAYER_COLORS; c++)
                if (_available_colors[c])
                    return c;

            for (int c = 0; c <= color; c++)
                if (_available_colors[c])
                    return c;

            return 0;
        }

        /// <summary>
        /// With only teams 0 and 1, this flips to the other team and keeps flipping until it finds
        /// a team that has a free color.
        /// </summary>
        int next_available_team(int team)
        {
            team = (team + 1) % 2;

            while (!colors_available(team))
                team = (team + 1) % 2;

            return team;
        }

        /// <summary>
        /// Computes the same result as next_available_team, since there are only two teams to step
        /// between.
        /// </summary>
        int previous_available_team(int team)
        {
            team = (team + 1) % 2;

            while (!colors_available(team))
                team = (team + 1) % 2;

            return team;
        }

        /// <summary>
        /// True when at least one color on the team is not locked by a finalized player.
        /// </summary>
        bool colors_available(int team)
        {
            ResetAvailableColors();
            for (int i = 0; i < 4; i++)
                if (selections_finalized[i] && player_team_selections[i] == team)
                    _available_colors[player_color_selections[i]] = false;

            for (int c = 0; c < BaseGameComponent.PLAYER_COLORS; c++)
                if (_available_colors[c])
                    return true;

            return false;
        }

        SoundManager.e_sound_type changeTeamSoundForPlayer(PlayerIndex player)
        {
            // Each controller gets its own team-change sound; any value outside One..Four falls
            // back to the first player's sound.
            switch (player)
            {
                case PlayerIndex.One:
                    return SoundManager.e_sound_type.MENU_CHANGE_TEAM_P1;
                case PlayerIndex.Two:
                    return SoundManager.e_sound_type.MENU_CHANGE_TEAM_P2;
                case PlayerIndex.Three:
                    return SoundManager.e_sound_type.MENU_CHANGE_TEAM_P3;
                case PlayerIndex.Four:
                    return SoundManager.e_sound_type.MENU_CHANGE_TEAM_P4;
            }

            return SoundManager.e_sound_type.MENU_CHANGE_TEAM_P1;
        }

        SoundManager.e_sound_type changeColorSoundForPlayer(PlayerIndex player)
        {
            // Any value outside One..Four falls back to the fourth player's color sound, unlike
            // the team sound mapping.
            switch (player)
            {
                case PlayerIndex.One:
                    return SoundManager.e_sound_type.MENU_CHANGE_COLOR_P1;
                case PlayerIndex.Two:
                    return SoundManager.e_sound_type.MENU_CHANGE_COLOR_P2;
                case PlayerIndex.Three:
                    return SoundManager.e_sound_type.MENU_CHANGE_COLOR_P3;
                case PlayerIndex.Four:
                    return SoundManager.e_sound_type.MENU_CHANGE_COLOR_P4;
            }

            return SoundManager.e_sound_type.MENU_CHANGE_COLOR_P4;
        }

        bool check_validity(PlayerIndex index)
        {
            // A pick can be locked only when its team is not e_team.NONE.
            return player_team_selections[(int)index] != (int)e_team.NONE;
        }

        bool start_valid()
        {
            // Free-for-all needs one locked player on the character screen, where the rest become
            // bots or are added later, and two on the bot screen.
            if (BaseGameComponent.instance.game_type == e_game_type.FREE_FOR_ALL)
            {
                int finalized_count = 0;
                for (int i = 0; i < 4; i++)
                    if (selections_finalized[i])
                        finalized_count++;

                if (!_onBotScreen && finalized_count >= 1)
                    return true;
                if (_onBotScreen && finalized_count > 1)
                    return true;

                return false;
            }
            else if (BaseGameComponent.instance.game_type == e_game_type.TEAM)
            {
                int angel_count = 0;
                int devil_count = 0;

                for (int i = 0; i < 4; i++)
                {
                    if (selections_finalized[i])
                    {
                        if (player_team_selections[i] == (int)e_team.ANGEL)
                            angel_count++;
                        if (player_team_selections[i] == (int)e_team.DEVIL)
                            devil_count++;
                    }
                }

                // TEAM mode needs just one locked player on the character screen, but on the bot
                // screen needs at least one angel and one devil locked.
                if (!_onBotScreen)
                {
                    if (angel_count > 0 || devil_count > 0)
                        return true;
                }
                if (_onBotScreen && angel_count > 0 && devil_count > 0)
                    return true;

                return false;
            }

            return false;
        }

        void apply_character_selections()
        {
            // Casts each of the first four game objects to Dude, so slots 0..3 must hold Dude
            // instances.
            GameObject[] objects = BaseGameComponent.instance.game_objects;

            for (int i = 0; i < 4; i++)
            {
                ((Dude)objects[i]).set_player((e_team)player_team_selections[i], (e_model)player_color_selections[i]);
                if (_player_active[i])
                {
                    objects[i].activate();
                    
                    if (_player_is_AI[i])
                    {
                        // A bot slot's controller is handed to AI logic at the chosen difficulty,
                        // cast from the 0..3 value.
                        c_input_manager.ActivateAIPlayer((PlayerIndex)i, BaseGameComponent.instance.GetAILogic(i), (AIDifficulty)_AI_difficulty[i]);
                    }
                }
            }
        }

        void ActivateNextBot()
        {
            // Takes the first slot that has not joined, marks it as a bot at default difficulty 1,
            // and makes it _lastAI. When all four are active, nothing changes.
            for (int i = 0; i < 4; i++)
            {
                if (!_player_active[i])
                {
                    _player_is_AI[i] = true;
                    _AI_difficulty[i] = 1;
                    _lastAI = i;
                    return;
                }
            }
        }

        void DeactivateBotScrolls()
        {
            // Clears every bot slot back to an unjoined, unlocked human slot, ready for the return
            // to the character screen.
            for (int i = 0; i < 4; i++)
            {
                if (_player_is_AI[i])
                {
                    _player_is_AI[i] = false;
                    _player_active[i] = false;
                    _AI_difficulty_selected[i] = false;
                    _AI_difficulty[i] = 1;
                    selections_finalized[i] = false;
                }
            }
        }

        void UpdateBotScreen()
        {
            // Any controller except the bot's own slot index can drive the bot in slot _lastAI.
            // The inner loop only acts on that slot.
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
            {
                game_pad pad = c_input_manager.controller(player);

                for (int i = 0; i < 4; i++)
                {
                    bool WasInteraction = false;
                    // Skipping the controller whose index equals the bot slot stops an unjoined
                    // pad in that position from also steering the bot.
                    if (_player_is_AI[i] && i == _lastAI && (int)player != i)
                    {
                        if (!_player_active[i]) // Not yet activated with X
                        {
                            // X activates the bot, which then moves on to choosing difficulty.
                            if (pad.XPressed)
                            {
                                _player_active[i] = true;
                            }
                            else if (pad.BPressed)
                            {
                                // B before activation abandons the bot screen: all bot slots are
                                // cleared and the bot banner swoops out, and update finishes the
                                // return.
                                SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK, null);
                                DeactivateBotScrolls();
                                _bot_banner.BeginSwoopOut();
                                _transitioningBotToChar = true;
                            }
                        }
                        else if (!_AI_difficulty_selected[i]) // Difficulty not selected
                        {
                            // A confirms the shown difficulty, which moves on to picking a
                            // character.
                            if (pad.APressed)
                            {
                                _AI_difficulty_selected[i] = true;
                                WasInteraction = true;
                            }
                            else if (pad.BPressed)
                            {
                                _player_active[i] = false;
                                WasInteraction = true;
                            }
                            else if (pad.LeftPressed)
                            {
                                // Left and Right cycle the difficulty through 0..3 with
                                // wrap-around. Example: pressing Left at 0 gives 3.
                                _AI_difficulty[i]--;
                                if (_AI_difficulty[i] < 0)
                                    _AI_difficulty[i] = 3;
                                SoundManager.instance.playSound(changeColorSoundForPlayer(player), null);
                                WasInteraction = true;
                            }
                            else if (pad.RightPressed)
                            {
                                _AI_difficulty[i]++;
                                if (_AI_difficulty[i] > 3)
                                    _AI_difficulty[i] = 0;
                                SoundManager.instance.playSound(changeColorSoundForPlayer(player), null);
                                WasInteraction = true;
                            }
                        }
                        else if(_AI_difficulty_selected[i])
                        {
                            if (pad.APressed)
                            {
                                // After locking this bot, the next unjoined slot, if any, becomes
                                // the new _lastAI.
                                finalize_selection((PlayerIndex)i);
                                ActivateNextBot();
                                WasInteraction = true;
                            }
                            else if (pad.BPressed)
                            {
                                // de-activate
                                if (selections_finalized[i])
                                {
                                    // B unlocks a locked bot first; otherwise it drops back to
                                    // choosing difficulty, resetting it to 1.
                                    cancel_selection((PlayerIndex)i);
                                }
                                else if (_AI_difficulty_selected[i])
                                {
                                    _AI_difficulty_selected[i] = false;
                                    _AI_difficulty[i] = 1;
                                }
                                WasInteraction = true;
                            }
                            else if (pad.YPressed && BaseGameComponent.instance.game_type == e_game_type.TEAM)
                            {
                                // Y flips the bot's team only in TEAM mode and only while it is
                                // unlocked.
                                if (!selections_finalized[i])
                                {
                                    player_team_selections[i] = (player_team_selections[i] + 1) % 2;
                                    SoundManager.instance.playSound(changeTeamSoundForPlayer(player), null);
                                }
                                WasInteraction = true;
                            }
                            else if (pad.LeftPressed)
                            {
                                if (!selections_finalized[i])
                                {
                                    // Model browsing follows the same rules as for human players,
                                    // applied to the bot's slot.
                                    switch_to_previous_model(i);
                                    SoundManager.instance.playSound(changeColorSoundForPlayer(player), null);
                                    WasInteraction = true;
                                }
                            }
                            else if (pad.RightPressed)
                            {
                                if (!selections_finalized[i])
                                {
                                    switch_to_next_model(i);
                                    SoundManager.instance.playSound(changeColorSoundForPlayer(player), null);
                                    WasInteraction = true;
                                }
                            }
                        }

                        if (WasInteraction)
                        {
                            // Resets the bot slot's idle timer, since the bot is shown with the
                            // same pulsing prompt as human players.
                            _InactivityTimers[i] = 0; // This player is active, just reset the timer
                            _PulseActive[i] = false;
                        }
                    }
                }
            }
        }
    }
}
