/*
 * Adds a swoop to the flying menu item: it can travel between a fixed off-stage point and its
 * current home (in or out position), steered by acceleration and slowed by drag. BeginSwoopIn
 * starts at the swoop point with the given velocity and heads home. BeginSwoopOut starts at home
 * with that velocity reversed and heads back to the swoop point. While a swoop runs, update lets
 * the base update go first and then steers from the saved velocity. Swooping clears and
 * SwoopComplete is set once the item is close and slow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace meta.game
{
    public class SwoopingMenuItem : FlyingMenuItem
    {
        Vector2 _SwoopStart;
        Vector2 _SwoopVelocity;
        e_swoop_dir _SwoopDir;
        float _SwoopDistance;

        public bool Swooping
        {
            get { return _Swooping; }
        }
        bool _Swooping;

        public bool SwoopComplete
        {
            get { return _SwoopComplete; }
        }
        bool _SwoopComplete;

        // Starting and Ending positions of the swoop
        Vector2 _SwoopStartPos;
        Vector2 _SwoopEndPos;

        Vector2 _accel;

        public SwoopingMenuItem(Texture2D texture, Vector2 in_pos, Vector2 out_pos, Vector2 local_center, bool in_position, Vector2[] wing_positions, Vector2 swoop_start, Vector2 swoop_velocity) :
            base(texture, in_pos, out_pos, local_center, in_position, wing_positions)
        {
            _SwoopStart = swoop_start;
            _SwoopVelocity = swoop_velocity;

            _Swooping = false;
            _SwoopComplete = false;
            _current_pos = _SwoopStart;
        }

        public override void reset(bool in_position)
        {
            base.reset(in_position);

            _Swooping = false;
            _SwoopComplete = false;
            _current_pos = _SwoopStart;
        }

        public override void update(GameTime game_time)
        {
            // Saved before base.update, because the base may steer _vel toward home and the swoop
            // discards that. The base has still moved the item by the old velocity, so in a swoop
            // the position moves twice per frame.
            Vector2 lOldVelocity = _vel;

            float swoopingAccel = GameParams.instance.get(GameParams.ParameterRef.MENU_FLYER_ACCEL);
            float dragFactor = GameParams.instance.get(GameParams.ParameterRef.MENU_FLYER_DRAG);

            base.update(game_time);

            if (_Swooping)
            {
                _vel = lOldVelocity;

                // Make sure we have the correct swooping start and end positions
                if (_SwoopDir == e_swoop_dir.IN)
                {
                    // Focus can change mid-swoop, so the home end of the path is read again every
                    // frame.
                    _SwoopEndPos = (_focused) ? _in_pos : _out_pos;
                }
                else if (_SwoopDir == e_swoop_dir.OUT)
                {
                    _SwoopStartPos = (_focused) ? _in_pos : _out_pos;
                }

                // Compute the remaining swoop distance; the swoop distance is calculated when we set up the
                // swoop in BeginSwoopIn() or BeginSwoopOut()
                Vector2 lRemainingSwoopVector = _SwoopEndPos - _current_pos;
                float lRemainingSwoopDistance = lRemainingSwoopVector.Length();
                // Both factors use the ratio remaining/total, which is 1 at the start and 0 at the
                // end. The acceleration factor falls from 1 to 0.1, and is 0.55 halfway. The
                // velocity factor falls from 1 to dragFactor; with dragFactor 0.5 it is 0.75
                // halfway.
                lRemainingSwoopVector.Normalize();

                // This accleration will be used to update the velocity. It starts out small and increases as we go; this is because
                // we look better the closer to the end.  
                _accel = swoopingAccel * lRemainingSwoopVector * (1 - (1 - lRemainingSwoopDistance / _SwoopDistance) * 0.9f);

                // This is a velocity "drag factor" that simulates air drag; if we didn't have this, we'd overshoot
                _vel = (lOldVelocity + _accel) * (1 - (1 - lRemainingSwoopDistance / _SwoopDistance) * (1 - dragFactor));

                // Now we finally update the position
                _current_pos += _vel;

                // Ends within 25 units of the target at under 0.1 units per frame; until both
                // hold, the swoop keeps running.
                if (Vector2.Distance(_current_pos, _SwoopEndPos) < 25.0f && _vel.Length() < 0.1f)
                {
                    _Swooping = false;
                    _SwoopComplete = true;
                }
            }

        }

        public override void draw(SpriteBatch sprite_batch)
        {
            base.draw(sprite_batch);
        }

        public void BeginSwoopIn()
        {
            _Swooping = true;
            _SwoopComplete = false;
            _SwoopDir = e_swoop_dir.IN;
            _SwoopStartPos = _SwoopStart;
            _SwoopEndPos = (_focused) ? _in_pos : _out_pos;
            // Must be nonzero, since update divides the remaining distance by it.
            _SwoopDistance = (_SwoopEndPos - _SwoopStartPos).Length();

            _current_pos = _SwoopStartPos;
            _vel = _SwoopVelocity;
        }

        public void BeginSwoopOut()
        {
            _Swooping = true;
            _SwoopComplete = false;
            _SwoopDir = e_swoop_dir.OUT;
            _SwoopStartPos = (_focused) ? _in_pos : _out_pos;
            _SwoopEndPos = _SwoopStart;
            _SwoopDistance = (_SwoopEndPos - _SwoopStartPos).Length();

            _current_pos = _SwoopStartPos;
            _vel = -_SwoopVelocity;
        }

        /// <summary>
        /// True only when the item's extent, using _center_pos as half-size, lies off one side
        /// horizontally and also off one side vertically; an item off only one axis counts as on
        /// screen.
        /// </summary>
        private bool IsOutsideOfScreenSpace()
        {
            float lCenterLeftSide = (_current_pos.X - _center_pos.X);
            float lCenterTopSide = (_current_pos.Y - _center_pos.Y);
            float lCenterRightSide = (_current_pos.X + _center_pos.X);
            float lCenterBottomSide = (_current_pos.Y + _center_pos.Y);

            return // outside horizontally
                ((lCenterLeftSide < 0 && lCenterRightSide < 0) ||
                (lCenterLeftSide > GameParams.preferred_screen_width && lCenterRightSide > GameParams.preferred_screen_width))
                &&
                // outside vertically
                ((lCenterTopSide < 0 && lCenterBottomSide < 0) ||
                (lCenterTopSide > GameParams.preferred_screen_height && lCenterBottomSide > GameParams.preferred_screen_height));
        }

        enum e_swoop_dir
        {
            IN,
            OUT
        }
    }
}
