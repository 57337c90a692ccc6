using AI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace meta.game
{
    /// <summary>
    /// A bot's throwing and catching. It runs after MovementLogic on the same control state and
    /// only touches the right trigger, plus the left stick on the two frames of a throw.
    ///
    /// - Carrying a ball: once the ball's throw time is up (the base time drawn at load plus a
    ///   random 0 to THROW_TIME_MODIFIER ms, drawn again for each ball picked up or caught), it
    ///   throws at the nearest opponent in sight within AI_THROW_RANGE. Past AI_TIME_TO_PANIC more
    ///   ms without one, it throws at the nearest opponent, sight or not; past
    ///   AI_TIME_TO_ULTIMATE_PANIC with nobody to throw at, it throws anywhere upward. The aim
    ///   allows for the ball's fall (raised at most AI_THROW_ANGLE degrees) and is spread by
    ///   AI_THROW_ACCURACY.
    /// - A throw takes two frames: the stick is centred with the trigger released, then flicked to
    ///   the aim with the trigger pulled, so the flick (AI_THROW_SPEED long) sets the throw speed
    ///   and the trigger press fires.
    /// - Not carrying: it pulls the trigger to catch a deadly ball from someone else that will
    ///   reach it within CATCH_WINDOW (whether to catch is drawn once per incoming ball:
    ///   rand.Next(CHANCE_TO_CATCH) &lt; AI_CATCH_CHANCE), and to pick up a free ball in reach.
    /// In a team match teammates are never targets.
    /// </summary>
    internal class ThrowCatchLogic : AILogic
    {
        #region Members

        // Largest aim error, in degrees either way, of a bot with accuracy 0; accuracy 1 is exact
        private const float MAX_SPREAD_DEGREES = 30.0f;

        private int _BaseThrowTime;         // Drawn once at load (MIN_BASE_THROW_TIME to MAX_BASE_THROW_TIME)
        private int _ThrowTime;             // How long the current ball is held before throwing (ms)
        private int _HeldTime;              // How long the current ball has been held (ms)
        private bool _WasCarrying;          // Carried a ball last frame
        private bool _WoundUp;              // Last frame centred the stick for a throw
        private bool _PulledLastFrame;      // Last frame pulled the trigger, so this one must release it
        private Ball _IncomingBall;         // The deadly ball in flight that the catch decision was drawn for
        private bool _CatchIncoming;        // Whether to catch _IncomingBall
        private Vector2 _AimFrom;           // Last throw, for DebugDraw
        private Vector2 _AimTo;

        #endregion

        #region Setup Functions

        public ThrowCatchLogic(int baseThrowTime)
        {
            _BaseThrowTime = baseThrowTime;
        }

        #endregion

        #region Update Functions

        public override void Update(BaseGameComponent game, GameTime gameTime, ref ControlState controlState)
        {
            Dude dude = (Dude)game.game_objects[(int)_Player];
            int ms = gameTime.ElapsedGameTime.Milliseconds;

            bool pulledLastFrame = _PulledLastFrame;
            bool woundUp = _WoundUp;
            _PulledLastFrame = false;
            _WoundUp = false;

            // A ball's flight is over once it is carried, respawning or no longer deadly
            if (_IncomingBall != null && (_IncomingBall.carrier != null || _IncomingBall.respawning || !_IncomingBall.deadly))
            {
                _IncomingBall = null;
            }

            if (!dude.active || !dude.isAlive())
            {
                _WasCarrying = false;
                return;
            }

            if (dude.has_ball)
            {
                // A new ball: start its clock
                if (!_WasCarrying)
                {
                    _HeldTime = 0;
                    _ThrowTime = _BaseThrowTime + BaseGameComponent.rand.Next((int)GameParams.instance.get(GameParams.ParameterRef.THROW_TIME_MODIFIER));
                }
                _WasCarrying = true;
                _HeldTime += ms;

                Vector2 aim;
                if (_HeldTime >= _ThrowTime && FindAim(game, dude, out aim))
                {
                    if (woundUp)
                    {
                        // Flick to the aim and throw; the aim is in world Y (down positive), the
                        // stick reports up as positive like a pad.
                        controlState.LeftStickX = aim.X;
                        controlState.LeftStickY = -aim.Y;
                        controlState.RightTrigger = ButtonState.Pressed;
                        _PulledLastFrame = true;
                    }
                    else
                    {
                        // Centre the stick (and leave the trigger released) for one frame
                        controlState.LeftStickX = 0.0f;
                        controlState.LeftStickY = 0.0f;
                        _WoundUp = true;
                    }
                }
                return;
            }
            _WasCarrying = false;

            // Draw the catch decision once for each flight of a ball that comes at us
            Ball incoming = FindIncomingBall(game, dude, ms);
            if (incoming != null && incoming != _IncomingBall)
            {
                _IncomingBall = incoming;
                _CatchIncoming = BaseGameComponent.rand.Next((int)GameParams.instance.get(GameParams.ParameterRef.CHANCE_TO_CATCH)) <
                    DifficultyParam(GameParams.ParameterRef.AI_CATCH_CHANCE_EASY);
            }

            // The trigger only fires again after a released frame, so pull it every other frame
            if (((incoming != null && _CatchIncoming) || IsFreeBallInReach(game, dude)) && !pulledLastFrame)
            {
                controlState.RightTrigger = ButtonState.Pressed;
                _PulledLastFrame = true;
            }
        }

        #endregion

        #region Throw Helper Functions

        /// <summary>
        /// Picks the stick position of a throw, or returns false to keep holding the ball.
        /// </summary>
        private bool FindAim(BaseGameComponent game, Dude dude, out Vector2 aim)
        {
            float speed = Math.Max(DifficultyParam(GameParams.ParameterRef.AI_THROW_SPEED_EASY),
                                   GameParams.instance.get(GameParams.ParameterRef.BALL_MIN_THROW_LENGTH));
            int overdue = _HeldTime - _ThrowTime;

            Dude target = FindTarget(game, dude, true);
            if (target == null && overdue > GameParams.instance.get(GameParams.ParameterRef.AI_TIME_TO_PANIC))
            {
                // Panic: the nearest opponent will do, seen or not
                target = FindTarget(game, dude, false);
            }

            if (target != null)
            {
                aim = AimAt(dude, target, speed);
                return true;
            }

            if (overdue > GameParams.instance.get(GameParams.ParameterRef.AI_TIME_TO_ULTIMATE_PANIC))
            {
                // Ultimate panic: nobody to throw at, so get rid of it anywhere upward
                double angle = -Math.PI * BaseGameComponent.rand.NextDouble();
                aim = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                _AimFrom = _AimTo = Vector2.Zero;
                return true;
            }

            aim = Vector2.Zero;
            return false;
        }

        /// <summary>
        /// The nearest living opponent (teammates excluded in a team match); with needSight, only
        /// one in line of sight and within AI_THROW_RANGE.
        /// </summary>
        private Dude FindTarget(BaseGameComponent game, Dude dude, bool needSight)
        {
            float range = DifficultyParam(GameParams.ParameterRef.AI_THROW_RANGE_EASY);
            Dude best = null;
            float bestDistance = float.MaxValue;

            for (int i = 0; i < 4; i++)
            {
                Dude other = (Dude)game.game_objects[(int)e_object_type.DUDE0 + i];
                if (other == dude || !other.active || !other.isAlive() ||
                    (game.game_type == e_game_type.TEAM && other.team == dude.team))
                {
                    continue;
                }

                float distance = Vector2.Distance(dude.center(), other.center());
                if (needSight && (distance > range || !game.selected_stage.HasLineOfSight(dude, other)))
                {
                    continue;
                }

                if (distance < bestDistance)
                {
                    best = other;
                    bestDistance = distance;
                }
            }

            return best;
        }

        /// <summary>
        /// The stick position that throws the carried ball at the target. The ball falls, and
        /// Dude.throwBall lifts it by BALL_VERTICAL_ADJUST, so the aim is raised (or lowered) by the
        /// net drop expected over the flight, but never raised more than AI_THROW_ANGLE degrees
        /// above the straight line. AI_THROW_ACCURACY then spreads it by up to MAX_SPREAD_DEGREES.
        /// </summary>
        private Vector2 AimAt(Dude dude, Dude target, float stickLength)
        {
            _AimFrom = dude.CarryPos + new Vector2(Ball.ball_scale / 2.0f);
            _AimTo = target.center();

            // Worked mirrored to face right (dx >= 0), so angles stay within -90 to 90 degrees
            float side = (_AimTo.X < _AimFrom.X) ? -1.0f : 1.0f;
            float dx = Math.Abs(_AimTo.X - _AimFrom.X);
            float dy = _AimTo.Y - _AimFrom.Y;

            // Speed as Dude.throwBall gives it for a flick from the centre to stickLength
            float minSpeed = GameParams.instance.get(GameParams.ParameterRef.BALL_THROW_SPEED_MIN);
            float maxSpeed = GameParams.instance.get(GameParams.ParameterRef.BALL_THROW_SPEED_MAX);
            float speed = stickLength * (minSpeed + Math.Min(1.0f, stickLength) * (maxSpeed - minSpeed));

            // Flight time (in the game's tenths of a second) and the net drop over it
            float time = (float)Math.Sqrt(dx * dx + dy * dy) / speed;
            float gravity = GameParams.instance.get(GameParams.ParameterRef.BALL_DENSITY) * GameParams.instance.get(GameParams.ParameterRef.BALL_GRAVITY);
            float drop = 0.5f * gravity * time * time + GameParams.instance.get(GameParams.ParameterRef.BALL_VERTICAL_ADJUST) * dx;

            // Y grows downward, so lifting the aim means a smaller angle
            float direct = (float)Math.Atan2(dy, dx);
            float angle = Math.Max((float)Math.Atan2(dy - drop, dx),
                                   direct - MathHelper.ToRadians(GameParams.instance.get(GameParams.ParameterRef.AI_THROW_ANGLE)));

            float spread = (1.0f - DifficultyParam(GameParams.ParameterRef.AI_THROW_ACCURACY_EASY)) * MathHelper.ToRadians(MAX_SPREAD_DEGREES);
            angle += spread * (float)(2.0 * BaseGameComponent.rand.NextDouble() - 1.0);

            return new Vector2(side * (float)Math.Cos(angle), (float)Math.Sin(angle)) * stickLength;
        }

        #endregion

        #region Catch Helper Functions

        /// <summary>
        /// A deadly ball thrown by someone else that, flying on as Ball.Update moves it, will touch
        /// us within the catch window (less two frames for the press to take effect).
        /// </summary>
        private Ball FindIncomingBall(BaseGameComponent game, Dude dude, int ms)
        {
            float dt = ms / 100.0f;     // Frame time in the game's tenths of a second, as Ball.Update uses it
            int frames = (int)GameParams.instance.get(GameParams.ParameterRef.CATCH_WINDOW) / Math.Max(1, ms) - 2;
            float gravity = GameParams.instance.get(GameParams.ParameterRef.BALL_DENSITY) * GameParams.instance.get(GameParams.ParameterRef.BALL_GRAVITY);

            for (int i = 0; i < (int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT); i++)
            {
                Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + i];
                if (!ball.active || ball.respawning || ball.carrier != null || !ball.deadly || ball.thrower == dude)
                {
                    continue;
                }

                Vector2 pos = ball.center();
                Vector2 vel = ball.m_vVel;
                for (int f = 0; f < frames; f++)
                {
                    vel.Y += gravity * dt;
                    pos += vel * dt;
                    if (Math.Abs(pos.X - dude.center().X) < (ball._width + dude._width) / 2.0f &&
                        Math.Abs(pos.Y - dude.center().Y) < (ball._height + dude._height) / 2.0f)
                    {
                        return ball;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A free ball whose centre is within a dude's width of ours, so it touches or nearly does.
        /// </summary>
        private bool IsFreeBallInReach(BaseGameComponent game, Dude dude)
        {
            for (int i = 0; i < (int)GameParams.instance.get(GameParams.ParameterRef.BALL_COUNT); i++)
            {
                Ball ball = (Ball)game.game_objects[(int)e_object_type.BALL_START + i];
                if (ball.active && !ball.respawning && ball.carrier == null && !ball.deadly &&
                    Vector2.Distance(ball.center(), dude.center()) < dude._width)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads this bot's own value of a per-difficulty parameter, given its EASY name. The four
        /// difficulty blocks in GameParams list the same parameters in the same order, so the
        /// difficulty's value lies a whole number of blocks after the EASY one.
        /// </summary>
        private float DifficultyParam(GameParams.ParameterRef easyParam)
        {
            int blockSize = GameParams.ParameterRef.AI_THROW_SPEED_MEDIUM - GameParams.ParameterRef.AI_THROW_SPEED_EASY;
            return GameParams.instance.get(easyParam + blockSize * (int)_Difficulty);
        }

        #endregion

        #region DebugDraw

        /// <summary>
        /// With AI_DEBUG_DRAW at All, a line from the last throw's ball to the dude it was aimed at.
        /// </summary>
        public override void DebugDraw(BaseGameComponent game, SpriteBatch spriteBatch, Camera camera)
        {
            if ((int)GameParams.instance.get(GameParams.ParameterRef.AI_DEBUG_DRAW) != (int)AIDebugDraw.Enum.All ||
                _AimFrom == _AimTo)
            {
                return;
            }

            Point from = camera.calculate_draw_rectangle(_AimFrom.X, _AimFrom.Y, 0, 0).Location;
            Point to = camera.calculate_draw_rectangle(_AimTo.X, _AimTo.Y, 0, 0).Location;
            Vector2 line = new Vector2(to.X - from.X, to.Y - from.Y);
            spriteBatch.Draw(BaseGameComponent.pixel, new Vector2(from.X, from.Y), null, Color.Red,
                (float)Math.Atan2(line.Y, line.X), Vector2.Zero, new Vector2(line.Length(), 2.0f), SpriteEffects.None, 0.0f);
        }

        #endregion
    }
}
