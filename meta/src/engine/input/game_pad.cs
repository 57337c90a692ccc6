/*
 * Wraps one player's pad behind per-frame state and one-shot presses. An update reads the pad and,
 * for player One, folds the keyboard into a synthetic GamePadState, then stores it. It also
 * re-arms each of ten press slots whose button is up. The *Pressed properties go through pressed,
 * which reports a press only if its slot is down and armed, and disarms it. A physical press is
 * therefore seen by at most one reader. The virtual update also counts rumble down and stops the
 * vibration when the time runs out; the other overload can be fed states directly.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace engine.input
{
    /// <summary>
    /// One player's pad, read once per update. A press fires once per press: it is reported while
    /// the button is down and consumed by the read, and the button must be released before it can
    /// fire again. Player One also reads the keyboard through a key_map, so a PC player needs no pad.
    /// </summary>
    public class game_pad
    {
        // stick travel past which the left stick counts as a direction press
        const float STICK_PRESS_THRESHOLD = 0.5f;
        /// <summary>
        /// Right trigger travel past which it counts as a press.
        /// </summary>
        const float TRIGGER_PRESS_THRESHOLD = 0.5f;

        /// <summary>
        /// Picks the pad that is read and vibrated; only PlayerIndex.One also merges the keyboard.
        /// </summary>
        public PlayerIndex player;

        GamePadState _state;
        /// <summary>
        /// Created on first use in update, for player One only.
        /// </summary>
        key_map _keys;

        // rumble time left, in the game's tenths of a second
        float _rumble_timer;

        enum e_press
        {
            /// <summary>
            /// The order must match the down array built in update; COUNT sizes the two arrays.
            /// </summary>
            A, B, X, Y, START, UP, DOWN, LEFT, RIGHT, RIGHT_TRIGGER, COUNT
        }

        /// <summary>
        /// Starts all false, so a button already held at the first update fires only after it has
        /// been released once.
        /// </summary>
        bool[] _released = new bool[(int)e_press.COUNT];

        public GamePadState State { get { return _state; } }

        /// <summary>
        /// Player One's keyboard bindings; every other player reads only its pad.
        /// </summary>
        internal static key_map default_keys()
        {
            // Arrows drive both the D-pad and the left stick, so menus and movement react to the
            // same keys.
            key_map keys = new key_map();
            keys.Add(e_game_pad_key.A, Keys.Space);
            keys.Add(e_game_pad_key.B, Keys.Back);
            keys.Add(e_game_pad_key.X, Keys.X);
            keys.Add(e_game_pad_key.Y, Keys.Y);
            keys.Add(e_game_pad_key.Start, Keys.Enter);
            keys.Add(e_game_pad_key.Back, Keys.Tab);
            keys.Add(e_game_pad_key.Up, Keys.Up);
            keys.Add(e_game_pad_key.Down, Keys.Down);
            keys.Add(e_game_pad_key.Left, Keys.Left);
            keys.Add(e_game_pad_key.Right, Keys.Right);
            keys.Add(e_game_pad_key.ThumbstickLeftXMin, Keys.Left);
            keys.Add(e_game_pad_key.ThumbstickLeftXMax, Keys.Right);
            keys.Add(e_game_pad_key.ThumbstickLeftYMin, Keys.Down);
            keys.Add(e_game_pad_key.ThumbstickLeftYMax, Keys.Up);
            keys.Add(e_game_pad_key.RightTrigger, Keys.C);
            return keys;
        }

        /// <summary>
        /// Reads the hardware, then counts rumble down in tenths of a second: a 16 ms frame
        /// subtracts 0.16, so a duration of 5 lasts about 500 ms.
        /// </summary>
        public virtual void update(Game game, GameTime game_time)
        {
            update(GamePad.GetState(player), Keyboard.GetState());

            if (_rumble_timer > 0)
            {
                _rumble_timer -= game_time.ElapsedGameTime.Milliseconds / 100.0f;
                if (_rumble_timer <= 0)
                {
                    // Reached once, on the frame the timer crosses zero; later frames skip it
                    // because the timer is no longer positive.
                    GamePad.SetVibration(player, 0, 0);
                }
            }
        }

        /// <summary>
        /// Takes this frame's pad and keyboard readings; the keyboard counts for player One only.
        /// </summary>
        public void update(GamePadState pad, KeyboardState keyboard)
        {
            // Any other player's keyboard state is ignored.
            if (player == PlayerIndex.One)
            {
                if (_keys == null)
                {
                    _keys = default_keys();
                }
                pad = merge_keyboard(pad, keyboard);
            }
            // The merged state is stored, so State and the raw getters see keyboard input as well.
            _state = pad;

            // a button that is up re-arms its press
            bool[] down = {
                _state.Buttons.A == ButtonState.Pressed,
                _state.Buttons.B == ButtonState.Pressed,
                _state.Buttons.X == ButtonState.Pressed,
                _state.Buttons.Y == ButtonState.Pressed,
                _state.Buttons.Start == ButtonState.Pressed,
                _state.DPad.Up == ButtonState.Pressed || _state.ThumbSticks.Left.Y > STICK_PRESS_THRESHOLD,
                _state.DPad.Down == ButtonState.Pressed || _state.ThumbSticks.Left.Y < -STICK_PRESS_THRESHOLD,
                _state.DPad.Left == ButtonState.Pressed || _state.ThumbSticks.Left.X < -STICK_PRESS_THRESHOLD,
                _state.DPad.Right == ButtonState.Pressed || _state.ThumbSticks.Left.X > STICK_PRESS_THRESHOLD,
                _state.Triggers.Right > TRIGGER_PRESS_THRESHOLD };
            // Only re-arms: a slot is disarmed only when pressed reports it.
            for (int i = 0; i < down.Length; i++)
            {
                if (!down[i])
                {
                    _released[i] = true;
                }
            }
            // Replaced each update; pressed reads this frame's values.
            _down = down;
        }

        /// <summary>
        /// All false before the first update, so no press is reported until then.
        /// </summary>
        bool[] _down = new bool[(int)e_press.COUNT];

        /// <summary>
        /// A button counts as down if the pad or its mapped key has it down.
        /// </summary>
        GamePadState merge_keyboard(GamePadState pad, KeyboardState keyboard)
        {
            List<Buttons> buttons = new List<Buttons>();
            foreach (Buttons button in new Buttons[] { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back,
                Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.LeftShoulder, Buttons.RightShoulder })
            {
                if (pad.IsButtonDown(button) || keyboard.IsKeyDown(_keys.Get(key_for(button))))
                {
                    buttons.Add(button);
                }
            }

            // Held keys add ±1 to the pad's stick on each axis before clamping: a pad x of 0.6
            // with Right held gives 1.6, clamped to 1, and Left with Right cancels to 0.
            Vector2 left = pad.ThumbSticks.Left + key_axis(keyboard, e_game_pad_key.ThumbstickLeftXMin, e_game_pad_key.ThumbstickLeftXMax, e_game_pad_key.ThumbstickLeftYMin, e_game_pad_key.ThumbstickLeftYMax);
            Vector2 right = pad.ThumbSticks.Right + key_axis(keyboard, e_game_pad_key.ThumbstickRightXMin, e_game_pad_key.ThumbstickRightXMax, e_game_pad_key.ThumbstickRightYMin, e_game_pad_key.ThumbstickRightYMax);
            // A held key forces the trigger fully in, otherwise the pad's own value is used.
            float left_trigger = keyboard.IsKeyDown(_keys.Get(e_game_pad_key.LeftTrigger)) ? 1.0f : pad.Triggers.Left;
            float right_trigger = keyboard.IsKeyDown(_keys.Get(e_game_pad_key.RightTrigger)) ? 1.0f : pad.Triggers.Right;

            // a state built from values reports a connected pad
            return new GamePadState(Vector2.Clamp(left, -Vector2.One, Vector2.One), Vector2.Clamp(right, -Vector2.One, Vector2.One), left_trigger, right_trigger, buttons.ToArray());
        }

        Vector2 key_axis(KeyboardState keyboard, e_game_pad_key x_min, e_game_pad_key x_max, e_game_pad_key y_min, e_game_pad_key y_max)
        {
            Vector2 axis = Vector2.Zero;
            // Opposite keys cancel each other out.
            if (keyboard.IsKeyDown(_keys.Get(x_min))) axis.X -= 1.0f;
            if (keyboard.IsKeyDown(_keys.Get(x_max))) axis.X += 1.0f;
            if (keyboard.IsKeyDown(_keys.Get(y_min))) axis.Y -= 1.0f;
            if (keyboard.IsKeyDown(_keys.Get(y_max))) axis.Y += 1.0f;
            return axis;
        }

        static e_game_pad_key key_for(Buttons button)
        {
            // Maps the twelve buttons merge_keyboard asks about; RightShoulder is the one left to
            // the default branch.
            switch (button)
            {
                case Buttons.A: return e_game_pad_key.A;
                case Buttons.B: return e_game_pad_key.B;
                case Buttons.X: return e_game_pad_key.X;
                case Buttons.Y: return e_game_pad_key.Y;
                case Buttons.Start: return e_game_pad_key.Start;
                case Buttons.Back: return e_game_pad_key.Back;
                case Buttons.DPadUp: return e_game_pad_key.Up;
                case Buttons.DPadDown: return e_game_pad_key.Down;
                case Buttons.DPadLeft: return e_game_pad_key.Left;
                case Buttons.DPadRight: return e_game_pad_key.Right;
                case Buttons.LeftShoulder: return e_game_pad_key.LeftBumper;
                default: return e_game_pad_key.RightBumper;
            }
        }

        /// <summary>
        /// Reports a press once: true while down if the button was released since the last press
        /// read.
        /// </summary>
        bool pressed(e_press press)
        {
            // Consumes the press, so a second read in the same frame, or any read until the button
            // is released, returns false.
            if (_down[(int)press] && _released[(int)press])
            {
                _released[(int)press] = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Vibrates the pad; duration is in the game's tenths of a second.
        /// </summary>
        public virtual void StartRumble(float left_strength, float right_strength, float duration)
        {
            // A new rumble replaces any running one and restarts the timer.
            GamePad.SetVibration(player, left_strength, right_strength);
            _rumble_timer = duration;
        }

        public bool Rumbling { get { return _rumble_timer > 0; } }

        /// <summary>
        /// Raw held states with no press consumption; several readers may poll these each frame.
        /// </summary>
        public virtual ButtonState AButtonState { get { return _state.Buttons.A; } }
        public virtual float ThumbStickLeftX { get { return _state.ThumbSticks.Left.X; } }
        public virtual float ThumbStickLeftY { get { return _state.ThumbSticks.Left.Y; } }

        /// <summary>
        /// Each read consumes the press: if two places read APressed in one frame, only the first
        /// gets true.
        /// </summary>
        public virtual bool APressed { get { return pressed(e_press.A); } }
        public virtual bool BPressed { get { return pressed(e_press.B); } }
        public virtual bool XPressed { get { return pressed(e_press.X); } }
        public virtual bool YPressed { get { return pressed(e_press.Y); } }
        public virtual bool StartPressed { get { return pressed(e_press.START); } }
        public virtual bool UpPressed { get { return pressed(e_press.UP); } }
        public virtual bool DownPressed { get { return pressed(e_press.DOWN); } }
        public virtual bool LeftPressed { get { return pressed(e_press.LEFT); } }
        public virtual bool RightPressed { get { return pressed(e_press.RIGHT); } }
        public virtual bool RightTriggerPressed { get { return pressed(e_press.RIGHT_TRIGGER); } }
    }
}
