/*
 * Holds four AIController objects, one per player slot, which initialize creates and then
 * deactivates, and exposes them through static methods. Slot i belongs to the PlayerIndex whose
 * integer value is i, so One maps to 0 and Four to 3. Each frame, update forwards the call to
 * every controller. The button queries then read each controller's pressed flags and report either
 * whether any slot pressed a button or, with a ref argument, which slot pressed it first in order
 * One to Four. initialize must run before any other member, and again after clean_up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using meta.game;

namespace engine.input
{
    public static class c_input_manager
    {
        /// <summary>
        /// Shared by every member. It is null until initialize runs, and its elements are null
        /// after clean_up.
        /// </summary>
        static AIController[] controllers;

        /// <summary>
        /// Returns the array itself, so a caller that writes an element replaces the controller
        /// that every other member sees.
        /// </summary>
        public static AIController[] Controllers { get { return controllers; } }

        public static void initialize()
        {
            // The construction order fixes the slot mapping: element i is built for the
            // PlayerIndex whose value is i. ActivateAIPlayer, controller and the queries rely on
            // this when they cast an index.
            controllers = new AIController[] { new AIController(PlayerIndex.One), new AIController(PlayerIndex.Two), new AIController(PlayerIndex.Three), new AIController(PlayerIndex.Four) };
            // Every controller starts deactivated, so no slot is driven until ActivateAIPlayer is
            // called for it.
            DeactivateAIPlayers();
        }

        public static void update(Game game, GameTime gameTime, KeyboardState keyState)
        {
            // Updates each controller once per call, in slot order One to Four. A null element
            // left by clean_up makes this throw NullReferenceException.
            for (int i = 0; i < controllers.Length; i++)
            {
                controllers[i].update(game, gameTime);
            }
        }

        public static void clean_up()
        {
            // Clears the elements but keeps the array, so Controllers still returns four nulls and
            // every query would dereference null until initialize runs again.
            for (int i = 0; i < controllers.Length; i++)
            {
                controllers[i] = null;
            }
        }

        /// <summary>
        /// Activates the AIController for the AIPlayer at the specified index.
        /// </summary>
        /// <param name="index">The controller index.</param>
        /// <param name="logics">The logics to use.</param>
        /// <param name="difficulty">The difficulty to play with.</param>
        public static void ActivateAIPlayer(PlayerIndex index, AILogic[] logics, AIDifficulty difficulty)
        {
            // The enum cast selects the slot, for example PlayerIndex.Three becomes 2. The logics
            // and difficulty are passed to that one controller as given.
            controllers[(int) index].Activate(logics, difficulty);
        }

        /// <summary>
        /// Deactivates the AIController for the AIPlayer at the specified index.
        /// </summary>
        /// <param name="index">The controller index.</param>
        public static void DeactivateAIPlayer(PlayerIndex index)
        {
            // Uses the same slot mapping as ActivateAIPlayer; only the chosen controller changes.
            controllers[(int) index].Deactivate();
        }

        /// <summary>
        /// Deactivates all of the AIControllers.
        /// </summary>
        public static void DeactivateAIPlayers()
        {
            // The fixed bound of 4 matches the four controllers that initialize creates.
            for (int i = 0; i < 4; i++)
            {
                controllers[i].Deactivate();
            }
        }

        /// <summary>
        /// The cast picks the slot, so PlayerIndex.One gives element 0.
        /// </summary>
        public static AIController controller(PlayerIndex player)
        {
            return controllers[(int)player];
        }

        /// <summary>
        /// There is no range check, so any value outside 0 to 3 throws IndexOutOfRangeException
        /// from the array access.
        /// </summary>
        public static AIController controller(int player)
        {
            return controllers[player];
        }

        /// <summary>
        /// pressed_by is written only when a press is found; otherwise it keeps the caller's value,
        /// so read it only when the result is true.
        /// </summary>
        public static bool APressed(ref PlayerIndex pressed_by)
        {
            bool pressed = false;
            // The else-if chain stops at the first slot that reports a press, so lower slots win.
            // If Two and Four both press A, pressed_by becomes Two.
            if (controller(PlayerIndex.One).APressed)
            {
                pressed_by = PlayerIndex.One;
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).APressed)
            {
                pressed_by = PlayerIndex.Two;
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).APressed)
            {
                pressed_by = PlayerIndex.Three;
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).APressed)
            {
                pressed_by = PlayerIndex.Four;
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Reads every controller, even after a match, and returns true if at least one of them
        /// reported A.
        /// </summary>
        public static bool APressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).APressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Two).APressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Three).APressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Four).APressed)
            {
                pressed = true;
            }
            return pressed;
        }

        /// <summary>
        /// Uses the same all-slot pattern for B; B has no form that reports which slot pressed.
        /// </summary>
        public static bool BPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).BPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Two).BPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Three).BPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Four).BPressed)
            {
                pressed = true;
            }
            return pressed;
        }

        /// <summary>
        /// Reports the first slot with Y pressed, in order One to Four. pressed_by stays untouched
        /// when no slot pressed it.
        /// </summary>
        public static bool YPressed(ref PlayerIndex pressed_by)
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).YPressed)
            {
                pressed_by = PlayerIndex.One;
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).YPressed)
            {
                pressed_by = PlayerIndex.Two;
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).YPressed)
            {
                pressed_by = PlayerIndex.Three;
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).YPressed)
            {
                pressed_by = PlayerIndex.Four;
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Applies the same first-slot rule as the A query, here for X. If One and Three both
        /// press, pressed_by becomes One.
        /// </summary>
        public static bool XPressed(ref PlayerIndex pressed_by)
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).XPressed)
            {
                pressed_by = PlayerIndex.One;
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).XPressed)
            {
                pressed_by = PlayerIndex.Two;
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).XPressed)
            {
                pressed_by = PlayerIndex.Three;
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).XPressed)
            {
                pressed_by = PlayerIndex.Four;
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Unlike APressed(), this chain stops at the first slot that reports X and reads none
        /// after it. It returns true when any slot did.
        /// </summary>
        public static bool XPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).XPressed)
            {
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).XPressed)
            {
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).XPressed)
            {
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).XPressed)
            {
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Uses the same stopping chain as XPressed(), for Y, and gives no slot information.
        /// </summary>
        public static bool YPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).YPressed)
            {
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).YPressed)
            {
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).YPressed)
            {
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).YPressed)
            {
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Reports which slot pressed Start, with the lowest slot winning when several press
        /// together; pressed_by is unchanged on false.
        /// </summary>
        public static bool StartPressed(ref PlayerIndex pressed_by)
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).StartPressed)
            {
                pressed_by = PlayerIndex.One;
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).StartPressed)
            {
                pressed_by = PlayerIndex.Two;
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).StartPressed)
            {
                pressed_by = PlayerIndex.Three;
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).StartPressed)
            {
                pressed_by = PlayerIndex.Four;
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Checks all four slots for Start without stopping early; the result is true if any of
        /// them reported it.
        /// </summary>
        public static bool StartPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).StartPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Two).StartPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Three).StartPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Four).StartPressed)
            {
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Reports the first slot pressing Up, in order One to Four, and leaves pressed_by alone
        /// when none did.
        /// </summary>
        public static bool UpPressed(ref PlayerIndex pressed_by)
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).UpPressed)
            {
                pressed_by = PlayerIndex.One;
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).UpPressed)
            {
                pressed_by = PlayerIndex.Two;
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).UpPressed)
            {
                pressed_by = PlayerIndex.Three;
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).UpPressed)
            {
                pressed_by = PlayerIndex.Four;
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Checks Up on all four slots without stopping early; true if any slot reported it.
        /// </summary>
        public static bool UpPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).UpPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Two).UpPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Three).UpPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Four).UpPressed)
            {
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Reports the first slot pressing Down, in the same order and with the same
        /// untouched-on-false rule as the other ref queries.
        /// </summary>
        public static bool DownPressed(ref PlayerIndex pressed_by)
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).DownPressed)
            {
                pressed_by = PlayerIndex.One;
                pressed = true;
            }
            else if (controller(PlayerIndex.Two).DownPressed)
            {
                pressed_by = PlayerIndex.Two;
                pressed = true;
            }
            else if (controller(PlayerIndex.Three).DownPressed)
            {
                pressed_by = PlayerIndex.Three;
                pressed = true;
            }
            else if (controller(PlayerIndex.Four).DownPressed)
            {
                pressed_by = PlayerIndex.Four;
                pressed = true;
            }

            return pressed;
        }

        /// <summary>
        /// Checks Down on all four slots; true if any slot reported it.
        /// </summary>
        public static bool DownPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).DownPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Two).DownPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Three).DownPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Four).DownPressed)
            {
                pressed = true;
            }


            return pressed;
        }

        /// <summary>
        /// Left and Right exist only in this all-slot form, which returns true when any controller
        /// reports the press.
        /// </summary>
        public static bool LeftPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).LeftPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Two).LeftPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Three).LeftPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Four).LeftPressed)
            {
                pressed = true;
            }


            return pressed;
        }

        /// <summary>
        /// Reads all four controllers' Right flags in turn; a single reporting slot is enough to
        /// return true.
        /// </summary>
        public static bool RightPressed()
        {
            bool pressed = false;
            if (controller(PlayerIndex.One).RightPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Two).RightPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Three).RightPressed)
            {
                pressed = true;
            }

            if (controller(PlayerIndex.Four).RightPressed)
            {
                pressed = true;
            }

            return pressed;
        }

    }
}
