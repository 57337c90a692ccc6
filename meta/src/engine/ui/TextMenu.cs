using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace engine.ui {
	/// <summary>
	/// Text menu that shows at most a fixed number of items at once and scrolls the window so it
	/// follows the current selection.
	/// </summary>
	public class TextMenu : Menu {
		private int _max_visible_items;
		
		/// <summary>
		/// The item array has a fixed size, so menu_item_count must match the number of
		/// register_menu_item calls before draw runs.
		/// </summary>
		public TextMenu(int menu_item_count, int top_left_x, int top_left_y, int max_visible_items) : base(top_left_x, top_left_y) {
			_max_visible_items = max_visible_items;
			_menu_items = new TextMenuItem[menu_item_count];
		}
		
		public void register_menu_item(string label, MenuFunction function, MenuFunctionParameter parameter) {
			register_menu_item(new TextMenuItem(label, function, parameter));
		}
		
		
		public void draw(SpriteBatch sprite_batch, SpriteFont font) {
			Vector2 draw_position = _screen_pos;
			int start_index, end_index;
			
			// When every item fits, draw all of them and do not scroll.
			if (_menu_items.Length <= _max_visible_items) {
				start_index = 0;
				end_index = _menu_items.Length;
			} else {
				// Near the end of the list the window is pinned to the last items; otherwise it
				// starts half a window above the selection, never below 0. Example: max 4,
				// selection 0 gives start 0 and end 4.
				start_index = _current_selection_index > (_menu_items.Length - _max_visible_items + (_max_visible_items / 2))
					? _menu_items.Length - _max_visible_items
					: System.Math.Max(_current_selection_index - (_max_visible_items / 2), 0);
				end_index = start_index + _max_visible_items;
			}
			
			for (int i = start_index; i < end_index; i++) {
				// The selected item is drawn in red and the rest in black, one line every 20
				// pixels down from the menu position.
				sprite_batch.DrawString(font, ((TextMenuItem)menu_item(i)).label, draw_position, (_current_selection_index == i) ? Color.Red : Color.Black);
				draw_position.Y += 20; 
			}
		}
	}
}
