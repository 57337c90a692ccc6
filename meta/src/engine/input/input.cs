using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace engine.input
{
    // Some button constants. On the 360 all buttons are buttons,
    // so make it easy to use the same buttons on a PC :)

    public enum e_game_pad_key
    {
        Start,
        Back,

        A,
        B,
        X,
        Y,

        Up,
        Down,
        Left,
        Right,

        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,

        ThumbstickLeftXMin,
        ThumbstickLeftXMax,
        ThumbstickLeftYMin,
        ThumbstickLeftYMax,

        ThumbstickRightXMin,
        ThumbstickRightXMax,
        ThumbstickRightYMin,
        ThumbstickRightYMax,

    }

    public enum e_stick_dir
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }
}
