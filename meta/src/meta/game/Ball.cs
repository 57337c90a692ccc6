/*
 * Simulates one ball that is in one of three modes on each update: pulled toward its carrier's
 * carry position, flying along a timed Hermite curve to a respawn point, or falling freely under
 * gravity. Being thrown makes it deadly; a later wall or floor hit then asks the parent component
 * to respawn it, while a hit on a harmless ball bounces it and clears the deadly state and
 * thrower. respawn_at starts the curve, and reset at its end returns the ball to a neutral,
 * collidable state. Drawing picks a texture from those states and rotates the sprite to face its
 * velocity.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace meta.game
{
    public class Ball : GameObject, ITrackedObject
    {
        /// <summary>
        /// Screen y grows downward, so up is negative y; Draw measures the sprite angle from this
        /// vector.
        /// </summary>
        public static Vector2 UP_VECTOR = new Vector2(0f, -1f);

        public const float ball_scale  = 58.24f;
        /// <summary>
        /// Length of the respawn flight in milliseconds.
        /// </summary>
        static int RESPAWN_TIME = 2000;

        public static Microsoft.Xna.Framework.Graphics.Texture2D tex_normal;
        public static Microsoft.Xna.Framework.Graphics.Texture2D tex_deadly;
        public static Microsoft.Xna.Framework.Graphics.Texture2D tex_sodeadly;
        public static Microsoft.Xna.Framework.Graphics.Texture2D[] tex_normalV = new Microsoft.Xna.Framework.Graphics.Texture2D[4] { null, null, null, null };

        /// <summary>
        /// The drawing geometry is static and shared by every ball; each constructor rewrites it
        /// with the same values.
        /// </summary>
        static Microsoft.Xna.Framework.Rectangle draw_rectangle;

        static Nullable<Microsoft.Xna.Framework.Rectangle> source_rectangle;

        static Microsoft.Xna.Framework.Vector2 draw_center;

        bool m_deadly;
        bool m_sodeadly;
        Dude m_carrier;
        Dude m_thrower;
        Dude m_recently_thrown_by;
        int m_ball_index;

        public int index { get { return m_ball_index; } }

        public int last_spawn_point { get; set; }

        MainGameComponent _parent_component;

        bool _respawning;
        int _respawn_timer;

        Vector2 _source;
        Vector2 _destination;

        Vector2 _src_tangent;
        Vector2 _dst_tangent;

        /// <summary>
        /// reset runs before the size is set; it only touches state and motion, not size. With
        /// ball_scale 58.24 the draw rectangle is offset (29, 29) and sized 116 by 116, because the
        /// cast binds before the multiply: (int)58.24 * 2. Its position receives draw_center, the
        /// middle of the 128 by 128 source, so the sprite is centred near the middle of the 58 by
        /// 58 collision box.
        /// </summary>
        public Ball(MainGameComponent parent_component, int index)
        {
            reset();
            _width = ball_scale;
            _height = ball_scale;
            draw_rectangle = new Microsoft.Xna.Framework.Rectangle((int)(_width/2), (int)(_height/2), (int)_width*2, (int)_height*2);
            draw_center = new Vector2(64.0f, 64.0f);
            source_rectangle = new Nullable<Microsoft.Xna.Framework.Rectangle>(new Rectangle(0, 0, 128, 128));
            _parent_component = parent_component;
            m_ball_index = index;

            _respawning = false;

            // Each tangent component has a random sign and a magnitude from 0 to 4999, so each
            // ball gets its own respawn curve shape, fixed for the ball's life.
            _src_tangent = new Vector2((((BaseGameComponent.rand.NextDouble() > 0.5) ? 1 : -1) * BaseGameComponent.rand.Next(5000)), (((BaseGameComponent.rand.NextDouble() > 0.5) ? 1 : -1) * BaseGameComponent.rand.Next(5000)));
            _dst_tangent = new Vector2((((BaseGameComponent.rand.NextDouble() > 0.5) ? 1 : -1) * BaseGameComponent.rand.Next(5000)), (((BaseGameComponent.rand.NextDouble() > 0.5) ? 1 : -1) * BaseGameComponent.rand.Next(5000)));
        }

        public bool deadly { get { return m_deadly; } }
        public bool sodeadly { get { return m_sodeadly; } }

        public Dude thrower { get { return m_thrower; } }
        public Dude recently_thrown_by { get { return m_recently_thrown_by; } }

        public Dude carrier { get { return m_carrier; } }

        public bool respawning { get { return _respawning; } }

        /// <summary>
        /// A respawning ball passes through everything.
        /// </summary>
        public override bool can_collide { get { return base.can_collide && !_respawning;} }

        public bool tryCollision(Dude player)
        {
            return boundingBox().Intersects(player.boundingBox());
        }

        /// <summary>
        /// Picking the ball up disarms it and links both sides: the ball follows player, and player
        /// is told it now holds this ball.
        /// </summary>
        public void latchOn(Dude player)
        {
            m_deadly = false;
            m_carrier = player;
            player.UpdateCarryPos(_width, _height);
            player.latchOn(this);
        }

        /// <summary>
        /// The carrier becomes both thrower and recently_thrown_by. deadly is always set, while
        /// sodeadly is only ever turned on here; bounces and reset clear it.
        /// </summary>
        public void throwBall(Vector2 vel, bool is_sodeadly)
        {
            _can_collide = true;
            m_thrower = m_carrier;
            m_recently_thrown_by = m_thrower;
            m_carrier = null;
            m_vVel = vel;
            if (is_sodeadly) m_sodeadly = true;
            m_deadly = true;
        }

        /// <summary>
        /// Clears only recently_thrown_by; thrower stays until a bounce or reset.
        /// </summary>
        public void release()
        {
            m_recently_thrown_by = null;
        }

        /// <summary>
        /// Finds the nearest platform below the ball that lies under its left or right edge. Both
        /// edges are tested with strict bounds, and below means a larger y. For example a ball at x
        /// 100 has edges 100 and 158, so a platform at x 150 with width 200 qualifies through the
        /// right edge; among qualifying platforms the smallest y wins.
        /// </summary>
        public override uint FindPlatformUnderneathObject(List<Platform> platforms)
        {
            Platform platform_below = null;
            float x_pos = m_vPos.X;
            float x_pos_right = m_vPos.X + collision_bounds().Width;
            foreach ( Platform platform in platforms ) {
                if ( x_pos > platform.x && x_pos < (platform.x + platform.width) ||
                        x_pos_right > platform.x && x_pos_right < (platform.x + platform.width) ) {
                    if ( m_vPos.Y < platform.y ) {
                        if ( platform_below == null ||
                                (platform_below != null && platform_below.y > platform.y)) {
                            platform_below = platform;
                        }
                    }
                }
            }
            return (platform_below == null) ? Stage.INVALID_COLLISION_ID : platform_below.id;
        }

        /// <summary>
        /// The player argument is not read; the ball is respawned through the parent and a puff is
        /// left where it was.
        /// </summary>
        public void recoil( Dude player )
        {
            _parent_component.spawn_ball(m_ball_index);
            _parent_component.spawn_cloud_puff(m_vPos);
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Camera game_cam)
        {
            // Texture priority rises from normal to deadly to sodeadly, and respawning overrides
            // all of them back to normal.
            Microsoft.Xna.Framework.Graphics.Texture2D draw_tex = tex_normal;
            if (m_deadly){
                draw_tex = tex_deadly;
            }
            if (m_sodeadly) draw_tex = tex_sodeadly;

            if (_respawning) draw_tex = tex_normal;

            double angle = 0.0f;

            Microsoft.Xna.Framework.Color color = Microsoft.Xna.Framework.Color.White;

            Microsoft.Xna.Framework.Graphics.SpriteEffects effect = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;

            // While respawning the sprite is faded to alpha 255 - 150 = 105 and not rotated.
            // Otherwise the angle from straight up is signed by horizontal direction: velocity (3,
            // -3) gives a cosine of 0.707, so pi/4, positive because X is positive; leftward
            // motion also mirrors the sprite.
            if (_respawning) color.A -= 150;
            else {
                float dot;
                Vector2.Dot(ref m_vVel, ref UP_VECTOR, out dot);
                angle = Math.Acos(dot / m_vVel.Length()) * ((m_vVel.X > 0.0f) ? 1.0f : -1.0f);
                if (m_vVel.X < 0.0f) effect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
            }

            spriteBatch.Draw(draw_tex, game_cam.calculate_draw_rectangle(m_vPos.X + draw_rectangle.X, m_vPos.Y + draw_rectangle.Y, draw_rectangle.Width, draw_rectangle.Height), source_rectangle, color, (float)angle, draw_center, effect, 0.0f);
            // With the debug parameter at 1 the collision box is overlaid as a white rectangle.
            if (GameParams.instance.get(GameParams.ParameterRef.COLLISION_DEBUG) == 1.0f)
            {
                CollisionBox collision_rect = this.collision_bounds();
                spriteBatch.Draw(BaseGameComponent.pixel, game_cam.calculate_draw_rectangle(m_vPos.X + collision_rect.X, m_vPos.Y + collision_rect.Y, collision_rect.Width, collision_rect.Height), null, Microsoft.Xna.Framework.Color.White, 0.0f, Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.0f);
            }
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // frame_time is in tenths of a second, so a 16 ms frame gives 0.16; each branch that
            // integrates motion uses it before base.Update runs.
            float frame_time = gameTime.ElapsedGameTime.Milliseconds / 100.0f;

            if ( m_carrier != null )
            {
                m_carrier.UpdateCarryPos(_width, _height);

                m_vAcc = Vector2.Zero;

                Vector2 v_temp = m_carrier.CarryPos;

                // _destination is reused here as scratch for the offset to the carry position;
                // respawn_at overwrites it before it serves as a respawn target.
                Vector2.Subtract(ref v_temp, ref m_vPos, out _destination);

                // Velocity is set, not accumulated: it is the attraction parameter times the
                // remaining offset, so the ball slows as it nears the carry point.
                m_vVel.X = GameParams.instance.get(GameParams.ParameterRef.BALL_ATTRACTION) * _destination.X;
                m_vVel.Y = GameParams.instance.get(GameParams.ParameterRef.BALL_ATTRACTION) * _destination.Y;

                m_vPrevPos = m_vPos;

                m_vVel += m_vAcc * frame_time;
                m_vPos += m_vVel * frame_time;

                // The ball collides only once it is within the cutoff distance of the carry point,
                // not while it is still catching up.
                if ( _destination.Length() > GameParams.instance.get(GameParams.ParameterRef.BALL_COLLIDE_CUTOFF) )
                {
                    _can_collide = false;
                }
                else
                {
                    _can_collide = true;
                }
            }
            else if ( _respawning )
            {
                _respawn_timer -= gameTime.ElapsedGameTime.Milliseconds;
                // The curve parameter runs from 0 to 1 as the timer counts down: with 500 ms left
                // it is 1 - 500/2000 = 0.75.
                Vector2.Hermite(ref _source, ref _src_tangent, ref _destination, ref _dst_tangent, 1.0f - (1.0f * _respawn_timer / RESPAWN_TIME), out m_vPos);

                SetPos(m_vPos);

                // Once the timer passes zero the ball snaps exactly onto the destination, which
                // also covers the last frame's parameter going past 1, and reset clears
                // respawning.
                if ( _respawn_timer < 0 )
                {
                    _parent_component.spawn_cloud_puff(_destination);
                    SetPos(_destination);
                    reset();
                }
            }
            else
            {
                // Free flight: gravity is density times the gravity parameter, and velocity is
                // updated before position.
                m_vAcc.Y = GameParams.instance.get(GameParams.ParameterRef.BALL_DENSITY) * GameParams.instance.get(GameParams.ParameterRef.BALL_GRAVITY);

                m_vPrevPos = m_vPos;

                m_vVel += m_vAcc * frame_time;
                m_vPos += m_vVel * frame_time;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// The box sits at the ball's position with the truncated size, 58 by 58 at the default
        /// scale.
        /// </summary>
        public override CollisionBox collision_bounds()
        {
            collision_box.X = 0;
            collision_box.Y = 0;
            collision_box.Width = (int)_width;
            collision_box.Height = (int)_height;
            
            return collision_box;
        }

        public override float collision_bounds_y_offset()
        {
            return 0.0f;
        }

        /// <summary>
        /// A carried ball ignores wall hits. A deadly ball is consumed by the hit and respawned;
        /// otherwise horizontal velocity is reversed and scaled by the bounce parameter, vertical
        /// velocity is damped by drag, and the throw state is cleared.
        /// </summary>
        public override void horizontalCollision()
        {
            if ( m_carrier == null ) {
                if (m_deadly || m_sodeadly) {
                    _parent_component.spawn_ball(m_ball_index);
                    _parent_component.spawn_cloud_puff(m_vPos);
                }
                else {
                    m_vVel.X = -m_vVel.X * GameParams.instance.get(GameParams.ParameterRef.BALL_HORIZONTAL_BOUNCE);
                    m_vVel.Y = m_vVel.Y * GameParams.instance.get(GameParams.ParameterRef.BALL_DRAG);
                    m_deadly = false;
                    m_sodeadly = false;
                    m_thrower = null;

                    // The sound plays only above a squared speed of 30, about 5.5 units per tenth
                    // of a second, so slow contacts stay quiet.
                    if ( m_vVel.LengthSquared() > 30.0f ) {
                        playBounceSound();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of horizontalCollision for floors and ceilings with the axes swapped; collisionID
        /// is not read.
        /// </summary>
        public override void verticalCollision(uint collisionID)
        {
            if ( m_carrier == null ) {
                if (m_deadly || m_sodeadly) {
                    _parent_component.spawn_ball(m_ball_index);
                    _parent_component.spawn_cloud_puff(m_vPos);
                }
                else {
                    m_vVel.Y = -m_vVel.Y * GameParams.instance.get(GameParams.ParameterRef.BALL_VERTICAL_BOUNCE);
                    m_vVel.X = m_vVel.X * GameParams.instance.get(GameParams.ParameterRef.BALL_DRAG);
                    m_deadly = false;
                    m_sodeadly = false;
                    m_thrower = null;

                    if ( m_vVel.LengthSquared() > 30.0f ) {
                        playBounceSound();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ball to a neutral, collidable state at rest; position is left unchanged.
        /// </summary>
        public override void reset()
        {
            m_deadly = false;
            m_sodeadly = false;
            m_carrier = null;
            m_thrower = null;
            m_recently_thrown_by = null;
            _can_collide = true;
            _respawning = false;
            m_vVel = Vector2.Zero;
            m_vAcc = Vector2.Zero;
        }

        /// <summary>
        /// Starts the flight from the current position; Update moves the ball along the curve until
        /// the timer runs out.
        /// </summary>
        public void respawn_at( Vector2 destination )
        {
            _respawning = true;
            _source = m_vPos;
            _destination = destination;
            _respawn_timer = RESPAWN_TIME;
        }

        /// <summary>
        /// The camera gives a deadly ball high tracking priority and any other ball low priority.
        /// </summary>
        public override ContainCamera.e_track_priority priority()
        {
            if ( this.deadly )
                return ContainCamera.e_track_priority.HIGH;
            return ContainCamera.e_track_priority.LOW;
        }

        public override bool track_active()
        {
            return this.active;
        }

        void playBounceSound()
        {
            SoundManager.instance.playSound(SoundManager.e_sound_type.BALL_BOUNCE, audio_emitter);
        }
    }
}
