/*
 * Draws a winged menu item that hovers near either its in (focused) or out position and flies
 * between them on request. reset picks the resting spot, the scale and a small random drift.
 * start_fly_in and start_fly_out run a flight of up to FLY_TIME milliseconds along the out-to-in
 * line while the scale moves between the out and in scales. Each update applies the flight, then
 * the drift, steers the drift back toward the current home, and steps two wing animations through
 * the shared wing_frames. wing_frames must be set before construction, because the constructor
 * picks random starting frames from it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    public class FlyingMenuItem
    {
        const int FLY_TIME = 500;
        const float FLY_SPEED = 0.1f;

        const int WING_FRAME_TIME = 100;

        /// <summary>
        /// Scale change per millisecond of flight, so a full flight covers out scale to in scale:
        /// (0.8 - 0.6) / 500 = 0.0004 with the defaults.
        /// </summary>
        float SCALE_SPEED;

        public static Texture2D[] wing_frames;

        int[] _current_wing_frames;
        e_anim_dir[] _wing_anim_dirs;

        Vector2[] _wing_positions;

        float _InScale = .8f;
        float _OutScale = .6f;


        int[] _wing_timers;

        Texture2D _texture;
        public Texture2D texture { get { return _texture; } set { _texture = value; } }

        protected Vector2 _center_pos;

        protected Vector2 _in_pos;
        protected Vector2 _out_pos;

        protected Vector2 _current_pos;

        protected Vector2 _vel;

        public Vector2 CurrentPos
        {
            get { return _current_pos; }
        }

        float _scale;
        public bool scaled { get; set; }


        protected float _alpha = 1.0f;

        int _rampInAlphaTimer;
        int _rampInAlphaDuration;
        public int RampInAlphaDuration
        {
            set
            {
                _rampInAlphaDuration = value;
                _rampInAlphaTimer = value;
                _alpha = 0.0f;
            }
        }

        int _fly_dir;
        int _fly_timer;
        bool _flying;

        protected bool _focused;
        /// <summary>
        /// Position and scale stay at zero until reset is called; wing_positions must hold at least
        /// two entries.
        /// </summary>
        public FlyingMenuItem(Texture2D texture, Vector2 in_pos,Vector2 out_pos,Vector2 local_center,bool in_position,Vector2[] wing_positions) 
        {
            SCALE_SPEED = (_InScale - _OutScale) / FLY_TIME;

            _texture = texture;

            _in_pos = in_pos;
            _out_pos = out_pos;
            _center_pos = local_center;

            _wing_timers = new int[2];

            _wing_positions = new Vector2[2];
            _wing_positions[0] = wing_positions[0];
            _wing_positions[1] = wing_positions[1];

            _current_wing_frames = new int[2];
            _current_wing_frames[0] = BaseGameComponent.rand.Next(wing_frames.Length);
            _current_wing_frames[1] = BaseGameComponent.rand.Next(wing_frames.Length);

            _wing_anim_dirs = new e_anim_dir[2];
            _wing_anim_dirs[0] = (e_anim_dir)BaseGameComponent.rand.Next(2);
            _wing_anim_dirs[1] = (e_anim_dir)BaseGameComponent.rand.Next(2);

            scaled = true;
        }

        /// <summary>
        /// SCALE_SPEED is recomputed so later flights still end at the new in scale; the current
        /// scale is unchanged until the next reset or flight.
        /// </summary>
        public void SetInScale(float inScale)
        {
            _InScale = inScale;
            SCALE_SPEED = (_InScale - _OutScale) / FLY_TIME;
        }

        public virtual void reset(bool in_position)
        {
            if (in_position)
            {
                _focused = true;
                _current_pos = _in_pos;
                _scale = _InScale;
            }
            else
            {
                _focused = false;
                _current_pos = _out_pos;
                _scale = _OutScale;
            }

            // Each drift component is a random size below 0.25. Its sign is negative when Next(10)
            // returns 6 to 9, which is 4 times in 10.
            _vel.X = (BaseGameComponent.rand.Next(10) > 5 ? -1 : 1) * (float)BaseGameComponent.rand.NextDouble() / 4;
            _vel.Y = (BaseGameComponent.rand.Next(10) > 5 ? -1 : 1) * (float)BaseGameComponent.rand.NextDouble() / 4;

            _flying = false;
        }

        public virtual void draw(SpriteBatch sprite_batch)
        {
            float lScale = 1;
            if (scaled)
            {
                lScale = _scale;
            }

            Color col = Color.White * _alpha;

            sprite_batch.Draw(_texture, _current_pos, null, col, 0, _center_pos, lScale, SpriteEffects.None, 0);
            
            // Wing offsets are multiplied by _scale so the wings stay attached as the body grows
            // and shrinks in flight.
            sprite_batch.Draw(current_wing_frame(e_side.LEFT), _current_pos + _scale * _wing_positions[0], null, col, 0, Vector2.Zero, lScale, SpriteEffects.None, 0);
            sprite_batch.Draw(current_wing_frame(e_side.RIGHT), _current_pos + _scale * _wing_positions[1], null, col, 0, Vector2.Zero, lScale, SpriteEffects.FlipHorizontally, 0);
        }
        public virtual void update(GameTime game_time)
        {

            if (_flying)
            {
                _fly_timer -= game_time.ElapsedGameTime.Milliseconds;

                // Flight always follows the out-to-in line; _fly_dir 1 heads toward in and -1
                // toward out.
                Vector2 dir = _in_pos - _out_pos;
                dir.Normalize();

                _current_pos += dir * _fly_dir * FLY_SPEED * game_time.ElapsedGameTime.Milliseconds;
                // Y is held between in.Y and out.Y, a range that only exists while in lies above
                // out; X is not clamped.
                _current_pos.Y = Math.Min(Math.Max(_current_pos.Y, _in_pos.Y), _out_pos.Y);

                _scale += _fly_dir * SCALE_SPEED * game_time.ElapsedGameTime.Milliseconds;
                _scale = Math.Max(Math.Min(_scale, _InScale), _OutScale);

                // The timer is set back to 0 so the next start_fly gives a full FLY_TIME.
                if (_fly_timer < 0)
                {
                    _fly_timer = 0;
                    _flying = false;
                }
            }

            // Drift is added once per frame, not per millisecond, so its speed depends on frame
            // rate.
            _current_pos += _vel;

            if (_focused)
            {
                // Beyond sqrt(10), about 3.2 units from the in position, the axis with the larger
                // offset gets a new random speed below 0.125 pointing back; the other axis keeps
                // drifting.
                if ((_current_pos - _in_pos).LengthSquared() > 10)
                {
                    float dx = _current_pos.X - _in_pos.X;
                    float dy = _current_pos.Y - _in_pos.Y;

                    if (Math.Abs(dx) > Math.Abs(dy))
                    {
                        if (dx < 0)
                            _vel.X = (float)BaseGameComponent.rand.NextDouble() / 8;
                        else
                            _vel.X = -1 * (float)BaseGameComponent.rand.NextDouble() / 8;
                    }
                    else
                    {
                        if (dy < 0)
                            _vel.Y = (float)BaseGameComponent.rand.NextDouble() / 8;
                        else
                            _vel.Y = -1 * (float)BaseGameComponent.rand.NextDouble() / 8;
                    }
                }
            }

            if (!_focused)
            {
                // Same steering toward the out position, with a looser limit of 15 squared units,
                // about 3.9.
                if ((_current_pos - _out_pos).LengthSquared() > 15)
                {
                    float dx = _current_pos.X - _out_pos.X;
                    float dy = _current_pos.Y - _out_pos.Y;

                    if (Math.Abs(dx) > Math.Abs(dy))
                    {
                        if (dx < 0)
                            _vel.X = (float)BaseGameComponent.rand.NextDouble() / 8;
                        else
                            _vel.X = -1 * (float)BaseGameComponent.rand.NextDouble() / 8;
                    }
                    else
                    {
                        if (dy < 0)
                            _vel.Y = (float)BaseGameComponent.rand.NextDouble() / 8;
                        else
                            _vel.Y = -1 * (float)BaseGameComponent.rand.NextDouble() / 8;
                    }
                }
            }

            update_wing_animations(game_time);

            if (_rampInAlphaTimer > 0)
            {
                _rampInAlphaTimer -= game_time.ElapsedGameTime.Milliseconds;
                _alpha = 1.0f - Math.Max(_rampInAlphaTimer, 0) / (float)_rampInAlphaDuration;
            }
        }
        public void start_fly_in()
        {
            _focused = true;
            _flying = true;
            // Mid-flight, FLY_TIME minus the time left equals the time already flown, so turning
            // back takes that long. Example: after 300 ms the timer holds 200, giving 300. From
            // rest the timer is 0, so the flight lasts 500 ms.
            _fly_timer = FLY_TIME - _fly_timer;
            _fly_dir = 1;
        }
        public void start_fly_out()
        {
            _focused = false;
            _flying = true;
            _fly_timer = FLY_TIME - _fly_timer;
            _fly_dir = -1;
        }
        #region animations
        Texture2D current_wing_frame(e_side side)
        {
            switch (side)
            {
                case e_side.LEFT:
                    return wing_frames[_current_wing_frames[0]];

                case e_side.RIGHT:
                    return wing_frames[_current_wing_frames[1]];
            }

            return null;
        }
        /// <summary>
        /// Each wing moves one frame once more than 100 ms has built up, bouncing between the first
        /// and last frames; with 3 frames it plays 0, 1, 2, 1, 0. The timer resets to 0, so time
        /// beyond 100 ms is dropped.
        /// </summary>
        void update_wing_animations(GameTime game_time)
        {
            for (int i = 0; i < 2; i++)
            {
                _wing_timers[i] += game_time.ElapsedGameTime.Milliseconds;

                if (_wing_timers[i] > WING_FRAME_TIME)
                {
                    if (_current_wing_frames[i] == 0)
                    {
                        _wing_anim_dirs[i] = e_anim_dir.FORWARD;
                    }
                    else if (_current_wing_frames[i] == wing_frames.Length - 1)
                    {
                        _wing_anim_dirs[i] = e_anim_dir.BACKWARD;
                    }

                    if (_wing_anim_dirs[i] == e_anim_dir.FORWARD)
                        _current_wing_frames[i]++;
                    else if (_wing_anim_dirs[i] == e_anim_dir.BACKWARD)
                        _current_wing_frames[i]--;

                    _wing_timers[i] = 0;

                }
            }
        }
        #endregion
    }
}
