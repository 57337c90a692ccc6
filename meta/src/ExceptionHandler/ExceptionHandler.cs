using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ExceptionHandler
{
    /// <summary>
    /// The crash screen: a small game of its own that shows an exception that escaped the game.
    /// Back on any pad, or Escape, closes it.
    /// </summary>
    public class ExceptionHandler : Game
    {
        const int MARGIN = 40;

        readonly Exception _exception;

        private GraphicsDeviceManager graphics;
        private SpriteBatch sprite_batch;
        private SpriteFont font;

        public ExceptionHandler(Exception exception)
        {
            _exception = exception;

            // MonoGame deletes a disposed game's GL context on the next game's first frame, but
            // the crashed game shut SDL down when it was disposed, and deleting its context now
            // crashes inside the GL driver. Its contexts went with it, so forget them.
            FieldInfo field = typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static);
            IList stale_contexts = field == null ? null : field.GetValue(null) as IList;
            if (stale_contexts != null)
            {
                stale_contexts.Clear();
            }

            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // Written once, here, so the exception is kept even if the screen itself cannot be
            // shown.
            Console.Error.WriteLine(_exception.ToString());
        }

        protected override void LoadContent()
        {
            sprite_batch = new SpriteBatch(GraphicsDevice);

            // The missing content may be the font itself: then the console is all there is, and
            // the screen closes instead of throwing a second time.
            try
            {
                font = Content.Load<SpriteFont>("SpriteFont1");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The crash screen could not load its font: " + e.Message);
                Exit();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            bool back = Keyboard.GetState().IsKeyDown(Keys.Escape);
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                back |= GamePad.GetState(i).Buttons.Back == ButtonState.Pressed;
            }
            if (back)
            {
                Exit();
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkBlue);

            if (font != null)
            {
                // The font has a default character, so any text can be drawn. A long stack trace
                // is shrunk to fit the screen.
                string text = "The game has crashed. Press Back or Escape to close.\n\n" + _exception.ToString();
                Vector2 size = font.MeasureString(text);
                float scale = Math.Min(1.0f, Math.Min((graphics.PreferredBackBufferWidth - 2 * MARGIN) / size.X,
                                                      (graphics.PreferredBackBufferHeight - 2 * MARGIN) / size.Y));

                sprite_batch.Begin();
                sprite_batch.DrawString(font, text, new Vector2(MARGIN, MARGIN), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                sprite_batch.End();
            }

            base.Draw(gameTime);
        }
    }
}
