using engine.input;
using engine.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tests
{
    /// <summary>
    /// The engine's text and graphical menus, which no screen uses, read player Two's pad.
    /// </summary>
    public class MenuEngineTests
    {
        class Pick : MenuFunctionParameter
        {
            public string name;
        }

        static void press(Buttons button)
        {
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
            MenuFunction pick = p => picked = ((Pick)p).name;

            TextMenu text = new TextMenu(3, 10, 10, 2);
            text.register_menu_item("one", pick, new Pick { name = "one" });
            text.register_menu_item("two", pick, new Pick { name = "two" });
            text.register_menu_item("three", pick, new Pick { name = "three" });

            GraphicalMenu graphical = new GraphicalMenu(2, 0, 0);
            graphical.register_menu_item(0, 0, pick, new Pick { name = "left" });
            graphical.register_menu_item(100, 0, pick, new Pick { name = "right" });

            foreach (Buttons b in new[] { Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A })
            {
                release();
                press(b);
                text.handle_input(PlayerIndex.Two);
            }
            Assert.Equal("three", picked);

            foreach (Buttons b in new[] { Buttons.DPadDown, Buttons.DPadUp, Buttons.DPadUp, Buttons.A })
            {
                release();
                press(b);
                graphical.handle_input();
            }
            Assert.Equal("left", picked);
        }
    }
}
