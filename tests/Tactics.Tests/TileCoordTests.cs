/*
 * Checks that TileCoord compares by value, as HashSet members and Dictionary keys, under + and
 * against null, and how rotations in degrees convert to facing steps and back.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    public class TileCoordTests
    {
        [Fact]
        public void CoordinatesAreFoundByValueInSetsAndDictionaries()
        {
            var seen = new HashSet<TileCoord> { new TileCoord(3, 4) };
            var costs = new Dictionary<TileCoord, int> { [new TileCoord(1, 2)] = 5 };
            Assert.Contains(new TileCoord(3, 4), seen);
            Assert.Equal(5, costs[new TileCoord(1, 2)]);
            // TileCoord.One adds one to each axis.
            Assert.True(new TileCoord(2, 2) + TileCoord.One == new TileCoord(3, 3));
            TileCoord none = null;
            // Comparing a null TileCoord with == gives true and does not throw.
            Assert.True(none == null);
        }

        [Fact]
        public void FacingsFollowTheScreenAxes()
        {
            Assert.Equal(new TileCoord(0, 1), TileCoord.getFacingDirectionOfRot(90f));
            // A 40° rotation is taken as the diagonal step (1, 1), while 90° gives (0, 1).
            Assert.Equal(new TileCoord(1, 1), TileCoord.getFacingDirectionOfRot(40f));
            // A longer step along the same axis, (0, 3), still gives 90°, checked to three decimal
            // places.
            Assert.Equal(90f, TileCoord.getFacingRotOfTileCoord(new TileCoord(0, 3)), 3);
            // Building from a Vector2 drops the fractions: 2.9 gives 2 and 3.2 gives 3.
            Assert.Equal(new TileCoord(2, 3), new TileCoord(new Vector2(2.9f, 3.2f)));
        }
    }
}
