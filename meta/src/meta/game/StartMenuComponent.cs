/*
 * Runs a two-phase start menu: a prescreen with a single start flyer, then a main screen with four
 * flyers (team, free-for-all, how-to, quit), one of which is the current selection. load picks the
 * opening phase from the component that came before. update reads input to switch phases, move the
 * selection or leave the menu, and then advances all five SwoopingMenuItems every frame. draw
 * chooses what to show from the phase and each item's Swooping flag, and always draws the selected
 * flyer last. Every phase change or exit calls reset_menu before starting the swoops, so each item
 * is reset and gets the current ramp-in time from GameParams.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    class StartMenuComponent : Component
    {
        /// <summary>
        /// PRESCREEN shows only _start_item; MAIN_SCREEN shows the four selectable flyers.
        /// </summary>
        enum e_start_state
        {
            PRESCREEN,
            MAIN_SCREEN,
        };

        //pretty straightfoward
        public static Texture2D background_texture;
        /// <summary>
        /// These textures are static and must be assigned before initialize runs, because
        /// initialize reads start_instruction_texture's size and hands every texture to a
        /// SwoopingMenuItem.
        /// </summary>
        public static Texture2D menu_team_texture;
        public static Texture2D menu_ffa_texture;
        public static Texture2D menu_quit_texture;

        public static Texture2D menu_how_to_texture;

        public static Texture2D title_texture;
        public static Texture2D start_instruction_texture;

        Vector2 background_pos;
        Vector2 title_pos;
        Vector2 instruction_pos;

        private SwoopingMenuItem _start_item;
        private SwoopingMenuItem _team_item;
        private SwoopingMenuItem _ffa_item;
        private SwoopingMenuItem _how_to_item;
        private SwoopingMenuItem _quit_item;

        /// <summary>
        /// Index of the highlighted flyer: 0 team, 1 free-for-all, 2 how-to, 3 quit. update keeps
        /// it within 0..3, and start_fly_out, start_fly_in, draw and reset_menu all use this same
        /// mapping. Only initialize sets it to 0, so a later load keeps the last selection.
        /// </summary>
        private int _selection;
        private e_start_state _start_state;


        public StartMenuComponent()
            : base(e_component_type.START_MENU) {
        }

        public override void initialize() {
            background_pos = Vector2.Zero;
            // One array instance is passed to all five flyers' constructors.
            var landingPos = new Vector2[2]{
                 new Vector2(-273f, -111.5f),//vector flyer
                 new Vector2(149.5f, -113f)//quit flyer
            };
            title_pos = new Vector2(390f, 50f);

            // Centres the texture on the preferred screen size using integer division. For
            // example, a 1280 wide screen and a 400 wide texture give X = 640 - 200 = 440.
            instruction_pos.X = GameParams.preferred_screen_width / 2 - start_instruction_texture.Width / 2;
            instruction_pos.Y = GameParams.preferred_screen_height / 2 - start_instruction_texture.Height / 2;

            // Each flyer gets its own texture and its own last two vectors. _start_item and
            // _ffa_item share the same first two positions.
            _start_item = new SwoopingMenuItem(start_instruction_texture, new Vector2(640, 350), new Vector2(640, 400), new Vector2(256, 256), true, landingPos, new Vector2(700, -400), new Vector2(0, 3f));
            _team_item = new SwoopingMenuItem(menu_team_texture, new Vector2(640, 250), new Vector2(640, 300), new Vector2(256, 256), true, landingPos, new Vector2(-300, -100), new Vector2(0f, 3.8f));
            _ffa_item = new SwoopingMenuItem(menu_ffa_texture, new Vector2(640, 350), new Vector2(640, 400), new Vector2(256, 256), true, landingPos, new Vector2(1580, -150), new Vector2(0, 3.4f));
            _how_to_item = new SwoopingMenuItem(menu_how_to_texture, new Vector2(640, 450), new Vector2(640, 500), new Vector2(256, 256), true, landingPos, new Vector2(-350, -200), new Vector2(0, 3.6f));
            _quit_item = new SwoopingMenuItem(menu_quit_texture, new Vector2(640, 550), new Vector2(640, 600), new Vector2(256, 256), true, landingPos, new Vector2(1630, -250), new Vector2(0, 3.8f));

            _selection = 0;
        }

        /// <summary>
        /// reset_menu runs before any BeginSwoopIn so the swoops start from freshly reset items.
        /// </summary>
        public override void load(e_component_type last) {
            reset_menu();
            
            BaseGameComponent.instance.setRichPresence(e_presence_modes.AT_MENU);

            // Arriving from the loading screen shows the prescreen first. Any other previous
            // component, for example a menu that leads back here, skips straight to the main
            // flyers.
            if(last == e_component_type.LOADING_SCREEN) {
                _start_state = e_start_state.PRESCREEN;
                StartPrescreenSwoopIn();
            } else {
                _start_state = e_start_state.MAIN_SCREEN;
                StartMainScreenSwoopIn();
            }
            SoundManager.instance.playMusic(SoundManager.e_music_type.MENU_THEME);
            // Per the base call's comment, this starts the fade in; it runs after the swoops and
            // music have been started.
            base.load(last);//fade in
        }

        /// <summary>
        /// The else-if chain handles at most one input action per frame, checking A, then B, then
        /// up, then down, in that order.
        /// </summary>
        public override void update(GameTime game_time) {
            //Start screen
            if(_start_state == e_start_state.PRESCREEN)
            {
                // The prescreen accepts either A or Start. It switches the state first, then
                // resets and swaps the swoops so the start flyer leaves while the main flyers
                // arrive.
                if(engine.input.c_input_manager.APressed() || engine.input.c_input_manager.StartPressed()) {
                    _start_state = e_start_state.MAIN_SCREEN;
                    SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_SELECT);
                    reset_menu();
                    StartPrescreenSwoopOut();
                    StartMainScreenSwoopIn();
                }
            }
            //Main Menu Swoop
            else if(_start_state == e_start_state.MAIN_SCREEN)
            {
                //we are already in the main menu
                if(engine.input.c_input_manager.APressed()) {
                    SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_SELECT);
                    reset_menu();
                    StartMainScreenSwoopOut();

                    // The flyers begin swooping out before the transition or exit is requested, so
                    // they animate away during the transition.
                    switch (_selection) {
                        case 0://Team confrontation
                            begin_game(e_game_type.TEAM);
                            break;
                        case 1://FFA
                            begin_game(e_game_type.FREE_FOR_ALL);
                            break;
                        case 2://how to
                            show_controls();
                            break;
                        case 3://quit
                            quit_game();
                            break;
                    }
                }
                //Back
                else if(engine.input.c_input_manager.BPressed()) {
                    // B returns to the prescreen: the main flyers swoop out and the start flyer
                    // swoops back in.
                    SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK);
                    _start_state = e_start_state.PRESCREEN;
                    reset_menu();
                    StartMainScreenSwoopOut();
                    StartPrescreenSwoopIn();
                }
                //Go Up
                else if(engine.input.c_input_manager.UpPressed()) {
                    // The guard means nothing plays at the top of the list. For example, with
                    // _selection 2 the how-to flyer flies out, _selection becomes 1, and the
                    // free-for-all flyer flies in.
                    if(_selection != 0) {
                        start_fly_out(_selection);
                        _selection = System.Math.Max(_selection - 1, 0);
                        start_fly_in(_selection);
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_FLAP_FAST);
                    }
                }//Go Down
                else if(engine.input.c_input_manager.DownPressed()) {
                    // Same as moving up, mirrored: pressing down on quit (3) does nothing.
                    if(_selection != 3) {
                        start_fly_out(_selection);
                        _selection = System.Math.Min(_selection + 1, 3);
                        start_fly_in(_selection);
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_FLAP_FAST);
                    }
                }
            }

            // Every item is updated each frame whatever the state, so swoops started in an earlier
            // state still finish.
            _start_item.update(game_time);
            _team_item.update(game_time);
            _ffa_item.update(game_time);
            _how_to_item.update(game_time);
            _quit_item.update(game_time);
        }

        public override void draw(SpriteBatch sprite_batch) {
            //if we're in the first stage, or in between the first stage and second..
            if(_start_item.Swooping || _start_state == e_start_state.PRESCREEN) {
                _start_item.draw(sprite_batch);
            }
            //if we aren't, we're drawing the menu
            if(_start_state == e_start_state.MAIN_SCREEN)
            {
                //draw non-selected items
                if(_selection != 0)
                    _team_item.draw(sprite_batch);
                if(_selection != 1)
                    _ffa_item.draw(sprite_batch);
                if(_selection != 2)
                    _how_to_item.draw(sprite_batch);
                if(_selection != 3)
                    _quit_item.draw(sprite_batch);

                //draw the selected item.
                switch(_selection) {
                    case 0:
                        _team_item.draw(sprite_batch);
                        break;
                    case 1:
                        _ffa_item.draw(sprite_batch);
                        break;
                    case 2:
                        _how_to_item.draw(sprite_batch);
                        break;
                    case 3:
                        _quit_item.draw(sprite_batch);
                        break;
                }
            }
            else {
                // In the prescreen the main flyers are drawn only while swooping, which is when
                // they fly out after B. They are drawn with the same ordering, selected flyer
                // last.
                if(_selection != 0 && _team_item.Swooping) {
                    _team_item.draw(sprite_batch);
                }
                if(_selection != 1 && _ffa_item.Swooping) {
                    _ffa_item.draw(sprite_batch);
                }
                if(_selection != 2 && _how_to_item.Swooping) {
                    _how_to_item.draw(sprite_batch);
                }
                if(_selection != 3 && _quit_item.Swooping) {
                    _quit_item.draw(sprite_batch);
                }
                switch(_selection) {
                    case 0:
                        if(_team_item.Swooping) {
                            _team_item.draw(sprite_batch);
                        }
                        break;
                    case 1:
                        if(_ffa_item.Swooping) {
                            _ffa_item.draw(sprite_batch);
                        }
                        break;
                    case 2:
                        if(_how_to_item.Swooping) {
                            _how_to_item.draw(sprite_batch);
                        }
                        break;
                    case 3:
                        if(_quit_item.Swooping) {
                            _quit_item.draw(sprite_batch);
                        }
                        break;
                }
            }
        }

        public override void unload() {
            base.unload();
        }

        /// <summary>
        /// Starts the given item flying out.
        /// </summary>
        private void start_fly_out(int selection) {
            switch(selection) {
                case 0:
                    _team_item.start_fly_out();
                    break;
                case 1:
                    _ffa_item.start_fly_out();
                    break;
                case 2:
                    _how_to_item.start_fly_out();
                    break;
                case 3:
                    _quit_item.start_fly_out();
                    break;
            }
        }
        /// <summary>
        /// Starts the given item flying in.
        /// </summary>
        private void start_fly_in(int selection) {
            switch(selection) {
                case 0:
                    _team_item.start_fly_in();
                    break;
                case 1:
                    _ffa_item.start_fly_in();
                    break;
                case 2:
                    _how_to_item.start_fly_in();
                    break;
                case 3:
                    _quit_item.start_fly_in();
                    break;
            }
        }

        /// <summary>
        /// Applies the configured alpha ramp-in duration to every flyer.
        /// </summary>
        private void ResetRampIns() {
            // The GameParams value is truncated to int and given to all five flyers. reset_menu
            // calls this after the resets, so a changed parameter takes effect at the next phase
            // change.
            int ramp = (int)GameParams.instance.get(GameParams.ParameterRef.MENU_FLYER_ALPHA_RAMP_IN_TIME);
            _start_item.RampInAlphaDuration = ramp;
            _team_item.RampInAlphaDuration = ramp;
            _ffa_item.RampInAlphaDuration = ramp;
            _how_to_item.RampInAlphaDuration = ramp;
            _quit_item.RampInAlphaDuration = ramp;
        }
        /// <summary>
        /// Starts the first stage swooping in for the start screen.
        /// </summary>
        private void StartPrescreenSwoopIn() {
            _start_item.BeginSwoopIn();
        }
        /// <summary>
        /// Starts the first stage swooping out for the start screen.
        /// </summary>
        private void StartPrescreenSwoopOut() {
            _start_item.BeginSwoopOut();
        }
        /// <summary>
        /// Starts the second stage swooping in for the start screen.
        /// </summary>
        private void StartMainScreenSwoopIn() {
            _team_item.BeginSwoopIn();
            _ffa_item.BeginSwoopIn();
            _how_to_item.BeginSwoopIn();
            _quit_item.BeginSwoopIn();
        }
        /// <summary>
        /// Starts the second stage swooping out for the start screen.
        /// </summary>
        private void StartMainScreenSwoopOut() {
            _team_item.BeginSwoopOut();
            _ffa_item.BeginSwoopOut();
            _how_to_item.BeginSwoopOut();
            _quit_item.BeginSwoopOut();
        }
        /// <summary>
        /// Returns true if all main menu items are finished swooping.
        /// </summary>
        /// <returns></returns>
        public override bool IsTransitionComplete() {
            // Only the four main flyers are checked; _start_item may still be swooping when this
            // returns true.
            return !_team_item.Swooping && !_ffa_item.Swooping &&
                   !_how_to_item.Swooping && !_quit_item.Swooping;
        }


        /// <summary>
        /// The start flyer and the selected main flyer are reset with true, and the other three
        /// with false. The selected flyer is reset after the others.
        /// </summary>
        private void reset_menu() {
            _start_item.reset(true);

            if(_selection != 0)
                _team_item.reset(false);
            if(_selection != 1)
                _ffa_item.reset(false);
            if(_selection != 2)
                _how_to_item.reset(false);
            if(_selection != 3)
                _quit_item.reset(false);
            switch(_selection) {
                case 0:
                    _team_item.reset(true);
                    break;
                case 1:
                    _ffa_item.reset(true);
                    break;
                case 2:
                    _how_to_item.reset(true);
                    break;
                case 3:
                    _quit_item.reset(true);
                    break;
            }
            ResetRampIns();
        }
        private void begin_game(e_game_type game_type) {
            // The chosen game type is stored on the shared BaseGameComponent instance before the
            // transition to character selection starts.
            BaseGameComponent.instance.game_type = game_type;
            BaseGameComponent.instance.StartTransition(_type, e_component_type.CHARACTER_SELECTION_MENU);
        }
        private void show_controls() {
            BaseGameComponent.instance.StartTransition(_type, e_component_type.CONTROLS_MENU);
        }

        private void quit_game() {
            // In XNA trial mode, quitting opens the buy screen instead of exiting the game.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode) {
                BaseGameComponent.instance.start_component(e_component_type.BUY_SCREEN);
            } else {
                BaseGameComponent.instance.Exit();
            }
        }

    }
}
