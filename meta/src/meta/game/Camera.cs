using System;
using Microsoft.Xna.Framework;

namespace meta.game
{
    /// <summary>
    /// A view of the world: position is the world point at the centre of the screen and zoom the
    /// number of world units per screen pixel, so a larger zoom shows more of the stage.
    /// </summary>
    public class Camera
    {
        protected Vector2 _position;
        protected float _zoom = 1.0f;

        public Vector2 position { get { return _position; } set { _position = value; } }
        public float zoom { get { return _zoom; } set { _zoom = value; } }

        /// <summary>
        /// Maps a world rectangle onto the 1280x720 back buffer. Both edges are rounded and the size
        /// is taken between them, so rectangles that touch in the world touch on screen.
        /// </summary>
        public Rectangle calculate_draw_rectangle(float x, float y, float width, float height)
        {
            int left = screen_x(x);
            int top = screen_y(y);
            return new Rectangle(left, top, screen_x(x + width) - left, screen_y(y + height) - top);
        }

        int screen_x(float x)
        {
            return (int)Math.Round((x - _position.X) / _zoom + GameParams.preferred_screen_width / 2);
        }

        int screen_y(float y)
        {
            return (int)Math.Round((y - _position.Y) / _zoom + GameParams.preferred_screen_height / 2);
        }
    }
}
