using System.Collections.Generic;

namespace Tactics
{
    public static class ListHelper
    {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates) with the game's random generator.
        /// </summary>
        public static void shuffleList<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Game1.random.Next(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }
    }
}
