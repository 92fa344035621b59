using System.Collections.Generic;

namespace Tactics
{
    /// <summary>
    /// Which of a tile's eight neighbours border it (belong to another terrain group, as
    /// ZoneManager.checkForDifferentTerrainGroup decides), packed as bits of an int:
    /// 1 north, 2 north-east, 4 east, 8 south-east, 16 south, 32 south-west, 64 west,
    /// 128 north-west (north is -Y). Neighbours off the zone do not border. A wall-set table maps
    /// such keys to sprite offsets on the terrain sheet.
    /// </summary>
    public class wallSetKey
    {
        public int key;

        private static readonly int[] neighbourX = { 0, 1, 1, 1, 0, -1, -1, -1 };
        private static readonly int[] neighbourY = { -1, -1, 0, 1, 1, 1, 0, -1 };

        public wallSetKey(TileCoord t, ref Zone zone, string tGroup1, ref List<string> tGroups)
        {
            // t is copied, since callers reuse one coordinate object for every tile.
            TileCoord origin = new TileCoord(t);
            key = 0;
            for (int i = 0; i < 8; i++)
            {
                TileCoord neighbour = new TileCoord(origin.X + neighbourX[i], origin.Y + neighbourY[i]);
                if (ZoneManager.I.checkForDifferentTerrainGroup(neighbour, tGroup1, ref tGroups, origin, ref zone))
                    key |= 1 << i;
            }
        }

        /// <summary>
        /// The sprite offset of the table entry whose key matches this one, or else of the entry
        /// that differs in the fewest neighbours (the first such entry on a tie). An empty table
        /// gives 0.
        /// </summary>
        public int getNearestMatch(Dictionary<int, int> spriteOffsets)
        {
            int match;
            if (spriteOffsets.TryGetValue(key, out match))
                return match;
            int fewestDifferences = int.MaxValue;
            match = 0;
            foreach (KeyValuePair<int, int> entry in spriteOffsets)
            {
                int differences = System.Numerics.BitOperations.PopCount((uint)(entry.Key ^ key));
                if (differences < fewestDifferences)
                {
                    fewestDifferences = differences;
                    match = entry.Value;
                }
            }
            return match;
        }
    }
}
