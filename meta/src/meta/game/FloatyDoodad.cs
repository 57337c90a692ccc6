/*
 * Draws a cloud that drifts right at a random constant speed and jumps back far to the left once
 * it passes x 3072. It uses one of two shared textures chosen by its type. The static textures
 * must be set before any draw. initialize zeroes the velocity, so load has to come after it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    public class FloatyDoodad : Doodad
    {
        public static Texture2D heaven_cloud_texture { get; set; }
        public static Texture2D hell_cloud_texture { get; set; }

        public enum e_floaty_type
        {
            HEAVEN_CLOUD,
            HELL_CLOUD
        }

        e_floaty_type       _type;
        Vector2             _velocity;

        public e_floaty_type type { get { return _type; } }
        public Vector2 velocity { get { return _velocity; } }

        public override void initialize()
        {
            base.initialize();
            _velocity = Vector2.Zero;
        }
        public void load(ref Vector2 start_position, float scale, e_floaty_type type)
        {
            base.load(ref start_position, scale);

            _type = type;

            // Next(4, 10) returns 4 to 9, so the speed is 0.04 to 0.09 units per millisecond; Y
            // keeps the zero set by initialize.
            _velocity.X = BaseGameComponent.rand.Next(4, 10) * 0.01f;
        }

        public override void update(GameTime game_time)
        {
            // Movement scales with elapsed milliseconds: at 0.05 a 16 ms frame moves the cloud 0.8
            // units.
            _position += _velocity * game_time.ElapsedGameTime.Milliseconds;

            if (_position.X > 3072f)
            {
                // Respawns between -3000 and -2001 so it re-enters from far left; Y is kept.
                _position.X = BaseGameComponent.rand.Next(-3000, -2000);
            }

            base.update(game_time);
        }

        public override void draw(SpriteBatch sprite_batch, Camera camera)
        {
            Texture2D tex = null;
            switch (type)
            {
                case e_floaty_type.HEAVEN_CLOUD:
                    tex = heaven_cloud_texture;
                    break;

                case e_floaty_type.HELL_CLOUD:
                    tex = hell_cloud_texture;
                    break;
            }

            sprite_batch.Draw(tex,
                camera.calculate_draw_rectangle(_position.X,
                               _position.Y,
                               tex.Width * _scale,
                               tex.Height * _scale),
                new Color(Color.White, Alpha));
          
        }
    }
}
