/*
 * Base for a scene element with a position, scale and alpha that can fade in. Subclasses place it
 * through load, call base.update each frame so the fade advances, and supply their own draw
 * against a camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    public abstract class Doodad
    {
        protected Vector2 _position;


        public Vector2 position { get { return _position; } }
        protected float _alpha = 1.0f;

        public float Alpha { get { return _alpha; } }

        protected float _scale;
        public float scale { get { return _scale; } }
        
        int _rampInAlphaTimer;
        int _rampInAlphaDuration;
        /// <summary>
        /// Setting a duration restarts the fade: alpha drops to 0 and the timer is filled, so
        /// update raises alpha back to 1 over that many milliseconds. A duration of zero leaves
        /// alpha at 0, because update only ramps while the timer is positive.
        /// </summary>
        public int RampInAlphaDuration
        {
            set
            {
                _rampInAlphaDuration = value;
                _rampInAlphaTimer = value;
                _alpha = 0.0f;
            }
        }

        public virtual void initialize()
        {
        }

        public void load(ref Vector2 start_position, float scale)
        {
            _position = start_position;
            _scale = scale;
        }

        public virtual void update(GameTime game_time)
        {
            if (_rampInAlphaTimer > 0)
            {
                // Alpha is computed after the timer is decremented. With a duration of 1000,
                // alpha is 0.25 once the timer reaches 750, and 1 once it runs out.
                _rampInAlphaTimer -= game_time.ElapsedGameTime.Milliseconds;
                _alpha = 1.0f - MathHelper.Max(_rampInAlphaTimer, 0) / (float)_rampInAlphaDuration;
            }
        }

        public abstract void draw(SpriteBatch sprite_batch, Camera camera);
    }
}
