/*
 * A falling corpse sprite for an angel or a devil. load picks the team texture, sizes the body
 * from it and takes the starting position and velocity. Each Update then applies tunable gravity,
 * caps the fall speed and moves the body. Collisions stop horizontal motion or all motion, and the
 * collision box is a scaled rectangle inside the drawn area. reset clears the texture and
 * deactivates the object until the next load.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using engine.ui;
using engine.input;





namespace meta.game
{
    public class DeadDude : GameObject, ITrackedObject
    {
        public static Texture2D dead_angel_tex;
        public static Texture2D dead_devil_tex;
        Texture2D _current_texture;
        float _scale;
        EXOrientation _orientation;

        public DeadDude()
        {
            reset();
        }

        public override void reset()
        {
            _current_texture = null;
            deactivate();
        }

        public void load(e_team team, float scale, ref Vector2 start_pos, ref Vector2 start_vel)
        {
            if (team == e_team.ANGEL)
            {
                _current_texture = DeadDude.dead_angel_tex;
            }
            else if (team == e_team.DEVIL)
            {
                _current_texture = DeadDude.dead_devil_tex;
            }

            _scale = scale;
            
            // The drawn size is 70% of the texture at the given scale, and the collision box uses
            // the same 0.7 factor.
            _width = 0.7f * _current_texture.Width * _scale;
            _height = 0.7f * _current_texture.Height * _scale;
            
            m_vPos = start_pos;
            m_vVel = start_vel;

            // Facing follows horizontal velocity, and zero counts as right. Right-facing bodies
            // are drawn flipped, so the textures face left.
            _orientation = (m_vVel.X < 0) ? EXOrientation.eLeft : EXOrientation.eRight;

            activate();
        }

        public override void Draw(SpriteBatch spriteBatch, Camera game_cam)
        {
            spriteBatch.Draw(
                _current_texture, 
                game_cam.calculate_draw_rectangle(m_vPos.X, m_vPos.Y, _width, _height), 
                null, 
                Color.White, 
                0.0f,
                Vector2.Zero,
                _orientation == EXOrientation.eLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally,
                0.0f);

            // Draws the collision box in magenta when the debug parameter is exactly 1.
            if (GameParams.instance.get(GameParams.ParameterRef.COLLISION_DEBUG) == 1.0f)
            {
                CollisionBox draw_me = collision_bounds();
                spriteBatch.Draw(BaseGameComponent.pixel,
                    game_cam.calculate_draw_rectangle(
                    m_vPos.X + draw_me.X,
                    m_vPos.Y + draw_me.Y,
                    draw_me.Width, draw_me.Height),
                    null,
                    Color.Magenta,
                    0.0f,
                    Vector2.Zero,
                    SpriteEffects.None,
                    0.0f);
            }
        }

        public override void Update(GameTime gameTime)
        {
            m_vPrevPos = m_vPos;

            //add gravity
            m_vAcc.Y = GameParams.instance.get(GameParams.ParameterRef.DEAD_DUDE_GRAVITY);
            
            base.Update(gameTime);
            
            // Milliseconds are divided by 100, so a 16 ms frame gives dT = 0.16.
            float dT = gameTime.ElapsedGameTime.Milliseconds / 100.0f;
            
            // Velocity is updated before position, so this frame's gravity already moves the body.
            m_vVel += m_vAcc * dT;
            
            // Caps only downward (positive Y) speed; upward speed has no limit.
            m_vVel.Y = Math.Min(m_vVel.Y, GameParams.instance.get(GameParams.ParameterRef.DUDE_TERMINAL_VELOCITY_Y));

            m_vPos += m_vVel * dT;
        }

        public override void horizontalCollision() 
        {
            m_vVel.X = 0;
        }
        
        public override void verticalCollision(uint collisionID)
        {
            // A vertical hit stops the body completely, not just vertically.
            m_vVel = Vector2.Zero;
        }

        public override CollisionBox collision_bounds()
        {
            // At scale 1 the box is X 15.4, Y 11.9, width 57.4 and height 74.2, relative to
            // m_vPos.
            collision_box.X = 22.0f * _scale * 0.7f;
            collision_box.Y = collision_bounds_y_offset();
            collision_box.Width = 82.0f * _scale * 0.7f;
            collision_box.Height = 106.0f * _scale * 0.7f;

            return collision_box;
        }

        public override float collision_bounds_y_offset() 
        {
            return 17.0f * _scale * 0.7f;
        }

        public override ContainCamera.e_track_priority priority()
        {
            return ContainCamera.e_track_priority.HIGH;
        }

        public override bool track_active()
        {
            return false;
        }
    }
}
