using AI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace meta.game
{
    /// <summary>
    /// A bot's throwing and catching.
    /// </summary>
    internal class ThrowCatchLogic : AILogic
    {
        int _BaseThrowTime;

        public ThrowCatchLogic(int baseThrowTime)
        {
            _BaseThrowTime = baseThrowTime;
        }

        public override void Update(BaseGameComponent game, GameTime gameTime, ref ControlState controlState)
        {
        }

        public override void DebugDraw(BaseGameComponent game, SpriteBatch spriteBatch, Camera camera)
        {
        }
    }
}
