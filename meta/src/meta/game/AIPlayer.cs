using AI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace meta.game
{
    /// <summary>
    /// Represents an AIPlayer.
    /// </summary>
    public class AIPlayer
    {
        // The PlayerIndex the AIPlayer corresponds to.
        private PlayerIndex _Player;

        // The AILogics that control the AIPlayer.
        private AILogic[] _Logics;

        // Whether the AIPlayer has been activated or not.
        private bool _IsActivated;

        /// <summary>
        /// Initializes a new instance of the <see cref="AIPlayer"/> class.
        /// </summary>
        /// <param name="player">The PlayerIndex for this AIPlayer.</param>
        public AIPlayer(PlayerIndex player)
        {
            this._Player = player;
        }

        /// <summary>
        /// Initializes this AIPlayer with the specified logics and difficulty.
        /// </summary>
        /// <param name="logics">The logics to use.</param>
        /// <param name="difficulty">The difficulty to play with.</param>
        public void Initialize(AILogic[] logics, AIDifficulty difficulty)
        {
            // The array is kept by reference rather than copied, so later changes to it by the
            // caller are seen on the next update.
            this._Logics = logics;

            // Every logic receives the same player index and difficulty; a null array here throws
            // before any of them is set.
            foreach (AILogic logic in this._Logics)
            {
                logic.SetPlayerIndex(this._Player);
                logic.SetDifficulty(difficulty);
            }
        }

        /// <summary>
        /// Updates the logic for the AIPlayer.
        /// </summary>
        /// <param name="game">The game Component.</param>
        /// <param name="gameTime">The GameTime.</param>
        /// <param name="latestControlState">A reference to the latest control state that will be modified once the logics have been executed.</param>
        public void UpdateControlState(BaseGameComponent game, GameTime gameTime, ref ControlState latestControlState)
        {
            // A player is skipped until both Initialize has supplied logics and IsActivated has
            // been set, in either order.
            if (! this._IsActivated || this._Logics == null)
            {
                // Don't update if it's not activated or there are no logics.
                return;
            }

            // Logics run in array order on one shared control state, so a later logic can
            // overwrite buttons set by an earlier one.
            foreach (AILogic logic in this._Logics)
            {
                logic.Update(game, gameTime, ref latestControlState);
            }
        }

        /// <summary>
        /// For debugging the logics.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="spriteBatch">The SpriteBatch.</param>
        /// <param name="camera">The camera.</param>
        public void DebugDraw(BaseGameComponent game, SpriteBatch spriteBatch, Camera camera)
        {
            if (!this._IsActivated || this._Logics == null)
            {
                // Don't draw if it's not activated or there are no logics.
                return;
            }

            foreach (AILogic logic in this._Logics)
            {
                logic.DebugDraw(game, spriteBatch, camera);
            }
        }

        /// <summary>
        /// Setting this does not touch the logics, so an activated player without logics still does
        /// nothing.
        /// </summary>
        public bool IsActivated 
        {
            get { return this._IsActivated; }
            set { this._IsActivated = value; }
        }
    }
}
