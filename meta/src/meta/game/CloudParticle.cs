using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace meta.game
{
    /// <summary>
    /// Represents a cloud particle.
    /// </summary>
    public class CloudParticle
    {
        // The default texture for this particle
        public static Texture2D cloud_texture;

        // If this particle is still active
        private bool _active;

        // Width and height of the particle in pixels
        private int _width;
        private int _height;

        // Position of the center of the texture
        private Vector2 _center_pos;

        // Current position of the particle
        private Vector2 _pos;

        // Current velocity of this particle
        private Vector2 _vel;

        // Acceleration of the particle
        private float _acc;

        // Current scale of this particle
        private float _scale;

        // Change to the scale every update
        private float _scale_delta;

        // Timer in milliseconds since this particle was activated
        private float _timer;
        // Total life time given when this particle was activated
        private float _life_time;

        public CloudParticle()
        {
            // New particles start inactive until load is called.
            _active = false;
        }

        public void initialize()
        {
            // cloud_texture must be set before initialize is called, since the size is read from
            // it.
            _width = cloud_texture.Width;
            _height = cloud_texture.Height;

            // Integer division rounds odd sizes down, e.g. a 65 pixel wide texture gives an origin
            // at 32.
            _center_pos.X = _width / 2;
            _center_pos.Y = _height / 2;
        }

        /// <summary>
        /// Resets the particle (Used when a new particle system begins).
        /// </summary>
        public void reset()
        {
            // Deactivate the particle
            _active = false;
        }

        /// <summary>
        /// Loads this particle for use.
        /// </summary>
        /// <param name="start_pos">The starting position for this particle</param>
        /// <param name="start_vel">The starting velocity for this particle</param>
        /// <param name="acceleration">The factor the velocity is multiplied by every update</param>
        /// <param name="start_scale">The starting scale value for this particle</param>
        /// <param name="scale_delta">The change to the scale every update</param>
        /// <param name="life_time">How long this particle is allowed to live in milliseconds</param>
        public void load(Vector2 start_pos, Vector2 start_vel, float acceleration, float start_scale, float scale_delta, float life_time)
        {
            _active = true;
            // Reloading a used particle restarts its clock, so particles can be pooled and reused.
            _timer = 0;
            _life_time = life_time;

            _pos = start_pos;
            _vel = start_vel;
            // The velocity is multiplied by this every update, so values below 1 slow the particle
            // and 1 keeps its speed.
            _acc = acceleration;

            _scale = start_scale;
            _scale_delta = scale_delta;
        }

        /// <summary>
        /// Updates this particle's timer, velocity, position and scale.
        /// </summary>
        public void update(GameTime time)
        {
            // Check if the timer has expired
            _timer += time.ElapsedGameTime.Milliseconds;
            // The step still runs on the expiring frame, so the particle moves and grows once more
            // after being marked inactive.
            if (_timer >= _life_time)
            {
                _active = false;
            }

            // Update velocity
            _vel *= _acc;

            // Update position
            _pos += _vel;

            // Update scale
            _scale += _scale_delta;
        }

        /// <summary>
        /// Draws this particle.
        /// </summary>
        /// <param name="sprite_batch">The sprite batch to draw from</param>
        /// <param name="game_cam">The camera used to calculate the draw rectangle</param>
        public void draw(SpriteBatch sprite_batch, Camera game_cam)
        {
            // Make the alpha gradually decrease as the lifespan ends
            Color col = Color.White;
            // Alpha goes from 255 at load to 0 at the end of life; e.g. at 750 of 1000 ms it is
            // 64. Past the end, 1 - t/life is negative, so draw only while active.
            col.A = (byte)MathHelper.Lerp(0, 255, 1 - _timer / _life_time);

            // Draw the particle
            sprite_batch.Draw(
                cloud_texture,
                game_cam.calculate_draw_rectangle(_pos.X, _pos.Y, _width * _scale, _height * _scale),
                null,
                col,
                0,
                _center_pos,
                SpriteEffects.None,
                0);
        }

        /// <summary>
        /// Owners should stop updating and drawing a particle once this is false.
        /// </summary>
        public bool active { get { return _active; } }
    }
}
