/*
 * Loads stages from content managers, one per stage in each of three worlds, while keeping at most
 * two recently used managers' content loaded. initialize must run first: it builds managers sized
 * by BaseGameComponent's stage counts and clears the two-entry rotation. load_stage frees the
 * entry it will overwrite, picks the manager for the world and index, records it, advances the
 * rotation, and loads the stage asset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace meta.game {
	class StageLoader {
		private ContentManager[] _loaded_content;
		private static int MAX_CONTENT_COUNT = 2;
		private int _next_content_index;
		private ContentManager[][] _content_managers;
		public static StageLoader instance = new StageLoader();
		
		private StageLoader() {
		}
		
		public void initialize(IServiceProvider service_provider) {
			_content_managers = new ContentManager[3][];
			_content_managers[0] = new ContentManager[BaseGameComponent.HEAVEN_STAGE_COUNT];
			_content_managers[1] = new ContentManager[BaseGameComponent.EARTH_STAGE_COUNT];
			_content_managers[2] = new ContentManager[BaseGameComponent.HELL_STAGE_COUNT];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < _content_managers[i].Length; j++) {
					_content_managers[i][j] = new ContentManager(service_provider);
					_content_managers[i][j].RootDirectory = "Content";
				}
			}
			_loaded_content = new ContentManager[MAX_CONTENT_COUNT];
			for (int i = 0; i < MAX_CONTENT_COUNT; i++) {
				_loaded_content[i] = null;
			}
			_next_content_index = 0;
		}
	
		public Stage load_stage(e_stage_type type, int index) {
			string level_file_path = "level_";
			ContentManager manager = null;
			
			// Free the slot that is about to be reused before loading, unless the slot loaded just
			// before holds the same manager. With two slots, the stage loaded just before stays in
			// memory.
			if (_loaded_content[_next_content_index] != null && _loaded_content[_next_content_index] != _loaded_content[(_next_content_index + MAX_CONTENT_COUNT - 1) % MAX_CONTENT_COUNT]) {
				// Example: loading heaven 1, then heaven 2, then heaven 3 unloads heaven 1's
				// manager on the third call. Loading heaven 1 twice and then anything else keeps
				// it, because both entries hold it.
				_loaded_content[_next_content_index].Unload(); 
			}
			
			switch (type) {
				case e_stage_type.HEAVEN_STAGE:
					level_file_path = level_file_path + "heaven";
					// index is 1-based; an index of 0 gives an array index of -1 and throws.
					manager = _content_managers[0][index - 1];
					break;
				case e_stage_type.EARTH_STAGE:
					level_file_path = level_file_path + "earth";
					manager = _content_managers[1][index - 1];
					break;
				case e_stage_type.HELL_STAGE:
					level_file_path = level_file_path + "hell";
					manager = _content_managers[2][index - 1];
					break;
			}
			
			_loaded_content[_next_content_index] = manager;
			_next_content_index = (_next_content_index + 1) % MAX_CONTENT_COUNT;
			
			// Pads the index to two digits: hell with index 3 gives level_hell03, and index 12
			// gives level_hell12.
			if (index < 10) {
				level_file_path = level_file_path + "0";
			}
			
			level_file_path = level_file_path + index;
			
			return manager.Load<Stage>(level_file_path);
		}
	}
}
