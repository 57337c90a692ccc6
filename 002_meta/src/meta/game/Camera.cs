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
        /// Maps a world rectangle onto the 1280x720 back buffer.
        /// </summary>
        public Rectangle calculate_draw_rectangle(float x, float y, float width, float height)
        {
            return new Rectangle(
                (int)((x - _position.X) / _zoom + GameParams.preferred_screen_width / 2),
                (int)((y - _position.Y) / _zoom + GameParams.preferred_screen_height / 2),
                (int)(width / _zoom),
                (int)(height / _zoom));
        }
    }
}
