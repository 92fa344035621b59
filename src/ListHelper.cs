using System.Collections.Generic;

namespace Tactics
{
    /// <summary>
    /// Small helpers for lists.
    /// </summary>
    public static class ListHelper
    {
        /// <summary>
        /// Puts the list's items in a random order in place (Fisher-Yates), with the game's
        /// random generator.
        /// </summary>
        public static void shuffleList<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Game1.random.Next(i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }
    }
}
