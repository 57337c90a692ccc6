/*
 * Maps each e_game_pad_key to the keyboard key bound to it; Add replaces any earlier binding with
 * a one-key list, and Get returns the first key in that list, or Keys.None when the pad key was
 * never bound.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace engine.input
{
    class key_map
    {
        Dictionary<e_game_pad_key, List<Keys>> bindings;

        public key_map()
        {
            bindings = new Dictionary<e_game_pad_key,List<Keys>>();
        }

        public void Add(e_game_pad_key gk, Keys k)
        {
            List<Keys> keyList = new List<Keys>();
            keyList.Add(k);

            if (bindings.ContainsKey(gk) == true)
            {
                bindings.Remove(gk);
                bindings.Add(gk, keyList);
            }
            else
            {
                bindings.Add(gk, keyList);
            }
        }

        public Keys Get(e_game_pad_key gk)
        {
            return bindings.ContainsKey(gk) ? bindings[gk][0] : Keys.None;
        }
    }
}
