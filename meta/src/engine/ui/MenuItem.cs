/*
 * Menu entries pair a callback with the argument it will receive. actuateMenuItem invokes that
 * callback with the stored argument. The two subclasses add only what is needed to show an entry:
 * a text label, or an offset held as a Vector2.
 */
using Microsoft.Xna.Framework;

namespace engine.ui
{
    public class MenuItem {
        private MenuFunction _function;
        private MenuFunctionParameter _parameter;

        public MenuItem(MenuFunction function, MenuFunctionParameter param)
        {
            _function = function;
            _parameter = param;   
        }

        public void actuateMenuItem()
        {
            _function(_parameter);
        }
    }

    public class TextMenuItem : MenuItem
    {
        private string _label;
        public string label { get { return _label; } }

        public TextMenuItem(string label, MenuFunction function, MenuFunctionParameter param) : base(function, param)
        {
            _label = label;
        }
    }

    public class GraphicalMenuItem : MenuItem
    {
        private Vector2 _offset;
        public Vector2 offset { get { return _offset; } }

        public GraphicalMenuItem(int offset_x, int offset_y, MenuFunction function, MenuFunctionParameter param)
            :
            base(function, param)
        {
            // The integer offsets are widened to floats to fill the Vector2.
            _offset = new Vector2(offset_x, offset_y);
        }

    }
}
