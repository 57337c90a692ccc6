using AI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace meta.game
{
    /// <summary>
    /// One part of a bot's brain. Each update it writes its share of the control state that the
    /// bot's AIController then reports as pad input.
    /// </summary>
    public abstract class AILogic
    {
        protected PlayerIndex _Player;
        protected AIDifficulty _Difficulty;

        public void SetPlayerIndex(PlayerIndex player)
        {
            _Player = player;
        }

        public virtual void SetDifficulty(AIDifficulty difficulty)
        {
            _Difficulty = difficulty;
        }

        public abstract void Update(BaseGameComponent game, GameTime gameTime, ref ControlState controlState);

        public abstract void DebugDraw(BaseGameComponent game, SpriteBatch spriteBatch, Camera camera);
    }

    /// <summary>
    /// Values of the AI_DEBUG_DRAW parameter.
    /// </summary>
    public static class AIDebugDraw
    {
        public enum Enum
        {
            None,
            All
        }
    }
}
