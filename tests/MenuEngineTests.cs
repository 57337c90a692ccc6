/*
 * Drives TextMenu and GraphicalMenu directly, without any screen, by writing pad states into
 * player Two's controller from c_input_manager and calling handle_input after each one. Every
 * input is a release followed by a press, so each counts as a new edge. The first test moves each
 * selection past its ends and checks which registered MenuFunction runs on A. The second draws a
 * TextMenu into an offscreen target and counts the 20-pixel bands that hold any non-white pixel.
 */
using engine.input;
using engine.ui;
using meta.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tests
{
    /// <summary>
    /// The engine's text and graphical menus, which no screen uses, read player Two's pad.
    /// </summary>
    public class MenuEngineTests
    {
        /// <summary>
        /// Carries the name that the test's MenuFunction stores when an item is actuated.
        /// </summary>
        class Pick : MenuFunctionParameter
        {
            public string name;
        }

        static void press(Buttons button)
        {
            // The controller fires only on an edge, so every call here follows a release.
            c_input_manager.controller(PlayerIndex.Two).update(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button), default(KeyboardState));
        }

        static void release()
        {
            c_input_manager.controller(PlayerIndex.Two).update(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, new Buttons[0]), default(KeyboardState));
        }

        [Fact]
        public void MenusMoveTheSelectionAndActuateTheChosenItem()
        {
            c_input_manager.initialize();
            string picked = null;
            // Casts the parameter back to Pick and records its name in picked.
            MenuFunction pick = p => picked = ((Pick)p).name;

            // both menus have a slot more than they register: the selection stops at the last item
            TextMenu text = new TextMenu(4, 10, 10, 2);
            text.register_menu_item("one", pick, new Pick { name = "one" });
            text.register_menu_item("two", pick, new Pick { name = "two" });
            text.register_menu_item("three", pick, new Pick { name = "three" });

            GraphicalMenu graphical = new GraphicalMenu(3, 0, 0);
            graphical.register_menu_item(0, 0, pick, new Pick { name = "left" });
            graphical.register_menu_item(100, 0, pick, new Pick { name = "right" });

            // Four Downs over three items leave the selection on the third, and A then runs its
            // function.
            foreach (Buttons b in new[] { Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A })
            {
                release();
                press(b);
                text.handle_input(PlayerIndex.Two);
            }
            Assert.Equal("three", picked);

            // Two Downs stop on "right", the last of the two items, and Up goes back to "left".
            foreach (Buttons b in new[] { Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadUp, Buttons.A })
            {
                release();
                press(b);
                graphical.handle_input();
            }
            Assert.Equal("left", picked);
        }

        [Fact]
        public void TextMenuDrawsAFullWindowThatHoldsTheSelection()
        {
            GameHarness.Run(game =>
            {
                c_input_manager.initialize();
                // Six items, and five Downs below move the selection onto the last one.
                TextMenu text = new TextMenu(6, 0, 0, 4);
                for (int i = 0; i < 6; i++) text.register_menu_item("item " + i, p => { }, null);
                for (int i = 0; i < 5; i++)
                {
                    release();
                    press(Buttons.DPadDown);
                    text.handle_input(PlayerIndex.Two);
                }

                // A 200 by 140 target splits into seven bands of 20 pixel rows.
                RenderTarget2D target = new RenderTarget2D(game.GraphicsDevice, 200, 140);
                game.GraphicsDevice.SetRenderTarget(target);
                game.GraphicsDevice.Clear(Color.White);
                SpriteBatch batch = new SpriteBatch(game.GraphicsDevice);
                batch.Begin();
                text.draw(batch, BaseGameComponent.font);
                batch.End();
                game.GraphicsDevice.SetRenderTarget(null);
                Color[] pixels = new Color[200 * 140];
                target.GetData(pixels);

                // four rows of 20 pixels hold text, and the last item, selected, is drawn in red
                int rows = 0;
                for (int row = 0; row < 7; row++)
                    if (System.Array.FindIndex(pixels, 200 * 20 * row, 200 * 20, c => c != Color.White) >= 0) rows++;
                Assert.Equal(4, rows);
                // A pixel with R above 200 and G and B below 60 counts as red.
                Assert.Contains(pixels, c => c.R > 200 && c.G < 60 && c.B < 60);
            });
        }
    }
}
