/*
 * Tests game_pad, the engine's per-player input reader, by feeding update a series of pad and
 * keyboard states and then reading its press flags and its state. A press counts only on the frame
 * a button goes from up to down, so most tests first update once with nothing held. Player One's
 * pad also takes keyboard keys, and player Two's does not.
 */
using engine.input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tests
{
    public class InputTests
    {
        /// <summary>
        /// Builds a pad state with the given left stick and buttons, the right stick at rest and
        /// both triggers at 0.
        /// </summary>
        static GamePadState pad(Vector2 stick, params Buttons[] buttons)
        {
            return new GamePadState(stick, Vector2.Zero, 0, 0, buttons);
        }

        [Fact]
        public void APressFiresOnceAndAgainOnlyAfterARelease()
        {
            game_pad two = new game_pad { player = PlayerIndex.Two };
            // This empty frame gives the next update a released state to compare against, so the A
            // in it counts as a new press.
            two.update(pad(Vector2.Zero), default(KeyboardState));
            two.update(pad(Vector2.Zero, Buttons.A), default(KeyboardState));
            Assert.True(two.APressed);
            // A second read in the same frame is false, so reading APressed uses up the press.
            Assert.False(two.APressed);

            // A held across a second frame does not fire again.
            two.update(pad(Vector2.Zero, Buttons.A), default(KeyboardState));
            Assert.False(two.APressed);

            two.update(pad(Vector2.Zero), default(KeyboardState));
            Assert.False(two.APressed);
            // After one frame released, the next A is a new edge and fires.
            two.update(pad(Vector2.Zero, Buttons.A), default(KeyboardState));
            Assert.True(two.APressed);
        }

        [Fact]
        public void ButtonHeldSinceTheStartDoesNotFire()
        {
            game_pad two = new game_pad { player = PlayerIndex.Two };
            // A button already down on the first update gives no press.
            two.update(pad(Vector2.Zero, Buttons.Start), default(KeyboardState));
            Assert.False(two.StartPressed);
        }

        [Fact]
        public void KeyboardDrivesPlayerOneThroughItsKeyMapOnly()
        {
            // Space reaches player One as A, Left as a full left stick and D-pad left, and C as
            // the right trigger, as asserted below.
            KeyboardState keys = new KeyboardState(Keys.Space, Keys.Left, Keys.C);
            game_pad one = new game_pad { player = PlayerIndex.One };
            one.update(new GamePadState(), default(KeyboardState));
            one.update(new GamePadState(), keys);

            // The GamePadState passed in is disconnected, yet held keys make player One's state
            // connected.
            Assert.True(one.State.IsConnected);
            Assert.Equal(ButtonState.Pressed, one.AButtonState);
            Assert.Equal(-1.0f, one.ThumbStickLeftX);
            Assert.Equal(ButtonState.Pressed, one.State.DPad.Left);
            Assert.True(one.APressed);
            Assert.True(one.LeftPressed);
            Assert.True(one.RightTriggerPressed);
            Assert.False(one.BPressed);

            game_pad two = new game_pad { player = PlayerIndex.Two };
            two.update(new GamePadState(), default(KeyboardState));
            two.update(new GamePadState(), keys);
            // The same keys leave player Two disconnected and with no press.
            Assert.False(two.State.IsConnected);
            Assert.False(two.APressed);
        }

        [Fact]
        public void KeyMapKeepsOneKeyPerPadKey()
        {
            key_map keys = new key_map();
            keys.Add(e_game_pad_key.A, Keys.Space);
            // A second Add for the same pad key replaces the first mapping, and a pad key that was
            // never added reads as Keys.None.
            keys.Add(e_game_pad_key.A, Keys.Enter);
            Assert.Equal(Keys.Enter, keys.Get(e_game_pad_key.A));
            Assert.Equal(Keys.None, keys.Get(e_game_pad_key.B));
        }

        [Theory]
        [InlineData(0f, 0.8f, "up")]
        [InlineData(0f, -0.8f, "down")]
        [InlineData(-0.8f, 0f, "left")]
        [InlineData(0.8f, 0f, "right")]
        [InlineData(0.3f, -0.3f, "")]
        public void LeftStickPastHalfwayIsADirectionPress(float x, float y, string direction)
        {
            game_pad two = new game_pad { player = PlayerIndex.Two };
            two.update(pad(Vector2.Zero), default(KeyboardState));
            two.update(pad(new Vector2(x, y)), default(KeyboardState));
            // Checks up, down, left and right in that order and reports the first that fires, or
            // "" if none does. With 0.8 on one axis a direction fires, and with 0.3 and -0.3 none
            // does.
            string pressed = two.UpPressed ? "up" : two.DownPressed ? "down" : two.LeftPressed ? "left" : two.RightPressed ? "right" : "";
            Assert.Equal(direction, pressed);
        }
    }
}
