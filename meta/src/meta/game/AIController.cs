/*
 * A game_pad that either a person or an AIPlayer can drive. Each update runs the base pad update
 * first. Then, while the game is active, it lets the AIPlayer write the current frame's
 * ControlState. While the AIPlayer is activated, the A button, right trigger and left stick read
 * from that state instead of the base pad, Start reads false and rumble is dropped. B always comes
 * from the base pad. Activate supplies the logics and difficulty and hands control to the AI, and
 * Deactivate returns control to the base pad.
 */
using System;
using Microsoft.Xna.Framework;

namespace meta.game
{
    public class AIController : engine.input.game_pad
    {
        #region Fields

        /// <summary>
        /// Set only in the constructor, so the properties that read IsActivated directly on it can
        /// rely on it being present.
        /// </summary>
        private AIPlayer _AIPlayer = null;
        private AI.ControlState _CurrentState = new AI.ControlState();
        private AI.ControlState _PreviousState = new AI.ControlState();
        /// <summary>
        /// Edge flags. update sets one whenever the AI reports that control as released, and
        /// checkPressed clears it when it reports a press, so a held control counts as pressed only
        /// once.
        /// </summary>
        private bool AWasReleased = false;
        private bool RightTriggerWasReleased = false;

        #endregion

        #region Properties

        public AIPlayer AIPlayer
        {
            get { return _AIPlayer; }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="player"></param>
        public AIController(PlayerIndex player)
        {
            this.player = player;

            // Allocate the AI Player
            _AIPlayer = new AIPlayer(player);
        }


        public void Activate(AILogic[] logics, AIDifficulty difficulty)
        {
            // Initialization comes before activation, so the overriding properties switch to the
            // AI state only after it has its logics and difficulty.
            _AIPlayer.Initialize(logics, difficulty);
            _AIPlayer.IsActivated = true;
        }

        public void Deactivate()
        {
            _AIPlayer.IsActivated = false;
        }

        /// <summary>
        /// Checks whether or not the AI client is currently activated.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return ((_AIPlayer != null) && (_AIPlayer.IsActivated));
            }
        }

        /// <summary>
        /// Use an AI-friendly implementation of StartRumble.
        /// </summary>
        /// <param name="lStrength">Left rumble strength</param>
        /// <param name="rStrength">Right rumble strength</param>
        /// <param name="duration">Duration</param>
        public override void StartRumble(float lStrength, float rStrength, float duration)
        {
            // While the AI drives the pad, rumble requests are dropped instead of being passed to
            // the base pad.
            if (IsActivated) { return; }
            base.StartRumble(lStrength, rStrength, duration);
        }

        /// <summary>
        /// Override game_pad's update() method
        /// </summary>
        /// <param name="game"></param>
        /// <param name="gameTime"></param>
        public override void update(Game game, GameTime gameTime)
        {
            _PreviousState = _CurrentState;
            _CurrentState.Clear();

            base.update(game, gameTime);

            // The AI is asked for input only while the game reports itself active; otherwise the
            // state stays as Clear left it.
            if ((_AIPlayer != null) && ((game as BaseGameComponent).IsGameActive()))
            {
                _AIPlayer.UpdateControlState(game as BaseGameComponent, gameTime, ref _CurrentState);
            }

            // A release recorded here lets the next press be reported by APressed or
            // RightTriggerPressed; presses leave the flags alone and are handled by checkPressed.
            if (_CurrentState.AButton == Microsoft.Xna.Framework.Input.ButtonState.Released) { AWasReleased = true; }
            if (_CurrentState.RightTrigger == Microsoft.Xna.Framework.Input.ButtonState.Released) { RightTriggerWasReleased = true; }
        }

        public override Microsoft.Xna.Framework.Input.ButtonState AButtonState
        {
            get
            {
                if (_AIPlayer.IsActivated)
                {
                    return _CurrentState.AButton;
                }
                else
                {
                    return base.AButtonState;
                }
            }
        }

        private bool checkPressed(Microsoft.Xna.Framework.Input.ButtonState buttonState, ref bool controlWasReleased)
        {
            return checkPressed(buttonState == Microsoft.Xna.Framework.Input.ButtonState.Pressed, ref controlWasReleased);
        }

        /// <summary>
        /// Reports a press only if a release was seen since the last reported press, and uses up
        /// that release. Example: Released, Pressed, Pressed over three frames gives false, true,
        /// false, and a second query in the same frame also gets false.
        /// </summary>
        private bool checkPressed(bool pressed, ref bool controlWasReleased)
        {
            bool result = (controlWasReleased == true) ? pressed : false;
            if (result == true) { controlWasReleased = false; }
            return result;
        }


        public override Boolean APressed
        {
            get
            {
                if (_AIPlayer.IsActivated)
                {
                    return checkPressed(_CurrentState.AButton, ref AWasReleased);
                }
                else
                {
                    return base.APressed;
                }
            }
        }

        public override Boolean BPressed
        {
            get { return base.BPressed; }
        }

        public override bool StartPressed
        {
            get
            {
                // Start is never reported while the AI drives.
                return (!_AIPlayer.IsActivated) ? base.StartPressed : false;
            }
        }

        public override Boolean RightTriggerPressed
        {
            get
            {
                if (_AIPlayer.IsActivated)
                {
                    return checkPressed(_CurrentState.RightTrigger, ref RightTriggerWasReleased);
                }
                else
                {
                    return base.RightTriggerPressed;
                }
            }
        }


        public override float ThumbStickLeftX
        {
            get
            {
                return (!_AIPlayer.IsActivated) ? base.ThumbStickLeftX : _CurrentState.LeftStickX;
            }
        }

        public override float ThumbStickLeftY
        {
            get
            {
                return (!_AIPlayer.IsActivated) ? base.ThumbStickLeftY : _CurrentState.LeftStickY;
            }
        }



    }
}
