/*
 * Shows the splash screen: one texture drawn at its own size, with the splash sound started when
 * it loads, before it hands over to the start menu. loading_texture must be set before initialize,
 * because initialize sizes the draw rectangle from it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    class LoadingScreenComponent : Component
    {
        const int DELAY_TO_VOLUNTARY_START = 4 * 1000;
        const int DELAY_TO_INVOLUNTARY_START = 4 * 1000;
        
        public static Texture2D loading_texture;

        Rectangle _draw_bounds;
        
        float _timer;
        
        public LoadingScreenComponent() : base(e_component_type.LOADING_SCREEN)
        {
        }

        public override void initialize()
        {
            _draw_bounds = new Rectangle(0, 0, loading_texture.Width, loading_texture.Height);
            _timer = 0;
        }

        public override void load(e_component_type last)
        {
            base.load(last);

            SoundManager.instance.playSound(SoundManager.e_sound_type.SPLASH_SCREEN_SOUND, null);
        }

        public override void update(GameTime game_time)
        {
            _timer += game_time.ElapsedGameTime.Milliseconds; 

            // Both delays are 4000 ms, so once the timer passes 4000 the inner test is already
            // true through the first condition and the start menu is requested without waiting for
            // A or Start. The button checks matter only while the second delay is longer than the
            // first.
            if (_timer > DELAY_TO_VOLUNTARY_START)
            {
                if (_timer > DELAY_TO_INVOLUNTARY_START || engine.input.c_input_manager.APressed() || engine.input.c_input_manager.StartPressed())
                {
                    BaseGameComponent.instance.start_component(e_component_type.START_MENU);
                }
            }
        }

        public override void draw(SpriteBatch sprite_batch)
        {
            sprite_batch.Draw(loading_texture, _draw_bounds, Color.White);
        }

        public override void unload()
        {
            base.unload();
        }

        public override bool IsTransitionComplete()
        {
            return true;
        }
    }
}
