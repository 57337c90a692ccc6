/*
 * Shows a series of how-to images that the player pages through with left and right, plus a
 * glowing hint sprite that fades down and back up. Going past either end, or pressing B, ends the
 * screen in one of two ways, chosen by the component that opened it. If that was the main game, it
 * only sets exited. Otherwise it starts a transition back to the start menu. load must run before
 * update so the frame and caller are set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



using engine.input;

namespace meta.game
{
    public class ControlsMenuComponent : Component
    {
        /// <summary>
        /// Alpha change per update; its sign flips at each end of the fade.
        /// </summary>
        int _glow_delta = -12;//speed of glow fade

        public static Texture2D background_texture;
        public static Texture2D next_glow;
        public static Texture2D[] how_to_frames;

        int _current_frame;
        Vector2 _scroll_pos;
        Vector2 _scroll_center;

        Vector2 _glow_pos;
        Color _glow_color;

        //hack to give the player a pause on screens that matter
        int _glowWaitTimer;

        e_component_type _caller_component;

        bool _exited;
        public bool exited { get { return _exited; } }

        public ControlsMenuComponent()
            : base(e_component_type.CONTROLS_MENU) 
        {
            // Origin for drawing each frame, so frame point (256,256) lands on _scroll_pos
            // (640,360).
            _scroll_center.X = 256;
            _scroll_center.Y = 256;

            _scroll_pos.X = 640;
            _scroll_pos.Y = 360;
            _glow_pos.X = 805;
            _glow_pos.Y = 501;
        }

        public override void initialize() 
        {
            _glow_color.R = 255;
            _glow_color.G = 255;
            _glow_color.B = 255;
            _glow_color.A = 201;
        }
        
        public override void load(e_component_type last) 
        {
            _current_frame = 0;
            _caller_component = last;

            _exited = false;
            base.load(last);
        }

        public override void update(GameTime game_time) 
        {
            if (_glowWaitTimer <= 0)
            {
                // Adding the byte cast of a negative delta wraps around, so -12 becomes 244 and
                // lowers A by 12. From 201 the alpha falls 189, 177 ... 21, flips, then rises back
                // to 201 and flips again.
                _glow_color.A += (byte)_glow_delta;

                if (_glow_color.A < 30)
                {
                    _glow_delta = -1 * _glow_delta;
                    // The pause starts only at the dim end, and the alpha holds at its low value
                    // while the timer counts down.
                    _glowWaitTimer = 1000;
                }

                if (_glow_color.A > 200)
                {
                    _glow_delta = -1 * _glow_delta;
                }
            }
            else
            {
                _glowWaitTimer -= game_time.ElapsedGameTime.Milliseconds;
            }
            if (c_input_manager.LeftPressed())
            {
                --_current_frame;
                SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P2, null);

                // Stepping back from the first frame leaves the screen, and the index returns to 0
                // so draw never reads index -1.
                if (_current_frame == -1)
                {
                    if (_caller_component == e_component_type.MAIN_GAME)
                    {
                        _exited = true;
                    }
                    else
                    {
                        BaseGameComponent.instance.StartTransition(_type, e_component_type.START_MENU);
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK, null);
                    }

                    _current_frame = 0;
                }
            }
            else if (c_input_manager.RightPressed() || c_input_manager.APressed())
            {
                ++_current_frame;
                SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_CHANGE_LEVEL_P1, null);

                // Stepping past the last frame leaves the screen, and the index returns to the
                // last frame so draw stays in range.
                if (_current_frame == how_to_frames.Length)
                {
                    if (_caller_component == e_component_type.MAIN_GAME)
                    {
                        _exited = true;
                    }
                    else
                    {
                        BaseGameComponent.instance.StartTransition(_type, e_component_type.START_MENU);
                        SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK, null);
                    }

                    _current_frame = how_to_frames.Length - 1;
                }
            }
            else if (c_input_manager.BPressed())
            {
                // B leaves from any frame without changing _current_frame.
                if (_caller_component == e_component_type.MAIN_GAME)
                {
                    _exited = true;
                }
                else
                {
                    BaseGameComponent.instance.StartTransition(_type, e_component_type.START_MENU);
                    SoundManager.instance.playSound(SoundManager.e_sound_type.MENU_BACK, null);
                }
            }
        }

        public override void draw(SpriteBatch sprite_batch) 
        {
            sprite_batch.Draw(how_to_frames[_current_frame], _scroll_pos, null, Color.White, 0.0f, _scroll_center, 1.0f, SpriteEffects.None, 0.0f);
            sprite_batch.Draw(next_glow, _glow_pos, null, _glow_color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
        }
        
        public override void unload() 
        {
            base.unload();
        }

        #region Transitions

        public override bool IsTransitionComplete()
        {
            // There is no transition animation, so the switch is reported done at once.
            return true;
        }

        #endregion
    }
}
