/*
 * Runs the whole game as an XNA Game. It owns one instance of each screen component, loads the
 * shared textures into static fields of those classes, and routes each frame's update and draw to
 * whichever component is current. The constructor builds the components and publishes itself
 * through the static instance. LoadContent loads assets, allocates the fixed game object array and
 * per-player AI logic, initializes every component, and then starts the loading screen. Screens
 * change through start_component, which unloads the running component and hands the previous
 * component's type to the new one's load; StartTransition goes through the transition component
 * first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using engine.input;
using engine.net;
using AI;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace meta.game
{
    //The main framework for the game, handles the update and draw calls to every under-liyng
    //component, and various resources that are key to the UI
    public class BaseGameComponent : Game
    {
        /// <summary>
        /// One shared generator for the whole program; LoadContent also draws from it to give each
        /// player's throw timer a different starting value.
        /// </summary>
        public static Random rand = new Random();
        /// <summary>
        /// Stays null until LoadContent loads it, so anything drawing text before then has no font;
        /// Draw passes it to the parameter overlay every frame.
        /// </summary>
        public static SpriteFont font = null;

        /// <summary>
        /// Created in the constructor, because XNA needs the device manager to exist before
        /// Initialize runs; it also carries the preferred back buffer size.
        /// </summary>
        private GraphicsDeviceManager graphics;
        private SpriteBatch sprite_batch;
        /// <summary>
        /// Static so any class can draw solid or line primitives without a reference to the game;
        /// both are assigned in LoadContent.
        /// </summary>
        public static Texture2D pixel;
        public static Texture2D line;

        private GameParams _game_params;
        /// <summary>
        /// Remembers whether the window was active on the previous Update, so the auto-pause in
        /// Update happens once when focus is lost, not on every inactive frame.
        /// </summary>
        private bool _game_active = false;
        /// <summary>
        /// Indexed first by player (0 to 3) and then by logic kind: slot 0 is movement, slot 1 is
        /// throw and catch. Built in LoadContent and handed out by GetAILogic.
        /// </summary>
        private AILogic[][] _Logics;

        /// <summary>
        /// Fixed layout: indices 0 to 3 hold the Dude for each player, 4 to 7 the matching
        /// DeadDude, and 8 onward the balls placed by set_ball_count.
        /// </summary>
        private GameObject[] _game_objects;

        //Game components
        private LoadingScreenComponent  loading_screen_component;
        /// <summary>
        /// Every component is created once in the constructor and reused. Switching screens only
        /// changes which one _current_component points to.
        /// </summary>
        private StartMenuComponent      start_menu_component;
        private LevelSelectionMenuComponent level_selection_menu_component;
        private CharacterSelectionMenuComponent character_selection_menu_component;
        /// <summary>
        /// Public, unlike the other components, so outside code can reach the controls menu
        /// directly.
        /// </summary>
        public ControlsMenuComponent controls_menu_component;
        private MainGameComponent       main_game_component;
        private TransitionComponent     transition_component;
        private BuyScreenComponent      buy_screen_component;
        /// <summary>
        /// Must never be null: Update, Draw and start_component all dereference it without
        /// checking. It starts as the loading screen.
        /// </summary>
        private Component               _current_component;

        /// <summary>
        /// Set in the constructor so static code can reach the running game. It is null until the
        /// game object is constructed.
        /// </summary>
        public static BaseGameComponent instance = null;

        /// <summary>
        /// Gets the game's default parameters.
        /// </summary>
        /// <value>
        /// The game parameters.
        /// </value>
        public GameParams game_params    { get { return _game_params; } }
        /// <summary>
        /// Read-only view of _active_players, which starts at 4; nothing in this class changes it.
        /// </summary>
        public int active_players   { get { return _active_players; } }
        
        /// <summary>
        /// Starts as e_game_type.INVALID and stays that way until some caller sets it.
        /// </summary>
        public e_game_type  game_type         { get { return _game_type; } set { _game_type = value; } }

        /// <summary>
        /// Update uses its NavMeshManager every frame while the main game is current, so it must be
        /// set before the main game component becomes current.
        /// </summary>
        public Stage selected_stage { get; set; }
        public GameObject[] game_objects { get { return _game_objects; } }

        /// <summary>
        /// Outer index is the realm: 0 heaven, 1 earth, 2 hell. The inner arrays are sized by the
        /// stage count constants and filled in LoadContent.
        /// </summary>
        public Texture2D[][] stage_thumbnails { get { return _stage_thumbnails; } }

        private int                     _active_players= 4;
        private e_game_type             _game_type = e_game_type.INVALID;
        /// <summary>
        /// Only the three outer slots exist here. The inner arrays are allocated in LoadContent, so
        /// reading a thumbnail before then throws a NullReferenceException.
        /// </summary>
        private Texture2D[][]           _stage_thumbnails = new Texture2D[3][] ;

        // we will want to reuse components, I think, so there won't have to be new memory forever
        public Component current_component { get { return _current_component; } }

        // allocate all the objects we need here
        public BaseGameComponent ()
        {
            // The back buffer size must be set before the device is created at initialization,
            // which is why it is assigned in the constructor.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = GameParams.preferred_screen_width;
            graphics.PreferredBackBufferHeight = GameParams.preferred_screen_height;

            // Published before the components are constructed, so a component constructor that
            // reads BaseGameComponent.instance gets this game rather than null.
            instance = this;

            // Components are only constructed here; their initialize methods run later, at the end
            // of LoadContent, after all static textures are assigned.
            loading_screen_component        = new LoadingScreenComponent();
            start_menu_component            = new StartMenuComponent();
            level_selection_menu_component  = new LevelSelectionMenuComponent();
            character_selection_menu_component = new CharacterSelectionMenuComponent();
            controls_menu_component         = new ControlsMenuComponent();
            main_game_component             = new MainGameComponent();
            transition_component            = new TransitionComponent();
            buy_screen_component = new BuyScreenComponent();
            // Pointing at the loading screen from the start gives start_component a non-null
            // current component on its first call. That call then passes LOADING_SCREEN as the
            // previous type to the loading screen's own load.
            _current_component              = loading_screen_component;

            // Gamer services must be registered for Gamer.SignedInGamers in setRichPresence and
            // for the network session events hooked up in LoadContent.
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// In XNA, base.Initialize calls LoadContent. So all assets, components and the first
        /// start_component call are finished before the stage loader is initialized and before
        /// _game_active is set.
        /// </summary>
        protected override void Initialize()
        {
            // The stage loader is given the content service provider only after this returns, so
            // LoadContent itself cannot rely on loaded stages.
            base.Initialize();

            // load levels
            StageLoader.instance.initialize(Content.ServiceProvider);

            // identify that the game is currently active
            _game_active = true;
        }

        /// <summary>
        /// Loads game assets.
        /// </summary>
        protected override void LoadContent()
        {
            // initialize stuff
            sprite_batch = new SpriteBatch(GraphicsDevice);
            // Loaded first because Draw passes it to the parameter overlay every frame once
            // drawing begins.
            font = Content.Load<SpriteFont>("SpriteFont1");

            // initalize the input manager
            c_input_manager.initialize();

            // sound manager loads its own file, which is nice.
            SoundManager.initialize("Content\\Sound\\flyball.xgs", "Content\\Sound\\Wave Bank.xwb", "Content\\Sound\\SFX Bank.xsb", "Content\\Sound\\Music Bank.xsb");

            // Shared one-texel and line textures, published through the static pixel and line
            // fields for primitive drawing.
            pixel = Content.Load<Texture2D>("pixel");
            line = Content.Load<Texture2D>("line");

            // preload various assets in the main game scene
            // ball tex loads
            Ball.tex_normalV[0] = Content.Load<Texture2D>("ball_normal");
            // Four ball skins are loaded into tex_normalV; index 0 also becomes the default
            // tex_normal on the next line.
            Ball.tex_normalV[1] = Content.Load<Texture2D>("ball_normal_v1");
            Ball.tex_normalV[2] = Content.Load<Texture2D>("ball_normal_v2");
            Ball.tex_normalV[3] = Content.Load<Texture2D>("ball_normal_v3");
            // tex_normal starts as the same texture object as variant 0; Ball may swap it for
            // another variant later.
            Ball.tex_normal = Ball.tex_normalV[0];
            Ball.tex_deadly = Content.Load<Texture2D>("ball_deadly");
            Ball.tex_sodeadly = Content.Load<Texture2D>("ball_sodeadly");
            // Four skins per side, one per player, so the outer index of angel_tex and devil_tex
            // is the player's skin index.
            string[] angel_names = { "dude_angel", "dude_angel2", "dude_angel3" , "dude_angel4"};
            string[] devil_names = { "dude_devil", "dude_devil2", "dude_devil3", "dude_devil4"};
            // The order here fixes the second index of every Dude texture array. For example,
            // index 0 is the normal pose and index 2 is the deadly pose, so callers must index by
            // this order.
            string[] extentions = {"_normal", "_hit", "_deadly", "_win", "_jumpup", "_falldown", "_falldown2", "_falldown3", "_catch", "_wiff"};
            // Builds a jagged array of 4 skins by 10 poses. Each asset name is the skin name
            // followed by the pose suffix, for example dude_angel2 plus _hit gives
            // dude_angel2_hit.
            Dude.angel_tex = new Texture2D[angel_names.Length][];
            for (int angel = 0; angel < angel_names.Length; angel++)
            {
                Dude.angel_tex[angel] = new Texture2D[extentions.Length];
                for (int ext = 0; ext < extentions.Length; ext++)
                {
                    // The deadly pose is the one exception: every angel skin loads it from the
                    // first name, so all four share dude_angel_deadly.
                    if (extentions[ext] == "_deadly")
                    {
                        Dude.angel_tex[angel][ext] = Content.Load<Texture2D>(angel_names[0] + extentions[ext]);
                    } 
                    else
                    {
                        // Every pose other than deadly is loaded per skin, for example skin 3 with
                        // _catch loads dude_angel4_catch.
                        Dude.angel_tex[angel][ext] = Content.Load<Texture2D>(angel_names[angel] + extentions[ext]);
                    }
                }
            }
            // Same 4 by 10 layout as the angel textures, using the same suffix order.
            Dude.devil_tex = new Texture2D[devil_names.Length][];
            for (int devil = 0; devil < devil_names.Length; devil++)
            {
                Dude.devil_tex[devil] = new Texture2D[extentions.Length];
                for (int ext = 0; ext < extentions.Length; ext++)
                {


                    // As with angels, all devil skins share dude_devil_deadly for the deadly pose.
                    if (extentions[ext] == "_deadly")
                    {
                        Dude.devil_tex[devil][ext] = Content.Load<Texture2D>(devil_names[0] + extentions[ext]);
                    }
                    else
                    {
                        Dude.devil_tex[devil][ext] = Content.Load<Texture2D>(devil_names[devil] + extentions[ext]);
                    }
                }
            }
            // A single dead texture per side, shared by every DeadDude whatever skin its player
            // uses.
            DeadDude.dead_angel_tex = Content.Load<Texture2D>("dude_angel_dead");
            DeadDude.dead_devil_tex = Content.Load<Texture2D>("dude_devil_dead");

            // One background per realm, matching the three realms used by the thumbnail arrays
            // below.
            Stage.heaven_background = Content.Load<Texture2D>("background_heaven");
            Stage.earth_background = Content.Load<Texture2D>("background_earth");
            Stage.hell_background = Content.Load<Texture2D>("background_hell");

            // Shown by the loading screen, which is the first component started at the end of this
            // method.
            LoadingScreenComponent.loading_texture   = Content.Load<Texture2D>("kindling_splashscreen");
            StartMenuComponent.background_texture    = Content.Load<Texture2D>("Menu_Background");
            StartMenuComponent.menu_ffa_texture      = Content.Load<Texture2D>("Menu_Main_Free");
            StartMenuComponent.menu_team_texture     = Content.Load<Texture2D>("Menu_Main_Team");
            StartMenuComponent.menu_how_to_texture   = Content.Load<Texture2D>("Menu_Main_Howtoplay");
            StartMenuComponent.menu_quit_texture     = Content.Load<Texture2D>("Menu_Main_Quit");
            StartMenuComponent.title_texture         = Content.Load<Texture2D>("Menu_Background_title");
            StartMenuComponent.start_instruction_texture = Content.Load<Texture2D>("Menu_Background_start");
            // The menus reuse the start menu background as the same texture object rather than
            // loading it again. Draw also paints that texture behind every non-game screen.
            CharacterSelectionMenuComponent.background_texture    = StartMenuComponent.background_texture;
            CharacterSelectionMenuComponent.team_banner_texture   = Content.Load<Texture2D>("Menu_Char_TeamBanner");
            CharacterSelectionMenuComponent.team_controls_texture = Content.Load<Texture2D>("Menu_Char_TeamBanner_Controls");
            CharacterSelectionMenuComponent.free_banner_texture   = Content.Load<Texture2D>("Menu_Char_FreeBanner");
            CharacterSelectionMenuComponent.free_controls_texture = Content.Load<Texture2D>("Menu_Char_FreeBanner_Controls");
            CharacterSelectionMenuComponent.bot_banner_texture    = Content.Load<Texture2D>("Menu_BotBanner");
            CharacterSelectionMenuComponent._press_a_texture      = Content.Load<Texture2D>("Menu_Char_PressAToJoin");
            CharacterSelectionMenuComponent._press_x_texture      = Content.Load<Texture2D>("Menu_Char_PressXToAddABot");
            // Four difficulty labels, indexed 0 for easy up to 3 for the hardest setting.
            CharacterSelectionMenuComponent._difficulty_textures  = new Texture2D[4];
            CharacterSelectionMenuComponent._difficulty_textures[0]  = Content.Load<Texture2D>("Menu_Char_Easy");
            CharacterSelectionMenuComponent._difficulty_textures[1]  = Content.Load<Texture2D>("Menu_Char_Medium");
            CharacterSelectionMenuComponent._difficulty_textures[2]  = Content.Load<Texture2D>("Menu_Char_Hard");
            CharacterSelectionMenuComponent._difficulty_textures[3]  = Content.Load<Texture2D>("Menu_Char_OMG");
            // One array of three per player slot: index 0 is the angel team, 1 the devil team, 2
            // free for all.
            CharacterSelectionMenuComponent.player1_textures      = new Texture2D[3];
            CharacterSelectionMenuComponent.player2_textures      = new Texture2D[3];
            CharacterSelectionMenuComponent.player3_textures      = new Texture2D[3];
            CharacterSelectionMenuComponent.player4_textures      = new Texture2D[3];
            CharacterSelectionMenuComponent.player1_textures[0]  = Content.Load<Texture2D>("Menu_Char_P1_Angels");
            CharacterSelectionMenuComponent.player1_textures[1]  = Content.Load<Texture2D>("Menu_Char_P1_Devils");
            CharacterSelectionMenuComponent.player1_textures[2]  = Content.Load<Texture2D>("Menu_Char_P1_Free");
            CharacterSelectionMenuComponent.player2_textures[0]  = Content.Load<Texture2D>("Menu_Char_P2_Angels");
            CharacterSelectionMenuComponent.player2_textures[1]  = Content.Load<Texture2D>("Menu_Char_P2_Devils");
            CharacterSelectionMenuComponent.player2_textures[2]  = Content.Load<Texture2D>("Menu_Char_P2_Free");
            CharacterSelectionMenuComponent.player3_textures[0]  = Content.Load<Texture2D>("Menu_Char_P3_Angels");
            CharacterSelectionMenuComponent.player3_textures[1]  = Content.Load<Texture2D>("Menu_Char_P3_Devils");
            CharacterSelectionMenuComponent.player3_textures[2]  = Content.Load<Texture2D>("Menu_Char_P3_Free");
            CharacterSelectionMenuComponent.player4_textures[0]  = Content.Load<Texture2D>("Menu_Char_P4_Angels");
            CharacterSelectionMenuComponent.player4_textures[1]  = Content.Load<Texture2D>("Menu_Char_P4_Devils");
            CharacterSelectionMenuComponent.player4_textures[2]  = Content.Load<Texture2D>("Menu_Char_P4_Free");
            CharacterSelectionMenuComponent.pulse_a_texture      = Content.Load<Texture2D>("Menu_Char_PressA");
            CharacterSelectionMenuComponent.pulse_start_texture  = Content.Load<Texture2D>("Menu_Char_PressStart");
            // The selection glows reuse the deadly dude textures loaded above rather than separate
            // assets.
            CharacterSelectionMenuComponent.player_angel_glow    = Content.Load<Texture2D>("dude_angel_deadly");
            CharacterSelectionMenuComponent.player_devil_glow    = Content.Load<Texture2D>("dude_devil_deadly");
            CharacterSelectionMenuComponent.player_ai_glow       = Content.Load<Texture2D>("dude_gear");
            LevelSelectionMenuComponent.background_texture        = StartMenuComponent.background_texture;
            LevelSelectionMenuComponent.controls_texture          = Content.Load<Texture2D>("Menu_LevelSelect_Controls");
            LevelSelectionMenuComponent.banner_texture            = Content.Load<Texture2D>("Menu_LevelSelect");
            // The locked stage picture and the lock icon are separate textures, so the level menu
            // can draw them independently.
            LevelSelectionMenuComponent.locked_texture            = Content.Load<Texture2D>("sell_scroll");
            LevelSelectionMenuComponent.lock_texture              = Content.Load<Texture2D>("lock");
            ControlsMenuComponent.background_texture              = StartMenuComponent.background_texture;

            // Ten how-to-play frames: index 0 is the controller page, and 1 to 9 are the numbered
            // pages.
            ControlsMenuComponent.how_to_frames = new Texture2D[10];
            ControlsMenuComponent.how_to_frames[0] = Content.Load<Texture2D>("Menu_How_Controller");
            ControlsMenuComponent.how_to_frames[1] = Content.Load<Texture2D>("Menu_How_P1");
            ControlsMenuComponent.how_to_frames[2] = Content.Load<Texture2D>("Menu_How_P2");
            ControlsMenuComponent.how_to_frames[3] = Content.Load<Texture2D>("Menu_How_P3");
            ControlsMenuComponent.how_to_frames[4] = Content.Load<Texture2D>("Menu_How_P4");
            ControlsMenuComponent.how_to_frames[5] = Content.Load<Texture2D>("Menu_How_P5");
            ControlsMenuComponent.how_to_frames[6] = Content.Load<Texture2D>("Menu_How_P6");
            ControlsMenuComponent.how_to_frames[7] = Content.Load<Texture2D>("Menu_How_P7");
            ControlsMenuComponent.how_to_frames[8] = Content.Load<Texture2D>("Menu_How_P8");
            ControlsMenuComponent.how_to_frames[9] = Content.Load<Texture2D>("Menu_How_P9");

            ControlsMenuComponent.next_glow = Content.Load<Texture2D>("Menu_How_blinky");

            // Four wing frames, stored in order so FlyingMenuItem can step through them by index.
            FlyingMenuItem.wing_frames = new Texture2D[4];
            FlyingMenuItem.wing_frames[0] = Content.Load<Texture2D>("menu_wing_frame1");
            FlyingMenuItem.wing_frames[1] = Content.Load<Texture2D>("menu_wing_frame2");
            FlyingMenuItem.wing_frames[2] = Content.Load<Texture2D>("menu_wing_frame3");
            FlyingMenuItem.wing_frames[3] = Content.Load<Texture2D>("menu_wing_frame4");
            
            // Each win banner is loaded separately: two team banners and one per player for free
            // for all.
            MainGameComponent.start_banner         = Content.Load<Texture2D>("banner_battle");
            MainGameComponent.angels_win_banner    = Content.Load<Texture2D>("banner_angelswin");
            MainGameComponent.devils_win_banner    = Content.Load<Texture2D>("banner_devilswin");
            MainGameComponent.player_1_wins_banner = Content.Load<Texture2D>("banner_player1wins");
            MainGameComponent.player_2_wins_banner = Content.Load<Texture2D>("banner_player2wins");
            MainGameComponent.player_3_wins_banner = Content.Load<Texture2D>("banner_player3wins");
            MainGameComponent.player_4_wins_banner = Content.Load<Texture2D>("banner_player4wins");
            // Two scoreboard banners: index 0 for angels, 1 for devils.
            MainGameComponent.score_banners  = new Texture2D[2];
            MainGameComponent.score_banners[0]    = Content.Load<Texture2D>("banner_scoreboard_angels");
            MainGameComponent.score_banners[1]    = Content.Load<Texture2D>("banner_scoreboard_devils");
            MainGameComponent.sudden_death_banner = Content.Load<Texture2D>("banner_suddendeath");
            // One name scroll per player slot; the loop builds dude_name_P1 through dude_name_P4.
            MainGameComponent.player_scrolls = new Texture2D[4];
            for (int i = 0; i < 4; ++i)
            {
                // Adding 1 turns the zero-based slot into the one-based number in the asset name,
                // for example slot 0 loads dude_name_P1.
                MainGameComponent.player_scrolls[i] = Content.Load<Texture2D>("dude_name_P" + (i+1));
            }
            // The pause menu reuses the start menu's how-to texture for its controls entry, so
            // both screens show the same image.
            MainGameComponent.pause_resume = Content.Load<Texture2D>("Menu_Pause_Battle");
            MainGameComponent.pause_controls = StartMenuComponent.menu_how_to_texture;
            MainGameComponent.pause_quit = Content.Load<Texture2D>("Menu_Pause_Quit");
            MainGameComponent.texture_god_background = Content.Load<Texture2D>("background_heaven_endgame");
            MainGameComponent.texture_satan_background = Content.Load<Texture2D>("background_hell_endgame");
            // Each end-game face has two frames: index 0 is the bored face, 1 is the hurt face.
            MainGameComponent.texture_god_frames = new Texture2D[2];
            MainGameComponent.texture_god_frames[0] = Content.Load<Texture2D>("endgame_godface_bored");
            MainGameComponent.texture_god_frames[1] = Content.Load<Texture2D>("endgame_godface_ow");
            MainGameComponent.texture_satan_frames = new Texture2D[2];
            MainGameComponent.texture_satan_frames[0] = Content.Load<Texture2D>("endgame_satanface_bored");
            MainGameComponent.texture_satan_frames[1] = Content.Load<Texture2D>("endgame_satanface_ow");
            MainGameComponent.texture_god = Content.Load<Texture2D>("endgame_god");
            MainGameComponent.texture_satan = Content.Load<Texture2D>("endgame_satan");
            MainGameComponent.texture_angel = Content.Load<Texture2D>("endgame_angel");
            MainGameComponent.texture_devil = Content.Load<Texture2D>("endgame_devil");
            MainGameComponent.texture_ball = Content.Load<Texture2D>("endgame_ball");
            MainGameComponent.texture_angryglow = Content.Load<Texture2D>("endgame_angryglow");
            MainGameComponent.texture_cloud = Content.Load<Texture2D>("ball_cloudpuff");
            // Texture for the lost controller screen, loaded here with the other main game assets.
            MainGameComponent.texture_lost_controller = Content.Load<Texture2D>("lost_controller_screen");
            BuyScreenComponent.texture = Content.Load<Texture2D>("buy_screen");

            // The cloud puff is loaded once above and shared by reference with the particle class.
            CloudParticle.cloud_texture = MainGameComponent.texture_cloud;
            FloatyDoodad.heaven_cloud_texture = Content.Load<Texture2D>("backgrounds_heavencloud");
            FloatyDoodad.hell_cloud_texture = Content.Load<Texture2D>("backgrounds_hellcloud");

            // Each shaking decoration has two frames, for flames and for leaves.
            ShakyDoodad.texture_flame = new Texture2D[2];
            ShakyDoodad.texture_flame[0] = Content.Load<Texture2D>("backgrounds_flame1");
            ShakyDoodad.texture_flame[1] = Content.Load<Texture2D>("backgrounds_flame2");
            ShakyDoodad.texture_leaf = new Texture2D[2];
            ShakyDoodad.texture_leaf[0] = Content.Load<Texture2D>("backgrounds_leafy1");
            ShakyDoodad.texture_leaf[1] = Content.Load<Texture2D>("backgrounds_leafy2");

            // Ten digit textures in order, so score_numbers[d] is the image for digit d.
            MainGameComponent.score_numbers = new List<Texture2D>(10);
            for ( int i = 0; i < 10; ++i )
            {
                // Hex formatting of 0 to 9 gives the same single digit as decimal, so the names
                // run number_0 to number_9.
                String number_tex = String.Format("number_{0:X}",i);
                MainGameComponent.score_numbers.Add(Content.Load<Texture2D>(number_tex));
            }

            // initialize important game-related objects
            _game_params   = GameParams.instance;
            // Parameters must be initialized here, because the next two statements read BALL_COUNT
            // from them.
            _game_params.initialize();

            // Four dudes plus four dead dudes plus one slot per ball. For example, a BALL_COUNT of
            // 3 gives a length of 11, with balls at indices 8, 9 and 10.
            _game_objects = new GameObject[(4+4) + (int) GameParams.instance.get( GameParams.ParameterRef.BALL_COUNT )];

            // Fills the ball slots right after allocation, so the array never has empty ball slots
            // once LoadContent finishes.
            set_ball_count( (int) GameParams.instance.get( GameParams.ParameterRef.BALL_COUNT ) );

            // temp, use ids to identify dudes
            for( int i = 0; i < 4; ++i)
            {
                // Maps loop index 0 to 3 onto PlayerIndex One to Four. The default case cannot
                // occur because the loop never leaves that range.
                PlayerIndex index = PlayerIndex.One;

                switch(i)
                {
                    case 0: index = PlayerIndex.One; break;
                    case 1: index = PlayerIndex.Two; break;
                    case 2: index = PlayerIndex.Three; break;
                    case 3: index = PlayerIndex.Four; break;
                    default: break;
                }
                // optimization over globals, but does involve two possibly large arrays.
                _game_objects[i]      = new Dude( index );
                // Each DeadDude sits exactly four slots after its player's Dude, so slot i and
                // slot 4+i belong to the same player.
                _game_objects[(4)+i]  = new DeadDude();
            }

            //
            // load stage thumbnails
            //
            _stage_thumbnails[0] = new Texture2D[HEAVEN_STAGE_COUNT];
            // The inner arrays take their lengths from the stage count constants, so the loads
            // below must fill exactly 6, 8 and 6 slots. Changing a constant without changing the
            // loads leaves null thumbnails or throws.
            _stage_thumbnails[1] = new Texture2D[EARTH_STAGE_COUNT];
            _stage_thumbnails[2] = new Texture2D[HELL_STAGE_COUNT];
            // heaven first
            _stage_thumbnails[0][0] = Content.Load<Texture2D>("level_heaven01_thumbnail");
            _stage_thumbnails[0][1] = Content.Load<Texture2D>("level_heaven02_thumbnail");
            _stage_thumbnails[0][2] = Content.Load<Texture2D>("level_heaven03_thumbnail");
            _stage_thumbnails[0][3] = Content.Load<Texture2D>("level_heaven04_thumbnail");
            _stage_thumbnails[0][4] = Content.Load<Texture2D>("level_heaven05_thumbnail");
            _stage_thumbnails[0][5] = Content.Load<Texture2D>("level_heaven06_thumbnail");
            // earth next
            _stage_thumbnails[1][0] = Content.Load<Texture2D>("level_earth01_thumbnail");
            _stage_thumbnails[1][1] = Content.Load<Texture2D>("level_earth02_thumbnail");
            _stage_thumbnails[1][2] = Content.Load<Texture2D>("level_earth03_thumbnail");
            _stage_thumbnails[1][3] = Content.Load<Texture2D>("level_earth04_thumbnail");
            _stage_thumbnails[1][4] = Content.Load<Texture2D>("level_earth05_thumbnail");
            _stage_thumbnails[1][5] = Content.Load<Texture2D>("level_earth06_thumbnail");
            _stage_thumbnails[1][6] = Content.Load<Texture2D>("level_earth07_thumbnail");
            _stage_thumbnails[1][7] = Content.Load<Texture2D>("level_earth08_thumbnail");
            // hell 
            _stage_thumbnails[2][0] = Content.Load<Texture2D>("level_hell01_thumbnail");
            _stage_thumbnails[2][1] = Content.Load<Texture2D>("level_hell02_thumbnail");
            _stage_thumbnails[2][2] = Content.Load<Texture2D>("level_hell03_thumbnail");
            _stage_thumbnails[2][3] = Content.Load<Texture2D>("level_hell04_thumbnail");
            _stage_thumbnails[2][4] = Content.Load<Texture2D>("level_hell05_thumbnail");
            _stage_thumbnails[2][5] = Content.Load<Texture2D>("level_hell06_thumbnail");


            // initialize network classes
            NetworkManager.initialize();

            // register handlers to network events
            NetworkManager.add_handler_set( new EventHandler<GamerJoinedEventArgs>( character_selection_menu_component.GamerJoined ),
                                            new EventHandler<GamerLeftEventArgs>( character_selection_menu_component.GamerLeft ),
                                            new EventHandler<HostChangedEventArgs>( character_selection_menu_component.HostChanged),
                                            new EventHandler<NetworkSessionEndedEventArgs>( character_selection_menu_component.SessionEnded ) );

            // Both the character selection menu and the main game subscribe to the same four
            // session events: gamer joined, gamer left, host changed and session ended. Each set
            // is registered separately.
            NetworkManager.add_handler_set( new EventHandler<GamerJoinedEventArgs>( main_game_component.GamerJoined ),
                                            new EventHandler<GamerLeftEventArgs>( main_game_component.GamerLeft ),
                                            new EventHandler<HostChangedEventArgs>( main_game_component.HostChanged ),
                                            new EventHandler<NetworkSessionEndedEventArgs>( main_game_component.SessionEnded ) );



            // Components are initialized only after every static texture they might draw has been
            // assigned above.
            loading_screen_component.initialize();
            start_menu_component.initialize();
            level_selection_menu_component.initialize();
            character_selection_menu_component.initialize();
            controls_menu_component.initialize();
            main_game_component.initialize();
            transition_component.initialize();
            buy_screen_component.initialize();

            //Initialize the AI
            int min_timer = (int)GameParams.instance.get(GameParams.ParameterRef.MIN_BASE_THROW_TIME);
            // Each player's throw timer starts from a random value in [min, max), since
            // Random.Next excludes the upper bound. If min equals max every player gets min; if
            // min is greater than max, Next throws an ArgumentOutOfRangeException.
            int max_timer = (int)GameParams.instance.get(GameParams.ParameterRef.MAX_BASE_THROW_TIME);
            // Each player gets a new movement logic and a new throw-catch logic, so AI state is
            // never shared between players.
            _Logics = new AILogic[4][];
            for (int i = 0; i < 4; i++) 
            {
                _Logics[i] = new AILogic[2];
                _Logics[i][0] = new MovementLogic();
                _Logics[i][1] = new ThrowCatchLogic(rand.Next(min_timer, max_timer));
            }


            // start the initial flow consists of component load order
            start_component( e_component_type.LOADING_SCREEN );
        }

        /// <summary>
        /// Releases everything loaded through Content. The static fields above still hold
        /// references to those unloaded textures afterwards.
        /// </summary>
        protected override void UnloadContent()
        {
            Content.Unload();
        }

        /// <summary>
        /// Updates everything we need to update, as well as handling the current component calls of update.
        /// </summary>
        /// <param name="gameTime">Snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // update input regardless
            c_input_manager.update( this, gameTime, Keyboard.GetState() );


            // IsActive is false when the game window lacks focus. In that case neither the current
            // component nor the sound manager is updated, so game time effectively stops for them.
            if( !IsActive ) 
            {
                // game not active
                if( _game_active )
                {
                    // Pauses only on the active-to-inactive change and only during a match, and
                    // then only if the match reports that it can be paused.
                    if(_current_component._type == e_component_type.MAIN_GAME)
                    {
                        MainGameComponent maingame = (MainGameComponent)_current_component;

                        // if the game is pausable, then pause it
                        if( maingame.pausable() )
                        {
                            maingame.pauseGame(true);
                        }
                    }

                    // set game as not active
                    _game_active = false;
                }
            }
            else
            {
                // game active
                if( !_game_active )
                {
                    // Re-arms the focus-loss check. Regaining focus does not unpause anything; a
                    // paused match stays paused.
                    _game_active = true;
                }

                // Compares by reference with the single main game instance, so the navigation mesh
                // updates only while a match is current, and before the match logic that uses it.
                if (_current_component == main_game_component)
                {
                    this.selected_stage.NavMeshManager.Update();
                }

                // Input has already been polled above, so the component sees this frame's input
                // state.
                _current_component.update(gameTime);
                // a global update, not local to the component
                SoundManager.instance.update( gameTime ); 
            }


            // Lets XNA update registered game components such as the gamer services component,
            // whether or not the window is active.
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws everything we need to draw.
        /// </summary>
        /// <param name="gameTime">Snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared every frame; a component that draws nothing leaves a plain grey screen.
            graphics.GraphicsDevice.Clear( Color.DimGray );

            // One Begin and End pair wraps every draw call below, so components must not call
            // Begin or End themselves on this batch.
            sprite_batch.Begin();
            
            // Every screen except the match gets the shared menu background, drawn first so the
            // component draws on top of it.
            if (_current_component._type != e_component_type.MAIN_GAME)
            {
                sprite_batch.Draw(StartMenuComponent.background_texture, Vector2.Zero, Color.White);

                // The character and level selection screens leave out the title, presumably to
                // make room for their own banners. Every other non-game screen draws the title.
                if (_current_component._type != e_component_type.CHARACTER_SELECTION_MENU &&
                    _current_component._type != e_component_type.LEVEL_SELECTION_MENU)
                {
                    Vector2 title_offset = Vector2.Zero;
                    // Fixed pixel position for the title; it does not adjust to the back buffer
                    // size.
                    title_offset.X = 390;
                    title_offset.Y = 50;
                    sprite_batch.Draw(StartMenuComponent.title_texture, title_offset, Color.White);
                }
            }

            _current_component.draw( sprite_batch );
                        
            // The parameter overlay is drawn last, so it sits on top of every component.
            game_params.Draw(sprite_batch, font);

            sprite_batch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Sets the amount of balls to allocate from ram
        /// </summary>
        public void set_ball_count( int count )
        {
            // Writes from index 8 upward. A count larger than the BALL_COUNT used when the array
            // was allocated runs past the end and throws an IndexOutOfRangeException. A smaller
            // count leaves any higher ball slots as they were.
            for( int i = 0; i < count; ++i )
            {
                // Each ball gets the main game component and its own zero-based ball number.
                _game_objects[(4*2)+i] = new Ball( main_game_component, i );
            }
        }

        /// <summary>
        /// Called when this game component wants to start up a new component.
        /// </summary>
        /// <param name="component">The Component to start up.</param>
        public void start_component( e_component_type component )
        {
            // A component that is not running is not unloaded again; only a running one gets
            // unload before the switch.
            if ( _current_component.running )
            {
                _current_component.unload();
            }
            
            // The previous type is read before the reassignment, so the new component's load
            // receives where control came from. For example, going from START_MENU to
            // CONTROLS_MENU calls load(START_MENU) on the controls menu.
            e_component_type type = _current_component._type;
            _current_component = component_from_type( component );
            // If component_from_type returns null for an unmapped type, this call throws a
            // NullReferenceException and _current_component is left null.
            _current_component.load( type );

        }

        /// <summary>
        /// Determines which {Component} this component is meant for.
        /// </summary>
        /// <param name="component">An enumeration of different components.</param>
        /// <returns>The {Component} in a correlated component enum.</returns>
        /// <remarks>Returns null if out of bounds.</remarks>
        public Component component_from_type( e_component_type component )
        {
            // Each enum value maps to one of the eight component instances created in the
            // constructor. Any other value falls through to null.
            switch(component)
            {
                case e_component_type.LOADING_SCREEN:
                {
                    return loading_screen_component;
                }
                case e_component_type.START_MENU:
                {
                    return start_menu_component;
                }
                case e_component_type.CHARACTER_SELECTION_MENU:
                {
                    return character_selection_menu_component;
                }
                case e_component_type.LEVEL_SELECTION_MENU:
                {
                    return level_selection_menu_component;
                }
                case e_component_type.CONTROLS_MENU:
                {
                    return controls_menu_component;
                }
                case e_component_type.MAIN_GAME:
                {
                    return main_game_component;
                }
                case e_component_type.TRANSITION:
                {
                    return transition_component;
                }
                case e_component_type.BUY_SCREEN:
                {
                    return buy_screen_component;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts up a transition state.
        /// </summary>
        /// <param name="fromComp">The from comp.</param>
        /// <param name="toComp">The to comp.</param>
        public void StartTransition( e_component_type fromComp, e_component_type toComp )
        {
            // The transition is given both endpoints before it starts, so it knows what it is
            // leaving and where it leads. It then becomes current through the normal
            // start_component path, which unloads the current component and passes its type to the
            // transition's load.
            transition_component.PrepareTransition(instance.component_from_type(fromComp), 
                                                   instance.component_from_type(toComp));

            instance.start_component(e_component_type.TRANSITION);
        }

        /// <summary>
        /// Good old forceful way of changing current component...
        /// </summary>
        /// <param name="ComponentType"></param>
        public void OverrideCurrentComponent( e_component_type ComponentType )
        {
            // Unlike start_component, this neither unloads the old component nor loads the new
            // one; it only swaps the reference.
            _current_component = component_from_type(ComponentType);
        }
        
        /// <summary>
        /// True only while a match is current and not paused; menus, transitions and a paused match
        /// all return false.
        /// </summary>
        public bool IsGameActive()
        {
            return (_current_component == main_game_component) && !main_game_component.IsPaused;
        }


        /// <summary>
        /// The player must be 0 to 3; any other index throws an IndexOutOfRangeException. The same
        /// array instances are returned each time, so their state persists across calls.
        /// </summary>
        public AILogic[] GetAILogic(int player) 
        {
            return _Logics[player];
        }

        /// <summary>
        /// Applies one presence mode to every signed-in gamer. Any mode without a case here,
        /// including ones added later, becomes GamerPresenceMode.None.
        /// </summary>
        public void setRichPresence( e_presence_modes mode )
        {
            // cache signed in gamers
            // handle mode to mode-id conversion
            // set for all gamers
            SignedInGamerCollection gamers_in = Gamer.SignedInGamers;

            // Every branch of the switch assigns this, which keeps the compiler's definite
            // assignment check satisfied.
            GamerPresenceMode set_mode;

            switch( mode )
            {
                case e_presence_modes.AT_MENU:
                {
                    set_mode = GamerPresenceMode.AtMenu;
                    break;
                }
                case e_presence_modes.SETTING_UP_MATCH:
                {
                    set_mode = GamerPresenceMode.SettingUpMatch;
                    break;
                }
                case e_presence_modes.PLAYING_WITH_FRIENDS:
                {
                    set_mode = GamerPresenceMode.PlayingWithFriends;
                    break;
                }
                case e_presence_modes.PAUSED:
                {
                    set_mode = GamerPresenceMode.Paused;
                    break;
                }
                case e_presence_modes.WON_GAME:
                {
                    set_mode = GamerPresenceMode.GameOver;
                    break;
                }
                default:
                {
                    set_mode = GamerPresenceMode.None;
                    break;
                }
            }

            // Writes the presence only when it differs, so calling this every frame with the same
            // mode leaves gamers who already have it untouched.
            for( int i = 0; i < gamers_in.Count; ++i )
            {
                if( gamers_in[i].Presence.PresenceMode != set_mode )
                {
                    gamers_in[i].Presence.PresenceMode = set_mode;
                }
            }
        }

        //---------------------Game constants--------------------------------
        public static readonly int PLAYER_COLORS = 4;
        /// <summary>
        /// Static readonly fields are initialized in textual order, so these must stay above
        /// STAGE_COUNT. If they were moved below it, STAGE_COUNT would be computed from zeros.
        /// </summary>
        public static readonly int HEAVEN_STAGE_COUNT = 6;
        public static readonly int EARTH_STAGE_COUNT =  8;
        public static readonly int HELL_STAGE_COUNT = 6;
        /// <summary>
        /// 6 + 8 + 6 gives 20 stages in total, which matches the number of thumbnails loaded in
        /// LoadContent.
        /// </summary>
        public static readonly int STAGE_COUNT =       HEAVEN_STAGE_COUNT + EARTH_STAGE_COUNT + HELL_STAGE_COUNT;
    }
}
