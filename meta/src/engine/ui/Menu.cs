/*
 * Holds a fixed array of menu items, filled in registration order, and a selection index that up
 * and down input moves and clamps to the registered range. Confirming calls the selected item's
 * action. Subclasses override set_selection to react to every change, whether it comes from input
 * or from reset_selection.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using engine.input;

namespace engine.ui
{
    public class MenuFunctionParameter
    {
        public MenuFunctionParameter() { }
    }

    public class Menu
    {
        protected int _current_selection_index;
        private int _free_menu_item;

        public Menu(int top_left_x, int top_left_y)
        {
            _screen_pos = new Vector2(top_left_x, top_left_y);
        }

        protected void register_menu_item(MenuItem menu_item)
        {
            // When the array is full, the new item is dropped without notice, so the count the
            // subclass passes in is the most items the menu can hold.
            if (_free_menu_item >= _menu_items.Length)
            {
                return;
            }

            _menu_items[_free_menu_item++] = menu_item;
        }

        protected MenuItem menu_item(int index)
        {
            return _menu_items[index];
        }

        protected MenuItem selected_menu_item()
        {
            return _menu_items[_current_selection_index];
        }

        public void handle_input()
        {
            if (c_input_manager.UpPressed())
            {
                // Clamping at 0 keeps Up on the first item from going negative or wrapping.
                set_selection(Math.Max(_current_selection_index - 1, 0));
            }
            else if (c_input_manager.DownPressed())
            {
                // Stops at the last registered item, so unfilled slots are never selected.
                set_selection(Math.Min(_current_selection_index + 1, _free_menu_item - 1));
            }
            else if (c_input_manager.APressed())
            {
                _menu_items[_current_selection_index].actuateMenuItem();
            }
        }

        /// <summary>
        /// Same logic as handle_input(), but it reads only the given controller's pressed states.
        /// </summary>
        public void handle_input(PlayerIndex controller)
        {
            if (c_input_manager.controller(controller).UpPressed)
            {
                set_selection(Math.Max(_current_selection_index - 1, 0));
            }
            else if (c_input_manager.controller(controller).DownPressed)
            {
                set_selection(Math.Min(_current_selection_index + 1, _free_menu_item - 1));
            }
            else if (c_input_manager.controller(controller).APressed)
            {
                _menu_items[_current_selection_index].actuateMenuItem();
            }
        }

        /// <summary>
        /// This is virtual so subclasses can update derived state on every change, as GraphicalMenu
        /// does with its selector position.
        /// </summary>
        protected virtual void set_selection(int index)
        {
            _current_selection_index = index;
        }

        public void reset_selection()
        {
            set_selection(0);
        }

        protected MenuItem[] _menu_items;
        protected Vector2 _screen_pos;
    }
}
