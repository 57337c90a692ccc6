using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


namespace meta.game
{
    /// <summary>
    /// Axis-aligned box whose Y grows toward Bottom, so Bottom = Y + Height.
    /// </summary>
    public struct CollisionBox
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        private Vector2 _center;
        public float Left { get { return X; } }
        public float Right { get { return X + Width; } }
        public float Top { get { return Y; } }
        public float Bottom { get { return Y + Height; } }
        public Vector2 center() {
            // For X = 10 and Width = 20, the center X is 20.
            _center.X = X + (Width / 2);
            _center.Y = Y + (Height / 2);
            return _center;
        }
    }

    /// <summary>
    /// Base for world objects. m_vPos is the top-left corner and _width/_height give the extent
    /// used by the bounds, center and camera tracking.
    /// </summary>
    public abstract class GameObject : ICollisionObject, ITrackedObject
    {
        /** Public Members **/
        public Vector2 m_vPrevPos; //old position
        public Vector2 m_vPos; //new position
        public Vector2 m_vVel;
        public Vector2 m_vAcc;
        public Vector2 origin   // the origin (0,0) of the game world according to this character, for drawing purposes.
        {
            set;
            get;
        }

        /** Private Members **/
        private bool _active;
        protected CollisionBox collision_box = new CollisionBox();
        protected bool _can_collide = true;
        public float _width, _height;
        // Fields for 3D positional audio.
        private Vector3 audio_position = new Vector3(0, 0, 0);
        private Vector3 audio_velocity = new Vector3(0, 0, 0);
        private AudioEmitter _audio_emitter = new AudioEmitter();
        private Microsoft.Xna.Framework.BoundingBox _boundingBox;
        private Vector2 _center;
        private Vector2 _dimensions;


        /// <summary>
        /// Returns the collision boundaries for the game object
        /// </summary>
        public abstract CollisionBox collision_bounds();
        public abstract float collision_bounds_y_offset();

        public GameObject()
        {
            _active = true;
        }

        public abstract void reset();

        public abstract void Draw(SpriteBatch sprite_batch, Camera game_cam);

        public abstract void horizontalCollision();

        public abstract void verticalCollision(uint collisionID);

        /// <summary>
        /// Returns a point corresponding to the top-left of the object
        /// This is necessary for some functions such as drawing, which should use the bottom left of the object as its orign
        /// </summary>
        public float x { get { return m_vPos.X; } }
        public float y { get { return m_vPos.Y; } }


        /**
         * Accessor for the private _active member
         * */
        public bool active
        {
            get
            {
                return _active;
            }
        }

        /**
         * Accessor for the _can_collide member
         * */
        public virtual new bool can_collide
        {
            get
            {
                return _can_collide;
            }
        }

        /**
         * Sets the _active member to true, assists with any necessary instructions
         * */
        public void activate()
        {
            _active = true;
        }

        /**
         * Opposite of activate
         * */
        public void deactivate()
        {
            _active = false;
        }

        public Microsoft.Xna.Framework.BoundingBox boundingBox()
        {
            // Z is never set here, so Min and Max keep Z = 0 and only X and Y matter.
            _boundingBox.Min.X = m_vPos.X;
            _boundingBox.Min.Y = m_vPos.Y;
            _boundingBox.Max.X = m_vPos.X + _width;
            _boundingBox.Max.Y = m_vPos.Y + _height;
            return _boundingBox;
        }

        public Vector2 center()
        {
            _center.X = m_vPos.X + (_width / 2);
            _center.Y = m_vPos.Y + (_height / 2);
            return _center;
        }

        public void SetPos(Vector2 newPos)
        {
            SetPos(newPos.X, newPos.Y);
        }

        public void SetPos(float x, float y)
        {
            // The previous position is set too, so anything comparing the previous and current
            // positions sees no movement across the jump.
            m_vPrevPos.X = m_vPos.X = x;
            m_vPrevPos.Y = m_vPos.Y = y;
        }

        public virtual void Update(GameTime gameTime)
        {
            // Update the AudioEmitter's position. The AudioEmitter is used for positional audio.
            audio_position.X = this.m_vPos.X;
            // Z stays 0, so positional audio only varies in the X/Y plane.
            audio_position.Y = this.m_vPos.Y;
            this._audio_emitter.Position = audio_position;

            // Update the AudioEmitter's velocity. The AudioEmitter is used for positional audio.
            audio_velocity.X = this.m_vVel.X;
            audio_velocity.Y = this.m_vVel.Y;
            this._audio_emitter.Velocity = audio_velocity;
        }

        public AudioEmitter audio_emitter
        {
            get
            {
                return _audio_emitter;
            }
        }

        /// <summary>
        /// Returns the id of the nearest platform below the point m_vPos plus the collision box
        /// center, or Stage.INVALID_COLLISION_ID if there is none.
        /// </summary>
        public virtual uint FindPlatformUnderneathObject(List<Platform> platforms)
        {
            Platform platformUnderneath = null;
            Vector2 position = this.m_vPos + collision_box.center();
            float posOffset = 0;
            foreach (Platform platform in platforms)
            {
                // Strict comparisons, so a point exactly on a platform's left or right edge does
                // not count as over it.
                if (position.X > platform.x && position.X < platform.x + platform.width)
                {
                    // Is correct
                    if (position.Y + posOffset < platform.y)
                    {
                        // And is under us
                        if (platformUnderneath == null || platformUnderneath.y > platform.y)
                        {
                            // and is closer
                            platformUnderneath = platform;
                        }
                    }
                }
            }
            if (platformUnderneath == null)
                return Stage.INVALID_COLLISION_ID;
            return platformUnderneath.id;
        }



        /**
         * plays a sound of the inputted sound type at the object's audio_emitter location.
         * */
        private void playSound(SoundManager.e_sound_type sound)
        {
            SoundManager.instance.playSound(sound, this._audio_emitter);
        }


        // Part Of ICollisionObject
        public void hideObject()
        {
            // The object is moved far off to the left. The active flag is left unchanged, so the
            // object is still tracked and updated.
            m_vPos.X = -100000;
        }


        // Part Of ITrackedObject

        /**
         * Allows the dude to track the camera
         *
         * @see dude.cs
         * */
        public virtual Vector2 position()
        {
            return m_vPos;
        }

        public virtual Vector2 dimensions()
        {
            _dimensions.X = _width;
            _dimensions.Y = _height;
            return _dimensions;
        }

        public virtual ContainCamera.e_track_priority priority()
        {
            return ContainCamera.e_track_priority.HIGH;
        }

        public virtual bool track_active()
        {
            return _active;
        }

    }
}
