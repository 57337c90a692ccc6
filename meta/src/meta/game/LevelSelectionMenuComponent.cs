/*
 * Runs the stage selection screen. A banner swoops in on load and out on leaving, while a
 * thumbnail shows the current pick, kept as a stage group plus an index within that group. Up and
 * down step through every stage across the groups in a fixed cycle. Y picks a random stage, A
 * loads the pick and starts the main game, and B returns to character selection. In trial mode
 * only one earth stage is playable; picking any other opens an upsell scroll that takes over input
 * until it is dismissed or used to open the marketplace.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;


using engine.ui;
using engine.input;

namespace meta.game
{
    class LevelSelectionMenuComponent : Component
    {
        /// <summary>
        /// The banner that swoops in and out; its Swooping state decides when transitions finish.
        /// </summary>
        SwoopingMenuItem _flying_banner;

        Vector2 background_pos;
        Vector2 banner_pos;
        Vector2 controls_pos;
        Vector2 thumbnail_pos;

        e_stage_type _selected_type;
        int _selected_index;

        /// <summary>
        /// Fade alpha for the controls and thumbnail, stepped by _TransitionAlphaDelta (+15 or -15)
        /// on each draw, not on each update.
        /// </summary>
        byte _TransitionAlpha;
        int _TransitionAlphaDelta;

        /// <summary>
        /// Milliseconds left before A is accepted; B and the navigation buttons are not held back
        /// by it.
        /// </summary>
        int _buttonWaitTimer;

        public LevelSelectionMenuComponent()
            : base(e_component_type.LEVEL_SELECTION_MENU)
        {
        }

        public override void initialize()
        {
            background_pos = Vector2.Zero;
            banner_pos = new Vector2(128, -152);
            controls_pos = new Vector2(130, -150);


            Vector2[] while_swooping = new Vector2[2];
            while_swooping[0].X = -540;
            while_swooping[0].Y = -433;
            while_swooping[1].X = 370;
            while_swooping[1].Y = -440;

            Vector2 center_of_banner = Vector2.Zero;
            // Half the banner size, found with integer division. Each position passed below is
            // banner_pos moved by this amount, matching the center_of_banner that is also passed
            // in.
            center_of_banner.X = LevelSelectionMenuComponent.banner_texture.Width / 2;
            center_of_banner.Y = LevelSelectionMenuComponent.banner_texture.Height / 2;

            _flying_banner = new SwoopingMenuItem(
                LevelSelectionMenuComponent.banner_texture,
                new Vector2(banner_pos.X + center_of_banner.X, banner_pos.Y + center_of_banner.Y),
                new Vector2(banner_pos.X + center_of_banner.X, banner_pos.Y + center_of_banner.Y),
                center_of_banner,
                true,
                while_swooping,
                new Vector2(banner_pos.X + center_of_banner.X, -400.0f),
                new Vector2(0.0f, 3.2f)
                );
            _flying_banner.scaled = false;

            thumbnail_pos = new Vector2(521, 283);
        }

        public override void load(e_component_type last)
        {
            BaseGameComponent.instance.setRichPresence(e_presence_modes.SETTING_UP_MATCH);

            SoundManager.instance.playMusic(SoundManager.e_music_type.MENU_THEME);

            base.load(last);

            // The banner is reset before its alpha ramp duration is set and before
            // StartTransitionIn begins the swoop.
            _flying_banner.reset(true);
            _flying_banner.RampInAlphaDuration = (int)GameParams.instance.get(GameParams.ParameterRef.MENU_FLYER_ALPHA_RAMP_IN_TIME);

            // The pick starts on the first earth stage, or in trial mode on the one playable
            // stage.
            _selected_type = e_stage_type.EARTH_STAGE;
            _selected_index = 0;

            if (Guide.IsTrialMode)
            {
                _selected_index = (int)GameParams.instance.get(GameParams.ParameterRef.TRIAL_MODE_LEVEL) - 1;//set at 1 (accounts for 0 base index)
            }

            _buttonWaitTimer = (int)GameParams.instance.get(GameParams.ParameterRef.MENU_BUTTON_WAIT_TIME);

            StartTransitionIn();
        }

        public override void update(GameTime game_time)
        {
            // Starts as player one. The ref calls below overwrite it with the controller that
            // pressed, which then picks the per-player sound.
            PlayerIndex current_controller = PlayerIndex.One;

            _buttonWaitTimer -= game_time.ElapsedGameTime.Milliseconds;
            _flying_banner.update(game_time);

            // While the upsell is open only X and B are read, so the selection cannot change
            // underneath it.
            if (_LockedLevelUpsellVisible)
            {
                if (c_input_manager.XPressed(ref current_controller))
                {
                    // The marketplace opens only if this controller's player can buy; otherwise
                    // the scroll stays open.
                    if (PlayerUtilities.CanPlayerBuyGame(current_controller))
                    {
                        Guide.ShowMarketplace(current_controller);
                        _LockedLevelUpsellVisible = false;
                        // A negative delta fades the scroll out in draw, reaching 0 from 255 in 17
                        // drawn frames.
                        _LockedLevelScrollDelta = -15;
                    }
                }
                else if (c_input_manager.BPressed())
                {
                    _LockedLevelUpsellVisible = false;
                    _LockedLevelScrollDelta = -15;
                }
            }
            else
            {
                // A works only once the wait timer has run out. B, Up, Down and Y are checked in
                // that order, so at most one action runs per update.
                if (_buttonWaitTimer <= 0 && c_input_manager.APressed())
                {
                    // A locked pick plays the back sound and fades the upsell scroll in instead of
                    // loading the stage.
                    if (IsSelectedLevelLocked())
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK, null);
                        _LockedLevelUpsellVisible = true;
                        _LockedLevelScrollDelta = 15;
                    }
                    else
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_SELECT, null);
                        // The fade-out starts before the stage loads, and the main game is started
                        // directly rather than through StartTransition.
                        StartTransitionOut();
                        select_stage();
                    }
                }
                else if (c_input_manager.BPressed())
                {
                    SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK, null);
                    StartTransitionOut();
                    BaseGameComponent.instance.StartTransition(_type, e_component_type.CHARACTER_SELECTION_MENU);
                }
                else if (c_input_manager.UpPressed(ref current_controller))
                {
                    // Up moves forward through the stage cycle and Down moves backward.
                    next_selection();

                    if (current_controller == PlayerIndex.One)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P1, null);
                    }
                    else if (current_controller == PlayerIndex.Two)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P2, null);
                    }
                    else if (current_controller == PlayerIndex.Three)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P3, null);
                    }
                    else if (current_controller == PlayerIndex.Four)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P4, null);
                    }
                }
                else if (c_input_manager.DownPressed(ref current_controller))
                {
                    previous_selection();

                    if (current_controller == PlayerIndex.One)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P1, null);
                    }
                    else if (current_controller == PlayerIndex.Two)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P2, null);
                    }
                    else if (current_controller == PlayerIndex.Three)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P3, null);
                    }
                    else if (current_controller == PlayerIndex.Four)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P4, null);
                    }
                }
                else if (c_input_manager.YPressed(ref current_controller))
                {
                    random_selection();

                    if (current_controller == PlayerIndex.One)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P1, null);
                    }
                    else if (current_controller == PlayerIndex.Two)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P2, null);
                    }
                    else if (current_controller == PlayerIndex.Three)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P3, null);
                    }
                    else if (current_controller == PlayerIndex.Four)
                    {
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P4, null);
                    }
                }
            }
        }

        public override void draw(SpriteBatch sprite_batch)
        {
            Color colorWithFade = Color.White;
            colorWithFade.A = _TransitionAlpha;
            // The color uses the alpha from before this step. Starting from 0 with +15, it reaches
            // 255 after 17 draws and stays clamped there.
            _TransitionAlpha = (byte)Math.Min(Math.Max(_TransitionAlpha + _TransitionAlphaDelta, 0), 255);

            _flying_banner.draw(sprite_batch);
            sprite_batch.Draw(LevelSelectionMenuComponent.controls_texture, controls_pos, colorWithFade);

            // A locked stage shows the same thumbnail with a lock icon centered at (545,507) on
            // top.
            if (IsSelectedLevelLocked())
            {
                // stage_thumbnails is indexed first by the group's enum value, then by the stage
                // index within that group.
                sprite_batch.Draw(BaseGameComponent.instance.stage_thumbnails[(int)_selected_type][_selected_index], thumbnail_pos, colorWithFade);

                Vector2 lockPos = Vector2.Zero;
                Vector2 lockCenter = Vector2.Zero;
                lockPos.X = 545;
                lockPos.Y = 507;
                lockCenter.X = LevelSelectionMenuComponent.lock_texture.Width / 2.0f;
                lockCenter.Y = LevelSelectionMenuComponent.lock_texture.Height / 2.0f;

                sprite_batch.Draw(LevelSelectionMenuComponent.lock_texture, lockPos, null, colorWithFade, 0, lockCenter, 1, SpriteEffects.None, 0.0f);
            }
            else
            {
                sprite_batch.Draw(BaseGameComponent.instance.stage_thumbnails[(int)_selected_type][_selected_index], thumbnail_pos, colorWithFade);
            }

            // The scroll alpha steps by 15 either way and is clamped to 0..255. The scroll is
            // drawn every frame and is invisible at 0.
            _LockedLevelScrollAlpha += _LockedLevelScrollDelta;
            _LockedLevelScrollAlpha = Math.Min(Math.Max(0, _LockedLevelScrollAlpha), 255);

            Vector2 lockedPos = Vector2.Zero;
            Vector2 lockedCenter = Vector2.Zero;
            lockedPos.X = 649;
            lockedPos.Y = 381;
            lockedCenter.X = LevelSelectionMenuComponent.locked_texture.Width / 2.0f;
            lockedCenter.Y = LevelSelectionMenuComponent.locked_texture.Height / 2.0f;
            Color lockedColor = Color.White;
            lockedColor.A = (byte)_LockedLevelScrollAlpha;

            sprite_batch.Draw(LevelSelectionMenuComponent.locked_texture, lockedPos, null, lockedColor, 0, lockedCenter, 1, SpriteEffects.None, 0.0f);
        }

        public override void unload()
        {
            base.unload();
        }

        private bool IsSelectedLevelLocked()
        {
            // Nothing is locked outside trial mode; in trial mode only the earth stage at
            // TRIAL_MODE_LEVEL - 1 is open.
            return Guide.IsTrialMode && (
                !(_selected_type == e_stage_type.EARTH_STAGE && _selected_index == (int)GameParams.instance.get(GameParams.ParameterRef.TRIAL_MODE_LEVEL) - 1));//account for index
        }

        #region Transitions
        public override bool IsTransitionComplete()
        {
            // The transition counts as done once the banner has finished its swoop; the fade
            // alphas are not checked.
            return !_flying_banner.Swooping;
        }

        /// <summary>
        /// The fade-in starts from fully transparent, and the banner swoop and the fade each run on
        /// their own timing.
        /// </summary>
        private void StartTransitionIn()
        {
            _flying_banner.BeginSwoopIn();
            _TransitionAlpha = 0;
            _TransitionAlphaDelta = 15;
        }

        private void StartTransitionOut()
        {
            // The fade-out starts from fully opaque and steps down by 15 per draw.
            _flying_banner.BeginSwoopOut();
            _TransitionAlpha = 255;
            _TransitionAlphaDelta = -15;
        }
        #endregion

        /// <summary>
        /// Stepping below 0 moves to the previous group and its last stage. From HEAVEN index 0,
        /// Down gives EARTH with index EARTH_STAGE_COUNT - 1, which undoes the Up step that led
        /// there.
        /// </summary>
        private void previous_selection()
        {
            _selected_index--;
            if (_selected_index < 0)
            {
                _selected_type = previous_type();
                switch (_selected_type)
                {
                    case e_stage_type.HEAVEN_STAGE:
                        _selected_index = BaseGameComponent.HEAVEN_STAGE_COUNT - 1;
                        break;

                    case e_stage_type.EARTH_STAGE:
                        _selected_index = BaseGameComponent.EARTH_STAGE_COUNT - 1;
                        break;

                    case e_stage_type.HELL_STAGE:
                        _selected_index = BaseGameComponent.HELL_STAGE_COUNT - 1;
                        break;
                }
            }
        }

        private void next_selection()
        {
            _selected_index++;
            // Passing the last index of a group moves to index 0 of the next group, so the cycle
            // runs EARTH, HEAVEN, HELL and back to EARTH.
            if (_selected_index == stage_count(_selected_type))
            {
                _selected_index = 0;
                _selected_type = next_type();
            }
        }
        private void random_selection()
        {
            // Picks one of the enum values 0, 1 or 2, then an index within that group; a group
            // count of 0 makes Next return 0.
            _selected_type = (e_stage_type)BaseGameComponent.rand.Next(3);
            _selected_index = BaseGameComponent.rand.Next(stage_count(_selected_type));
        }

        private e_stage_type previous_type()
        {
            // The reverse of next_type: EARTH to HELL to HEAVEN to EARTH. Any other value maps to
            // HELL.
            switch (_selected_type)
            {
                case e_stage_type.HEAVEN_STAGE: return e_stage_type.EARTH_STAGE;
                case e_stage_type.EARTH_STAGE: return e_stage_type.HELL_STAGE;
                case e_stage_type.HELL_STAGE: return e_stage_type.HEAVEN_STAGE;
                default: return e_stage_type.HELL_STAGE;
            }
        }

        private e_stage_type next_type()
        {
            switch (_selected_type)
            {
                case e_stage_type.HEAVEN_STAGE: return e_stage_type.HELL_STAGE;
                case e_stage_type.EARTH_STAGE: return e_stage_type.HEAVEN_STAGE;
                case e_stage_type.HELL_STAGE: return e_stage_type.EARTH_STAGE;
                default: return e_stage_type.HELL_STAGE;
            }
        }

        private int stage_count(e_stage_type type)
        {
            switch (type)
            {
                case e_stage_type.HEAVEN_STAGE: return BaseGameComponent.HEAVEN_STAGE_COUNT;
                case e_stage_type.EARTH_STAGE: return BaseGameComponent.EARTH_STAGE_COUNT;
                case e_stage_type.HELL_STAGE: return BaseGameComponent.HELL_STAGE_COUNT;
                // Unknown types count as empty.
                default: return 0;
            }
        }
        private void select_stage()
        {
            // Stages are loaded by 1-based number, so index 0 loads stage 1 of the group.
            BaseGameComponent.instance.selected_stage = StageLoader.instance.load_stage(_selected_type, _selected_index + 1);
            BaseGameComponent.instance.start_component(e_component_type.MAIN_GAME);
        }

        /// <summary>
        /// Shared textures assigned outside this class; initialize reads banner_texture, so it must
        /// be set first.
        /// </summary>
        public static Texture2D background_texture;
        public static Texture2D banner_texture;
        public static Texture2D controls_texture;
        public static Texture2D lock_texture;
        public static Texture2D locked_texture;

        /// <summary>
        /// Upsell scroll state: visibility gates input in update, while the delta and alpha drive
        /// its fade in draw.
        /// </summary>
        private bool _LockedLevelUpsellVisible;
        private int _LockedLevelScrollDelta;
        private int _LockedLevelScrollAlpha;
    }
}
