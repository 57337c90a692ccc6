/*
 * Adds drawing to Menu: each item holds a pixel offset from the menu's top-left corner, and every
 * selection change moves a selector sprite to that offset, so draw shows the backdrop with the
 * selector over the current item. The owner sets both textures before draw runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using engine.input;

namespace engine.ui
{
    public class GraphicalMenu : Menu
    {
        public GraphicalMenu(int menu_item_count, int top_left_x, int top_left_y) 
            : base(top_left_x, top_left_y)
        {
            // Menu's constructor leaves _menu_items unset, so it is sized here; Menu drops any
            // registration beyond this count.
            _menu_items = new GraphicalMenuItem[menu_item_count];
           
            _backdrop_pos = new Vector2(top_left_x, top_left_y);
            _selector_pos = new Vector2();
        }

        public void register_menu_item(int offset_x, int offset_y,
                                       MenuFunction function, MenuFunctionParameter parameter)
        {
            register_menu_item(new GraphicalMenuItem(offset_x, offset_y, function, parameter));
            // Selecting item 0 again after each registration keeps the selector position valid
            // from the first item onward.
            set_selection(0);
        }

        #region Overriden methods
        protected override void set_selection(int index)
        {
            base.set_selection(index);

            GraphicalMenuItem selectedItem = (GraphicalMenuItem)selected_menu_item();
            _selector_pos.X = _screen_pos.X + selectedItem.offset.X;
            _selector_pos.Y = _screen_pos.Y + selectedItem.offset.Y;
        }
        #endregion

        public void draw(SpriteBatch sprite_batch)
        {
            sprite_batch.Draw(backdrop_texture, _backdrop_pos, Color.White);
            sprite_batch.Draw(selector_texture, _selector_pos, Color.White);
        }

        private Vector2 _backdrop_pos;
        private Vector2 _selector_pos;

        public Texture2D backdrop_texture;
        public Texture2D selector_texture;
    }
}
