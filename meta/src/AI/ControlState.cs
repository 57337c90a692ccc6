/*
 * One frame of controller input: two left-stick axes and two button states. ControlStateReader
 * reads them from content in the order X, Y, A button, right trigger.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace AI
{
    public struct ControlState
    {
        public float LeftStickX;
        public float LeftStickY;

        public ButtonState AButton;
        public ButtonState RightTrigger;

        /// <summary>
        /// Sets the neutral input: the stick is centred and both buttons are released.
        /// </summary>
        public void Clear()
        {
            this.LeftStickX = 0;
            this.LeftStickY = 0;
            this.AButton = ButtonState.Released;
            this.RightTrigger = ButtonState.Released;
        }
    }

    class ControlStateReader : ContentTypeReader<ControlState>
    {
        protected override ControlState Read(ContentReader input, ControlState existingInstance)
        {
            ControlState state = new ControlState();
 
            //note: doesn't load vector2
            state.LeftStickX = input.ReadSingle();
            state.LeftStickY = input.ReadSingle();

            // Buttons are read as objects after the two floats, and this order must match the
            // content writer.
            state.AButton = input.ReadObject<ButtonState>();
            state.RightTrigger = input.ReadObject<ButtonState>();
         
            return state;
        }
    }
}
