using System.Linq;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Task types the game reaches from its own code: the procedural exits' way back
    /// (travel_setReturnPath, then the returnPath effect ZoneManager fills in) and the main menu
    /// title's special zone with an actor on one of its travel points.
    /// </summary>
    [Collection("game")]
    public class TaskTests
    {
        readonly GameFixture game;
        public TaskTests(GameFixture game) { this.game = game; }

        bool Arrived(string zoneID)
        {
            return game.Until(() => ZoneManager.I.z.ID == zoneID && !InputManager.I.loading
                && Game1.currentGameMode != Game1.GameMode.Loading && InputManager.I.currentMode == InputManager.gameMode.travel, 900);
        }

        [Fact]
        public void ExitWithReturnPathLeadsBackToTheZoneLeft()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;

            // Out through travel point 0: the way back is the zone left, at its travel point 1.
            Assert.True(Tasker.executeTask(new Task("travel_setReturnPath,zField1,0")));
            Assert.True(Arrived("zField1"));
            Assert.Equal("zTown1", zm.previousZone);
            Assert.True(zm.setReturnPathASAP);
            Assert.Equal(new TileCoord(-99, 1), zm.returnPathTC);

            // The returnPath exit as ZoneManager fills it in on arrival.
            new TriggerEffect("returnPath", zm.previousZone, "", zm.returnPathFacing, zm.returnPathTC.X, zm.returnPathTC.Y)
                .executeTriggerEffect(zm.getPlayer().positionTC, zm.getPlayer().positionTC, zm.getPlayer());
            Assert.True(Arrived("zTown1"));
        }

        [Fact]
        public void SpecialZoneIsSetDownWhereToldAndTakesTheActorOnItsTravelPoint()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            try
            {
                Assert.True(Tasker.executeTask(new Task("loadSpecialZone_precision,bz_boat,@X5.5,@Y6")));
                ZoneManager.SpecialZone sz = zm.getSpecialZone("bz_boat");
                Assert.NotNull(sz);
                Assert.Equal(new Microsoft.Xna.Framework.Vector2(5.5f, 6), sz.position);
                Assert.Equal(sz.position, sz.targetPosition);

                // Travel point 0 of set A of bz_boat is (10,4), facing 180.
                Assert.True(Tasker.executeTask(new Task("spawn_actorPrefab_point_specialZone,banditPrefab,bz_boat,0,0")));
                Actor spawned = sz.zone.actors.Values.Single(a => a.ID.StartsWith("banditPrefab"));
                Assert.Equal(new TileCoord(10, 4), spawned.positionTC);
                Assert.Equal(180f, spawned.facingRot);
                Assert.DoesNotContain(zm.z.actors.Values, a => a.ID == spawned.ID);
                Assert.Equal("", zm.settingUpSpecialZone);
            }
            finally
            {
                zm.specialZones.RemoveAll(s => s.zone.ID == "bz_boat");
            }
        }
    }
}
