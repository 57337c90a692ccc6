/*
 * Shuffles an int array in place: each position in turn swaps with an index drawn from the
 * caller's Random over the whole array.
 */
using System;

namespace meta.game
{
    // This class is all about shuffling stuff up
    public static class Jumblar
    {
        public static void Engage(Random rand, int[] list)
        {
            int temp;

            for (int i = 0; i < list.Length; ++i) {
                int jumble_iter = rand.Next() % list.Length;
                temp = list[i];
                list[i] = list[jumble_iter];
                list[jumble_iter] = temp;
            }
        }
    }
}
