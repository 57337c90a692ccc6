/*
 * A decoration that sways from side to side. load picks one of two leaf or flame textures and
 * resets the sway, update moves a horizontal offset back and forth between randomly chosen bounds,
 * and draw places the texture at the doodad's position plus that offset, centered on the texture.
 * initialize clears the texture center that load fills in, so load must come after it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace meta.game
{
    public class ShakyDoodad : Doodad
    {
        public enum e_shaky_type
        {
            EARTH_LEAF = 0,
            HELL_FLAME,
        }

        const float MIN_OFFSET = -10.0f;
        const float MAX_OFFSET = 10.0f;

        Vector2 _offset;
        float _offset_delta;

        float _current_min_offset = MIN_OFFSET;
        float _current_max_offset = MAX_OFFSET;

        int _texture_index;
        Vector2 _texture_center;

        e_shaky_type _type;
        public e_shaky_type type { get { return _type; } }

        float _rotation;
        public float rotation { get { return _rotation; } }

        public static Texture2D[] texture_flame { get; set; }
        public static Texture2D[] texture_leaf { get; set; }

        public ShakyDoodad()
        {
        }

        public override void initialize()
        {
            base.initialize();
            _texture_center = Vector2.Zero;
        }

        public void load(ref Vector2 start_position, float scale, e_shaky_type type)
        {
            load(ref start_position, scale);

            _type = type;

            // Next(2) gives 0 or 1, so both texture arrays need at least two entries.
            _texture_index = BaseGameComponent.rand.Next(2);
            if (_type == e_shaky_type.EARTH_LEAF)
            {
                _texture_center.X = ShakyDoodad.texture_leaf[_texture_index].Width / 2;
                _texture_center.Y = ShakyDoodad.texture_leaf[_texture_index].Height / 2;
            }
            else if (_type == e_shaky_type.HELL_FLAME)
            {
                _texture_center.X = ShakyDoodad.texture_flame[_texture_index].Width / 2;
                _texture_center.Y = ShakyDoodad.texture_flame[_texture_index].Height / 2;
            }

            _rotation = 0.0f;

            _offset = Vector2.Zero;
            // Starting from offset 0 with delta 0.8, the first swing passes +10 after 13 updates
            // (10.4).
            _offset_delta = 0.8f;
        }

        public override void update(GameTime game_time)
        {
            _offset.X += _offset_delta;  

            if(_offset.X > _current_max_offset)
            {
                // Past the right bound, the sway turns left at a speed below 1 and picks a new
                // left bound from -9 to 0.
                _offset_delta = -1.0f * (float)BaseGameComponent.rand.NextDouble();
                _current_min_offset = -1 * BaseGameComponent.rand.Next((int)MAX_OFFSET);
            }
            
            if(_offset.X < _current_min_offset)
            {
                // Past the left bound, it turns right and picks a new right bound from 0 to 9, so
                // later swings are smaller than the first.
                _offset_delta = (float)BaseGameComponent.rand.NextDouble();
                _current_max_offset = BaseGameComponent.rand.Next((int)MAX_OFFSET);
            }

            base.update(game_time);
        }

        public override void draw(SpriteBatch sprite_batch, Camera camera)
        {
            Texture2D current_texture = null;
            // Only _offset.X ever changes, so the sway is purely horizontal.
            Vector2 draw_pos = _position + _offset;

            if (_type == e_shaky_type.EARTH_LEAF)
            {
                current_texture = ShakyDoodad.texture_leaf[_texture_index];
            }
            else if (_type == e_shaky_type.HELL_FLAME)
            {
                current_texture = ShakyDoodad.texture_flame[_texture_index];
            }

            Color color = Color.White;
            // Alpha is multiplied by 255 to fill the color's alpha byte.
            color.A = (byte)(Alpha * 255);

            // The destination size is the texture size times _scale, and _texture_center makes
            // placement and rotation happen around the middle of the texture.
            sprite_batch.Draw(
                current_texture,
                camera.calculate_draw_rectangle(draw_pos.X, draw_pos.Y, current_texture.Width * _scale, current_texture.Height * _scale),
                null,
                color,
                _rotation,
                _texture_center,
                SpriteEffects.None,
                0.0f);
        }
    }
}
