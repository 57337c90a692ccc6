/*
 * Simulates one player-controlled flying character in a ball-throwing game: it reads the left
 * stick, A button and right trigger, moves by acceleration, velocity and drag, and draws its
 * sprite from a per-team texture set. Catching, carrying and throwing a ball, being knocked back
 * or killed by one, and growing through power levels all run through the same per-frame Update.
 * The stage's collision code reports hits back through horizontalCollision and verticalCollision,
 * which set the platform state that the next Update reads and then clears. Sound, rumble, the
 * dead-body object and ball respawns are handed off to shared singletons.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using System;


namespace meta.game
{
    /// <summary>
    /// A player avatar that the camera tracks. It keeps a power level that grows when its thrown
    /// balls hit others and sets its size, sounds and collision box. m_vPos is the top-left of the
    /// sprite, so growth shifts the position upward to keep the feet in place.
    /// </summary>
    public class Dude : GameObject, ITrackedObject
    {
		// Default scale
	    private static readonly float m_scale = 0.7f;

		/// <summary>
		/// Size at power 0, saved once in the constructor; every resize multiplies these by
		/// growth_scale.
		/// </summary>
		private float original_width;
		private float original_height;

		private PlayerIndex m_controlling_player;

		/// <summary>
		/// Sprites indexed first by model, then by e_frames. Both arrays must be filled before any
		/// Dude is constructed, because the constructor reads angel_tex[0][0].
		/// </summary>
		public static Texture2D[][] angel_tex;
		public static Texture2D[][] devil_tex;

		/// <summary>
		/// The frame set for this dude's team and model, chosen by set_player. It is null until
		/// then, so Draw must not run before set_player.
		/// </summary>
		private Texture2D[] tex_array;

		private bool m_onPlatform = false;

		/// <summary>
		/// Set on the first jump and cleared only when the dude stands on a platform with A
		/// released. While it is set, holding A glides instead of jumping again.
		/// </summary>
		private bool m_jumping = false;

		/// <summary>
		/// Glide boosts used since the last landing; at most 3 per airtime.
		/// </summary>
		private int m_glidedNum = 0;

		private bool m_gliding = false;

		private Ball m_carried_ball = null;

		private Vector2 m_vPrevStickPos;
		private Vector2 m_vStickPos;
		/// <summary>
		/// Largest per-frame stick movement seen recently, a measure of flick speed that scales
		/// throw strength. It falls back to 0 after the stick rests for throwStickTimerWait ms.
		/// </summary>
		private float throwStickDiff = 0;
		/// <summary>
		/// Static, so all dudes share one value; Update overwrites it from GameParams every frame.
		/// </summary>
		private static int throwStickTimerWait = 500;
		private int throwStickTimer = 0;
		private Vector2 throwVector = Vector2.Zero;

		/// <summary>
		/// Milliseconds left in the catch window, then in the cooldown that follows it; each counts
		/// down to zero or below.
		/// </summary>
		private int _catchWindowTimer = 0;
		private int _catchCooldownTimer = 0;

		private int _pickupWindowTimer = 0;

		/// <summary>
		/// Power level, 0 up to DUDE_MAX_POWER; several checks here compare it against 3 directly.
		/// </summary>
		private int m_power = 0;

		private bool m_alive = true;

		private bool m_hit = false;

		/// <summary>
		/// Milliseconds left in the hit stun, counted down in Update while alive.
		/// </summary>
		private int m_hit_cooldown = 0;

		private bool m_taunt = false;
		private int m_taunt_timer = 0;

		private bool m_grow = false;
		private int m_grow_timer = 0;

		private bool m_shrink = false;
		private int m_shrink_timer = 0;

		private Color aura_color = Color.White;
		/// <summary>
		/// Step added to the aura alpha each Draw; it flips sign at the ends of the pulse.
		/// </summary>
		private int aura_delta = -1;

		private e_team _team;

		private EXOrientation m_eXOrientation;

		/// <summary>
		/// Sound handle for the looping max-power hum, or -1 when none is playing.
		/// </summary>
		int _hum_sound_handle = -1;

		/// <summary>
		/// Set by SetDudePowerToMax. Update then raises power toward 3, and throwBall skips the
		/// shrink back to 0.
		/// </summary>
		private bool _dude_set_to_max_power = false;

        /// <summary>
        /// Platform state as of the previous Update, compared with m_onPlatform to raise the
        /// one-frame land and leave flags.
        /// </summary>
        private bool _HasBeenOnPlatform = false;
        private bool _LeftPlatformThisFrame = false;
        private bool _LandedOnPlatformThisFrame = false;
        private uint _CurrentPlatformID = 0;

        public bool isOnPlatform { get { return m_onPlatform; } }

        public bool has_ball { get { return m_carried_ball != null; } }

        public bool LeftPlatformThisFrame { get { return _LeftPlatformThisFrame; } }

        public bool LandedOnPlatformThisFrame { get { return _LandedOnPlatformThisFrame; } }

        public uint CurrentPlatformID { get { return _CurrentPlatformID; } }

		/// <summary>
		/// The flap counter moves back and forth between 0 and 3 frame lengths; flapDir is +1 going
		/// up and -1 coming down.
		/// </summary>
		private float flapCounter = 0;
		private float flapFrameTime = 1;
		private int flapDir = 1;

		private Vector2 _carry_pos = new Vector2();

        /// <summary>
        /// reset() runs before original_width and original_height are set, so its resize gives a
        /// size of zero. The two lines after it then set the real size from the angel texture,
        /// which has to be loaded by then. Every dude starts facing left.
        /// </summary>
        public Dude(PlayerIndex controller)
        {
            m_controlling_player = controller;
            reset();
            _width = angel_tex[0][0].Width * m_scale;
            _height = angel_tex[0][0].Height * m_scale;
			original_width = _width;
			original_height = _height;
            m_eXOrientation = EXOrientation.eLeft;
        }

        public override void reset()
        {
            m_jumping = false;
            m_carried_ball = null;
			_catchWindowTimer = 0;
            _pickupWindowTimer = 0;
            m_power = 0;
            m_alive = true;
            m_hit = false;
            m_hit_cooldown = 0;
			resize_dude();
			if (_hum_sound_handle != -1)
			{
				stopDeadlyHumSound();
			}
			_hum_sound_handle = -1;
			_dude_set_to_max_power = false;
            _HasBeenOnPlatform = false;
            _CurrentPlatformID = 0;
        }

		public void set_player(e_team team, e_model model)
		{
			// model indexes the team's texture array directly, so it must be within that array's
			// range. A team other than ANGEL or DEVIL leaves tex_array unchanged.
			_team = team;
			if (team == e_team.ANGEL)
			{
				tex_array = angel_tex[(int)model];
			}
			else if (team == e_team.DEVIL)
			{
				tex_array = devil_tex[(int)model];
			}
		}

		public void hit(Ball ball)
		{
			// Knockback replaces the current velocity outright. It is the ball's velocity scaled
			// by BALL_BLASTITUDE, and any queued acceleration is dropped.
			m_vVel = ball.m_vVel * GameParams.instance.get(GameParams.ParameterRef.BALL_BLASTITUDE);
			m_vAcc = Vector2.Zero;
			if (ball.sodeadly)
			{
				// A deadly ball kills unless this is a team game and the thrower is a teammate.
				// Friendly deadly hits fall through to an ordinary hit.
				if (BaseGameComponent.instance.game_type != e_game_type.TEAM || ball.thrower.team != _team)
				{
					m_alive = false;
					m_vAcc.X = 0;
					((DeadDude)BaseGameComponent.instance.game_objects[(int)e_object_type.DEAD_DUDE0 + (int)m_controlling_player]).load(_team, growth_scale(m_power), ref m_vPos, ref m_vVel);
					playDeathSound();
					if (m_carried_ball != null)
					{
						((MainGameComponent)BaseGameComponent.instance.current_component).spawn_ball(m_carried_ball.index);
						m_carried_ball = null;
					}
					if (_hum_sound_handle != -1)
					{
						stopDeadlyHumSound();
					}
					((MainGameComponent)BaseGameComponent.instance.current_component).onPlayerDeath(m_vPos);
					// Returning here skips the hit stun, rumble and power credit below; a kill
					// gives the thrower no power.
					return;
				}
			}
			m_hit = true;
			m_hit_cooldown = (int)GameParams.instance.get(GameParams.ParameterRef.DUDE_HIT_COOLDOWN);
			playHitSound();
			// The stun length and hit sound depend on m_power before any change, because this
			// dude's own power is not touched.
			engine.input.c_input_manager.controller(m_controlling_player).StartRumble(1, .5f, 3.0f);
			// The thrower gains one power level unless the ball was self-thrown or, in a team
			// game, thrown by a teammate. The early return keeps team hits from growing the
			// thrower.
			if (ball.thrower != this)
			{
				if (BaseGameComponent.instance.game_type == e_game_type.TEAM && ball.thrower.team == team)
				{
					return;
				}
				ball.thrower.add_to_power(1);
			}
		}

		public void latchOn(Ball ball)
		{
			// The catch sound plays only if the ball came from another player; picking up a ball
			// with no thrower, or one's own, is silent.
			m_carried_ball = ball;

            if (ball.thrower != null && ball.thrower != this)
            {
                playCatchSound();
            }

			// A dead dude cannot keep a ball it latches onto. The ball is respawned by index, and
			// a cloud puff appears where it was.
			if (!m_alive)
			{
                // Ball is "stolen" when a dude dies while carrying it
				m_carried_ball = null;

				((MainGameComponent)BaseGameComponent.instance.current_component).spawn_ball(ball.index);
				((MainGameComponent)BaseGameComponent.instance.current_component).spawn_cloud_puff(ball.position());
			}
		}

		public void throwBall()
		{
			// A throw needs the stick pushed at least BALL_MIN_THROW_LENGTH from center. A smaller
			// push returns without throwing, and the ball stays carried.
			if (m_vStickPos.Length() < GameParams.instance.get(GameParams.ParameterRef.BALL_MIN_THROW_LENGTH))
			{
				return;
			}
			// Throw speed runs from BALL_THROW_SPEED_MIN to MAX according to flick speed, clamped
			// to 0..1. For example, with MIN 10, MAX 30 and a flick of 0.5, the speed factor is 10
			// + 0.5 × 20 = 20. A stick at (1, 0) then gives a throw vector of (20, 0).
			float throwDiff = Math.Max(0, Math.Min(1.0f, throwStickDiff)) * (GameParams.instance.get(GameParams.ParameterRef.BALL_THROW_SPEED_MAX) - GameParams.instance.get(GameParams.ParameterRef.BALL_THROW_SPEED_MIN));
			throwVector = m_vStickPos * (GameParams.instance.get(GameParams.ParameterRef.BALL_THROW_SPEED_MIN) + throwDiff);
			// Shifts the Y component in proportion to horizontal speed. The sign of the shift
			// comes from BALL_VERTICAL_ADJUST in world coordinates, where Y grows downward.
			throwVector.Y += Math.Abs(throwVector.X) * GameParams.instance.get(GameParams.ParameterRef.BALL_VERTICAL_ADJUST);
			// The ball is thrown as deadly only when power equals DUDE_MAX_POWER at the moment of
			// the throw.
			m_carried_ball.throwBall(throwVector, m_power == GameParams.instance.get(GameParams.ParameterRef.DUDE_MAX_POWER));
			playThrowSound();
			// A normal dude at power 3 spends all its power on the throw. It drops to 0, starts
			// the shrink animation and stops the hum. A dude forced to max keeps its power.
			if (m_power == 3 && !_dude_set_to_max_power)
			{
				m_power = 0;
				m_shrink = true;
				m_shrink_timer = (int)GameParams.instance.get(GameParams.ParameterRef.SHRINK_TIME);
				stopDeadlyHumSound();
				_hum_sound_handle = -1;
			}
			m_carried_ball = null;
		}

		/// <summary>
		/// Power never rises past DUDE_MAX_POWER, even for a dude that keeps max power after a
		/// throw.
		/// </summary>
		public void add_to_power(int power)
		{
			// Dead dudes and dudes already at the cap gain nothing, so a call with power 1 never
			// pushes m_power past DUDE_MAX_POWER.
			if (!m_alive || m_power >= GameParams.instance.get(GameParams.ParameterRef.DUDE_MAX_POWER))
			{
				return;
			}
			m_power += power;
			m_grow = true;
			m_grow_timer = (int)GameParams.instance.get(GameParams.ParameterRef.GROW_TIME);
			// Lifts the top-left position by the height gained, so the growing sprite rises from
			// its feet. Each level adds 0.3 to the scale, so a dude 100 units tall at power 0
			// moves up 30.
			m_vPos.Y -= original_height * (growth_scale(m_power) - growth_scale(m_power - 1));
			playGrowSound();
			m_taunt = true;
			// The taunt sound is delayed by TAUNT_DELAY and played from Update once the timer
			// passes zero.
			m_taunt_timer = (int)GameParams.instance.get(GameParams.ParameterRef.TAUNT_DELAY);
			if (m_power == GameParams.instance.get(GameParams.ParameterRef.DUDE_MAX_POWER))
			{
				playDeadlyHumSound();
			}
		}

		private int FlapFrame()
		{
			// Clamped so the frame index stays 0..2 and the wing frame stays within FALL..FALL3.
			return Math.Max(0, Math.Min(2, (int)(flapCounter / flapFrameTime)));
		}

		private void UpdateFlap(float frameTime)
		{
			// The frame time is re-read each call, so changing DUDE_FLAP_SPEED takes effect
			// mid-flap.
			flapFrameTime = GameParams.instance.get(GameParams.ParameterRef.DUDE_FLAP_SPEED);
			flapCounter += flapDir * frameTime;
			// Bounces the counter between 0 and 3 × flapFrameTime. FlapFrame clamps to 2, so the
			// last wing frame holds while the counter crosses the top of its range.
			if (flapDir > 0 && flapCounter / flapFrameTime > 3)
			{
				flapCounter = 3 * flapFrameTime;
				flapDir = -1;
			}
			if (flapDir < 0 && flapCounter < 0)
			{
				flapCounter = 0;
				flapDir = 1;
			}
		}

		public override void Draw(SpriteBatch spriteBatch, Camera game_cam)
		{
			Texture2D tex;
			Color color = Color.White;
			// A dead dude is drawn translucent; white's alpha drops from 255 to 105.
			if (!m_alive)
			{
				color.A -= 150;
			}
			// Frame choice in priority order: hit, then catch window, then catch cooldown (both
			// only when empty-handed), then gliding, then falling, rising or standing, judged by
			// the sign of vertical velocity.
			if (m_hit)
			{
				tex = tex_array[(int)e_frames.HIT];
			}
			else if (_catchWindowTimer > 0 && m_carried_ball == null)
			{
				tex = tex_array[(int)e_frames.CATCH];
			}
			else if (_catchCooldownTimer > 0 && m_carried_ball == null)
			{
				tex = tex_array[(int)e_frames.WHIFF];
			}
			else if (m_gliding)
			{
				tex = tex_array[(int)e_frames.FALL + FlapFrame()];
			}
			else if (m_vVel.Y > 0)
			{
				tex = tex_array[(int)e_frames.FALL];
			}
			else if (m_vVel.Y < 0)
			{
				tex = tex_array[(int)e_frames.JUMP];
			}
			else
			{
				tex = tex_array[(int)e_frames.ALIVE];
			}

			// The pulsing aura is drawn only at power 3, behind the sprite.
			if (m_alive && (m_power == 3))
			{
				// With aura_delta at -1, the byte cast wraps to 255 and the byte addition wraps
				// again, so alpha drops by 1 each frame. Alpha runs from 255 down to 99, flips,
				// climbs back to 255 and flips again.
				aura_color.A += (byte)aura_delta;
				if (aura_color.A < 100 || aura_color.A > 254)
				{
					aura_delta = -1 * aura_delta;
				}
				// The aura rectangle is twice the sprite size and shifted back by half a sprite,
				// so it is centered on the sprite.
				spriteBatch.Draw(tex_array[(int)e_frames.AURA], 
					game_cam.calculate_draw_rectangle(
						m_vPos.X - _width/2f, 
						m_vPos.Y - _height/2f, 
						2 * _width, 
						2 * _height), 
					null, aura_color, 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);
			}

			// The art faces left; a right-facing dude is drawn mirrored.
			spriteBatch.Draw(
				tex,
				game_cam.calculate_draw_rectangle(m_vPos.X, m_vPos.Y, _width, _height ),
				null,
				color,
				0.0f,
				Vector2.Zero,
				m_eXOrientation == EXOrientation.eLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally,
				0.0f );

            if (GameParams.instance.get(GameParams.ParameterRef.COLLISION_DEBUG) == 1f)
            {
		        // The debug box is green during a catch window, red during the cooldown and
		        // magenta otherwise.
		        Color catchColor = (_catchWindowTimer > 0 ? Color.Green : (_catchCooldownTimer > 0 ? Color.Red : Color.Magenta));
                CollisionBox cb = collision_bounds();
                spriteBatch.Draw(BaseGameComponent.pixel, game_cam.calculate_draw_rectangle(
                        m_vPos.X + cb.X, 
                        m_vPos.Y + cb.Y, 
                        cb.Width, 
                        cb.Height), null, catchColor, 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);
            }
		}

		public override void Update(GameTime gameTime)
		{
			// add_to_power raises m_power inside the loop, and the bound 3 - m_power is re-read
			// each pass. From power 0 this adds two levels this frame and the last one next frame.
			// Each call also restarts the grow animation and lifts the position.
			if (_dude_set_to_max_power && m_power != 3)
			{
				for (int i = 0; i < 3 - m_power; i++)
				{
					add_to_power(1);
				}
			}

            // The land and leave flags stay true for one Update only. The jump branch can also set
            // the leave flag later in this same call.
            _LeftPlatformThisFrame = false;
            _LandedOnPlatformThisFrame = false;
            if (_HasBeenOnPlatform && ! m_onPlatform)
            {
                _LeftPlatformThisFrame = true;
                _HasBeenOnPlatform = false;
            }
            else if( !_HasBeenOnPlatform && m_onPlatform)
            {
                _LandedOnPlatformThisFrame = true;
                _HasBeenOnPlatform = true;
            }

			m_vPrevPos = m_vPos;
			m_vPrevStickPos = m_vStickPos;
			m_vStickPos.X = engine.input.c_input_manager.controller(m_controlling_player).ThumbStickLeftX;
			// A pad reports up as positive Y; the world's Y grows downward.
			m_vStickPos.Y = -engine.input.c_input_manager.controller(m_controlling_player).ThumbStickLeftY;
			// The length of the stick's movement since the last frame is the flick speed. A new
			// peak is kept and restarts the rest timer.
			float newStickDiff = (m_vStickPos - m_vPrevStickPos).Length();
			if (newStickDiff > throwStickDiff)
			{
				throwStickDiff = newStickDiff;
				throwStickTimer = 0;
			}
			else if (newStickDiff <= .01f && throwStickTimer < throwStickTimerWait)
			{
				throwStickTimer += gameTime.ElapsedGameTime.Milliseconds;
			}
			throwStickTimerWait = (int)GameParams.instance.get(GameParams.ParameterRef.BALL_THROW_TIMER_WAIT);
			if (throwStickTimer >= throwStickTimerWait)
			{
				throwStickDiff = 0;
			}

			// The vertical acceleration is rebuilt from gravity every frame. Jump and glide
			// changes below therefore act for this one frame only.
			if (m_hit)
			{
				m_vAcc.Y = GameParams.instance.get(GameParams.ParameterRef.DUDE_HIT_GRAVITY);
			}
			else
			{
				m_vAcc.Y = GameParams.instance.get(GameParams.ParameterRef.DUDE_GRAVITY);
			}

			// aState is true while A is released; aJustPressed is only the frame the button went
			// down.
			bool aState = engine.input.c_input_manager.controller(m_controlling_player).AButtonState == ButtonState.Released;
			bool aPressed = engine.input.c_input_manager.controller(m_controlling_player).AButtonState == ButtonState.Pressed;
			bool aJustPressed = engine.input.c_input_manager.controller(m_controlling_player).APressed;

            // The right trigger does double duty: with a ball it throws; without one it opens
            // catch and pickup windows. A new catch window waits until both the window and its
            // cooldown have run out.
            if (m_carried_ball != null && engine.input.c_input_manager.controller(m_controlling_player).RightTriggerPressed)
            {
				throwBall();
            }

            else if ( m_carried_ball == null && engine.input.c_input_manager.controller(m_controlling_player).RightTriggerPressed )
            {
                if (_catchCooldownTimer <= 0 && _catchWindowTimer <= 0)
                {
                    startCatchWindow(gameTime);
                }
                if (_pickupWindowTimer <= 0)
                {
                    startPickupWindow(gameTime);
                }
            }
			
			updateCatchWindow(gameTime);
            updatePickupWindow(gameTime);

			if (m_alive && m_hit)
			{
				m_hit_cooldown -= gameTime.ElapsedGameTime.Milliseconds;
				if (m_hit_cooldown< 0)
				{
					m_hit = false;
				}
			}
			// Steering acceleration comes from the raw stick X, with air control and ground
			// control tuned separately. There is no steering while stunned.
			if (!m_hit)
			{
				if (!m_onPlatform)
				{
					m_vAcc.X = engine.input.c_input_manager.controller(m_controlling_player).ThumbStickLeftX * GameParams.instance.get(GameParams.ParameterRef.DUDE_AIR_ACCELERATION);
				}
				else
				{
					m_vAcc.X = engine.input.c_input_manager.controller(m_controlling_player).ThumbStickLeftX * GameParams.instance.get(GameParams.ParameterRef.DUDE_ACCELERATION);
				}
			}
			// Resetting jump state needs both a platform and a released A. Holding A through a
			// landing therefore keeps m_jumping set and does not start a new jump.
			if (aState && m_onPlatform)
			{
                m_jumping = false;
			    m_glidedNum = 0;
			}

			m_gliding = false;

			// press A to jump, allow buffer: Hold down 'A' while in air to 'glide'
			if (aJustPressed || (aPressed && m_jumping))
			{
				// m_jumping is only cleared on a platform, so a dude that walks off a ledge
				// without jumping can still jump once in the air.
				if (!m_jumping)
				{
					m_jumping = true;
					// The jump is a single frame of extra upward acceleration. With a 16 ms frame,
					// dt is 0.16, so the velocity change is 0.16 × DUDE_JUMP_ACCELERATION.
					m_vAcc.Y -= GameParams.instance.get(GameParams.ParameterRef.DUDE_JUMP_ACCELERATION);
                    if( m_onPlatform )
                    {
                        _HasBeenOnPlatform = false;
                        _LeftPlatformThisFrame = true;
                    }
					playJumpSound();
				}
				// only glide on the way down
				else if(m_vVel.Y > 0 && m_glidedNum < 3)
				{
                    // when you just press A, give a stop boost to make timing soaring sweet spot easier
                    if( aJustPressed )
                    {
                        // A fresh press during a fall stops the fall and uses one of the 3 glide
                        // boosts. Holding A afterwards keeps gliding without using more.
                        m_vVel.Y = 0;
                        m_glidedNum++;
                    }
				    // Cancels DUDE_GLIDE_FACTOR of gravity for this frame and damps horizontal
				    // acceleration and speed while gliding.
				    m_vAcc.Y -= GameParams.instance.get(GameParams.ParameterRef.DUDE_GRAVITY) * GameParams.instance.get(GameParams.ParameterRef.DUDE_GLIDE_FACTOR);
					m_vAcc.X *= GameParams.instance.get(GameParams.ParameterRef.DUDE_GLIDE_X_FACTOR);
					m_vVel.X *= GameParams.instance.get(GameParams.ParameterRef.DUDE_GLIDE_DRAG);
					m_gliding = true;
				}
			}

			if (m_alive)
			{
				m_taunt_timer -= gameTime.ElapsedGameTime.Milliseconds;
				if (m_taunt && m_taunt_timer < 0)
				{
					m_taunt = false;
					playTauntSound();
				}
			}
			// Grow and shrink timers keep counting down even when idle. Only the flags decide
			// whether a resize runs.
			m_grow_timer -= gameTime.ElapsedGameTime.Milliseconds;
			if (m_grow)
			{
				// Collisions are turned off for the whole growth animation, and resize_dude zeroes
				// motion each frame, so the dude hangs in place until it finishes. When the timer
				// passes zero, the size snaps to the exact scale for the current power.
				_can_collide = false;
				resize_dude(m_power - 1, m_power, m_grow_timer, (int)GameParams.instance.get(GameParams.ParameterRef.GROW_TIME));
				if(m_grow_timer < 0)
				{
					m_grow = false;
					_can_collide = true;
					resize_dude();
				}
			}
			m_shrink_timer -= gameTime.ElapsedGameTime.Milliseconds;
			if (m_shrink)
			{
				// The shrink always animates from the max-power size down to power 0, matching the
				// drop to 0 in throwBall.
				resize_dude((int)GameParams.instance.get(GameParams.ParameterRef.DUDE_MAX_POWER), 0, m_shrink_timer, (int)GameParams.instance.get(GameParams.ParameterRef.SHRINK_TIME));
				if (m_shrink_timer < 0)
				{
					m_shrink = false;
					resize_dude();
				}
			}
			base.Update(gameTime);

			// apply acceleration
			float dt = gameTime.ElapsedGameTime.Milliseconds / 100.0f;
			m_vVel += m_vAcc * dt;
			
			// cap Y velocity at terminal velocity down
			if (!m_hit)
			{
				// Only downward speed is capped; upward speed is unlimited. A stunned dude is not
				// capped at all, so knockback keeps its full speed.
				m_vVel.Y = System.Math.Min(m_vVel.Y, GameParams.instance.get(GameParams.ParameterRef.DUDE_TERMINAL_VELOCITY_Y));
			
				if (!m_onPlatform)	// If in the air, cap X Velocity.  If running, normal speed rules apply
				{
					// While upwards, air-x-terminal velocity uses full acceleration_x value. While gliding, 
					// we let it fall to a lesser cap
					float gMultiplier = ((aPressed) && m_vVel.Y > 0) ? GameParams.instance.get(GameParams.ParameterRef.DUDE_GLIDE_X_FACTOR) : 1.0f;

					if (m_vVel.X > 0)
					{
						m_vVel.X = System.Math.Min(GameParams.instance.get(GameParams.ParameterRef.DUDE_TERMINAL_VELOCITY) * gMultiplier, m_vVel.X);
					}
					else
					{
						m_vVel.X = System.Math.Max(-1 * GameParams.instance.get(GameParams.ParameterRef.DUDE_TERMINAL_VELOCITY) * gMultiplier, m_vVel.X);
					}
				}
			}

			// apply velocity
			m_vPos += m_vVel * dt;	
			// apply drag
			if (!m_onPlatform)
			{
				// Drag is applied after the move, so it shapes next frame's speed. Air and ground
				// use separate factors.
				m_vVel.X *= GameParams.instance.get(GameParams.ParameterRef.DUDE_AIR_DRAG);
			}
			else
			{
				m_vVel.X *= GameParams.instance.get(GameParams.ParameterRef.DUDE_DRAG);
			}

			// Facing follows the sign of horizontal velocity; a speed of exactly zero faces right.
			m_eXOrientation = m_vVel.X < 0 ? EXOrientation.eLeft : EXOrientation.eRight;
			// Cleared after every move. Only verticalCollision sets it back to true, so the dude
			// counts as airborne unless a landing is reported before the next Update.
			m_onPlatform = false;

			UpdateFlap(dt);
		}

		private void startCatchWindow(GameTime gameTime)
		{
			_catchWindowTimer = (int)GameParams.instance.get(GameParams.ParameterRef.CATCH_WINDOW);
		}

		private void updateCatchWindow(GameTime gameTime)
		{
			if (_catchWindowTimer > 0)
			{
				// When the window runs out, the cooldown starts. The cooldown only counts down
				// once the window is over, so the two never run together.
				_catchWindowTimer -= gameTime.ElapsedGameTime.Milliseconds;

				if( _catchWindowTimer <= 0 ) {
					_catchCooldownTimer = (int)GameParams.instance.get(GameParams.ParameterRef.CATCH_COOLDOWN);
				}
			}
            else if (_catchCooldownTimer > 0)
            {
                _catchCooldownTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }
		}

        public bool isCatching()
        {
            return _catchWindowTimer > 0;
        }

        private void startPickupWindow(GameTime gameTime)
        {
            _pickupWindowTimer = (int)GameParams.instance.get(GameParams.ParameterRef.PICKUP_WINDOW);
        }

        private void updatePickupWindow(GameTime gameTime)
        {
            // The pickup window has no cooldown; the trigger can reopen it as soon as it expires.
            if (_pickupWindowTimer > 0)
            {
                _pickupWindowTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        public bool isPickingUp()
        {
            return _pickupWindowTimer > 0;
        }

		public bool isHit()
		{
			return m_hit;
		}

		public bool isAlive()
		{
			return m_alive;
		}

        public int power
        {
            get { return m_power; }
        }

		public e_team team
		{
			get { return _team; }
		}

		public override void horizontalCollision()
		{
			// A stunned dude moving faster than 10 bounces off walls, reversed and scaled by
			// DUDE_BOUNCITUDE. Otherwise horizontal motion simply stops.
			if (Math.Abs(m_vVel.X) > 10 && m_hit)
			{
				m_vVel.X *= -1 * GameParams.instance.get(GameParams.ParameterRef.DUDE_BOUNCITUDE);
			}
			else
			{
				m_vVel.X = 0;
			}
		}

		public override void verticalCollision(uint collisionID)
		{
            // The platform ID is kept until another valid ID arrives; reset sets it back to 0.
            if(collisionID != Stage.INVALID_COLLISION_ID)
            {
                _CurrentPlatformID = collisionID;
            }

			// Only a downward-moving contact counts as standing, so bumping a ceiling while rising
			// does not ground the dude.
			if (m_vVel.Y > 0)
			{
				m_onPlatform = true;
			}
			if (m_vVel.Y > 10)
			{
				playLandSound();
			}
			if (Math.Abs(m_vVel.Y) > 10.0f)
			{
				// Rumble grows with power: 1.0 at power 0 up to 1.99 at power 3.
				engine.input.c_input_manager.controller(m_controlling_player).StartRumble(1, 0, 1.0f + (.33f * m_power));
				if (m_hit)
				{
					// A stunned dude hitting hard bounces vertically and keeps that velocity. It
					// may still be marked as on a platform from the check above.
					m_vVel.Y *= -1 * GameParams.instance.get(GameParams.ParameterRef.DUDE_BOUNCITUDE);
					return;
				}
			}
			m_vVel.Y = 0.0f;
		}

		private void resize_dude()
		{
			// Snaps the size to the exact scale for the current power.
			_width = original_width * growth_scale(m_power);
			_height = original_height * growth_scale(m_power);
		}

		private void resize_dude(int old_power, int new_power, int current_time, int total_time)
		{
			// The timer counts down, so at current_time = total_time the size matches old_power,
			// and at 0 it matches new_power. For example, growing from 0 to 1 halfway through
			// gives a scale of 1.15.
			_width = original_width * MathHelper.Lerp(growth_scale(new_power), growth_scale(old_power), 1.0f * current_time / total_time);
			_height = original_height * MathHelper.Lerp(growth_scale(new_power), growth_scale(old_power), 1.0f * current_time / total_time);
			// During growth (but not shrinking), motion is zeroed every frame so the dude stays
			// put while it enlarges.
			if (new_power > old_power)
			{
				m_vAcc = Vector2.Zero;
				m_vVel = Vector2.Zero;
			}
		}

		public EXOrientation XOrientation { get { return m_eXOrientation; } }

        public override CollisionBox collision_bounds()
        {
            // The box is offset inside the sprite and scales with power. At power 0 it starts at X
            // 15.4 and Y 11.9 and is 57.4 wide by 74.2 tall; at power 3 each figure is 1.9 times
            // larger.
            collision_box.X = 22 * growth_scale(m_power) * m_scale;
            collision_box.Y = collision_bounds_y_offset();
            collision_box.Width = 82 * growth_scale(m_power) * m_scale;
            collision_box.Height = 106 * growth_scale(m_power) * m_scale;
            return collision_box;
        }

        public override float collision_bounds_y_offset()
        {
            return 17 * growth_scale(m_power) * m_scale;
        }

		private float growth_scale(int power)
		{
			// The scale grows linearly by 0.3 per level: 1.0, 1.3, 1.6 and 1.9 for powers 0 to 3.
			// The float divisor keeps the fraction.
			return (1.0f + (3 * power / 10f));
		}

        public void UpdateCarryPos( float width, float height )
        {
            // The carry point is a fraction of the sprite's width and height. It is mirrored
            // horizontally for a left-facing dude, so 0.8 becomes 0.2.
            float carry_x = GameParams.instance.get(GameParams.ParameterRef.DUDE_BALL_CARRY_X);
            float carry_y = GameParams.instance.get(GameParams.ParameterRef.DUDE_BALL_CARRY_Y);

            if (XOrientation == EXOrientation.eLeft)
            {
                carry_x = 1.0f - carry_x;
            }

            BoundingBox cb = boundingBox();
            // Subtracting half the ball's size centers a ball of the given width and height on the
            // carry point, measured from the bounding box's minimum corner.
            _carry_pos.X = cb.Min.X + _width * carry_x - width / 2.0f;
            _carry_pos.Y = cb.Min.Y + _height * carry_y - height / 2.0f;
        }

        public Vector2 CarryPos { get { return _carry_pos; } }

        /// <summary>
        /// The containing camera gives dudes high tracking priority.
        /// </summary>
        public override ContainCamera.e_track_priority priority()
        {
            return ContainCamera.e_track_priority.HIGH;
        }

        public override bool track_active()
        {
            return active;
        }

		private void playDeadlyHumSound()
		{
			// The handle is saved so the hum can be stopped later. Another team plays nothing and
			// leaves the handle unchanged.
			if (_team == e_team.ANGEL)
			{
				_hum_sound_handle = SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SODEADLY_HUM, audio_emitter);
			}
			else if (_team == e_team.DEVIL)
			{
				_hum_sound_handle = SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SODEADLY_HUM, audio_emitter);
			}
		}

		/// <summary>
		/// Callers check or clear _hum_sound_handle around this call; this method does not reset
		/// it.
		/// </summary>
		private void stopDeadlyHumSound()
		{
			SoundManager.instance.stopSound(_hum_sound_handle);
		}

		private void playGrowSound()
		{
			if (_team == e_team.ANGEL)
			{
				SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_GROW, audio_emitter);
			}
			else if (_team == e_team.DEVIL)
			{
				SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_GROW, audio_emitter);
			}
		}

		private void playJumpSound()
		{
			// Each sound method picks a small, medium, large or extra-large variant by power level
			// 0 to 3, in the team's voice. Powers outside 0..3 or a team other than ANGEL or DEVIL
			// play nothing.
			switch (m_power)
			{
				case 0:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SMALL_JUMP, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SMALL_JUMP, audio_emitter);
					}
					break;
				case 1:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_JUMP, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_JUMP, audio_emitter);
					}
					break;
				case 2:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_LARGE_JUMP, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_LARGE_JUMP, audio_emitter);
					}
					break;
				case 3:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_EXTRA_LARGE_JUMP, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_EXTRA_LARGE_JUMP, audio_emitter);
					}
					break;
			}
		}

		private void playThrowSound()
		{
			// Plays before throwBall drops power to 0, so a power-3 throw uses the extra-large
			// sound.
			switch (m_power)
			{
				case 0:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SMALL_THROW, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SMALL_THROW, audio_emitter);
					}
					break;
				case 1:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_THROW, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_THROW, audio_emitter);
					}
					break;
				case 2:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_LARGE_THROW, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_LARGE_THROW, audio_emitter);
					}
					break;
				case 3:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_EXTRA_LARGE_THROW, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_EXTRA_LARGE_THROW, audio_emitter);
					}
					break;
			}
		}

		private void playHitSound()
		{
			// Called before any power change, so the victim's current size picks the sound.
			switch (m_power)
			{
				case 0:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SMALL_HIT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SMALL_HIT, audio_emitter);
					}
					break;
				case 1:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_HIT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_HIT, audio_emitter);
					}
					break;
				case 2:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_LARGE_HIT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_LARGE_HIT, audio_emitter);
					}
					break;
				case 3:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_EXTRA_LARGE_HIT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_EXTRA_LARGE_HIT, audio_emitter);
					}
					break;
			}
		}

		private void playDeathSound()
		{
			// Plays with the power the dude had when it died.
			switch (m_power)
			{
				case 0:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SMALL_DEATH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SMALL_DEATH, audio_emitter);
					}
					break;
				case 1:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_DEATH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_DEATH, audio_emitter);
					}
					break;
				case 2:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_LARGE_DEATH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_LARGE_DEATH, audio_emitter);
					}
					break;
				case 3:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_EXTRA_LARGE_DEATH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_EXTRA_LARGE_DEATH, audio_emitter);
					}
					break;
			}
		}

		private void playCatchSound()
		{
			// Chosen by the catcher's power, not the thrower's.
			switch (m_power)
			{
				case 0:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SMALL_CATCH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SMALL_CATCH, audio_emitter);
					}
					break;
				case 1:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_CATCH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_CATCH, audio_emitter);
					}
					break;
				case 2:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_LARGE_CATCH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_LARGE_CATCH, audio_emitter);
					}
					break;
				case 3:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_EXTRA_LARGE_CATCH, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_EXTRA_LARGE_CATCH, audio_emitter);
					}
					break;
			}
		}

		private void playLandSound()
		{
			// Only heavy landings, downward speed over 10, reach this.
			switch (m_power)
			{
				case 0:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SMALL_LAND, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SMALL_LAND, audio_emitter);
					}
					break;
				case 1:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_LAND, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_LAND, audio_emitter);
					}
					break;
				case 2:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_LARGE_LAND, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_LARGE_LAND, audio_emitter);
					}
					break;
				case 3:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_EXTRA_LARGE_LAND, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_EXTRA_LARGE_LAND, audio_emitter);
					}
					break;
			}
		}

		private void playTauntSound()
		{
			// Runs after TAUNT_DELAY, so it uses the power reached by then.
			switch (m_power)
			{
				case 0:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_SMALL_TAUNT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_SMALL_TAUNT, audio_emitter);
					}
					break;
				case 1:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_MEDIUM_TAUNT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_MEDIUM_TAUNT, audio_emitter);
					}
					break;
				case 2:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_LARGE_TAUNT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_LARGE_TAUNT, audio_emitter);
					}
					break;
				case 3:
					if (_team == e_team.ANGEL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.ANGEL_EXTRA_LARGE_TAUNT, audio_emitter);
					}
					else if (_team == e_team.DEVIL)
					{
						SoundManager.instance.playSound(SoundManager.e_sound_type.DEVIL_EXTRA_LARGE_TAUNT, audio_emitter);
					}
					break;
			}
		}

		public void SetDudePowerToMax()
		{
			// Power is not raised here. Update raises it over the next frames, and throws no
			// longer reset it.
			_dude_set_to_max_power = true;
		}
    }
}
