using engine.input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace meta.game
{
    /// <summary>
    /// Trial-version screen. It leaves for the start menu once the game is unlocked and exits if
    /// the buyer backs out.
    /// </summary>
    class BuyScreenComponent : Component
    {
        public static Texture2D texture;                // Buy screen Texture
        private bool _PurchaseScreenShown;              // Has the purchase marketplace screen been shown

        public override void initialize()
        {
            _PurchaseScreenShown = false;
        }

        public override void load(e_component_type last)
        {
            base.load(last);
        }

        public override void unload()
        {
            base.unload();
        }

        public override void update(GameTime game_time)
        {
            // If we got full game, go to title screen
            if (!Guide.IsTrialMode)
            {
                BaseGameComponent.instance.start_component(e_component_type.START_MENU);
            }
            // If we showed purchase screen, and didn't buy the game, exit
            else if (_PurchaseScreenShown && Guide.IsTrialMode)
            {
                BaseGameComponent.instance.Exit();
            }
            // On X press, show purchase screen
            else if (c_input_manager.XPressed())
            {
                // The marketplace opens for every active player who is allowed to buy, not only
                // the one who pressed X.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    // Needed because somebody could use the controller of someone not logged in
                    Dude player = (Dude)BaseGameComponent.instance.game_objects[(int)i];

                    // Only show the marketplace for the player if they are logged in, and able to buy the game
                    if (player.active && PlayerUtilities.CanPlayerBuyGame(i))
                    {
                        Guide.ShowMarketplace(i);
                    }
                }

                _PurchaseScreenShown = true;
            }
            // On B press, exit
            else if (c_input_manager.BPressed())
            {
                BaseGameComponent.instance.Exit();
            }
        }

        public override void draw(SpriteBatch sprite_batch)
        {
            sprite_batch.Draw(texture, Vector2.Zero, Color.White);
        }

        public override bool IsTransitionComplete()
        {
            return true;
        }
    }
}
