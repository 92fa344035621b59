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
        public void ACloneSummonLeavesTheCastersWeaponsBehind()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            Actor player = zm.getPlayer();
            // The leader holds an iron sword (slot 0) and a potion (slot 3).
            Assert.True(player.inventory.items[0].isOfCategory(ItemType.ItemCategory.weapon));
            Assert.Equal("potion", player.inventory.items[3].ID);
            zm.tileAffecterTimers.Add(new ZoneManager.TileAffecterTimer(player.positionTC + new TileCoord(2, 0),
                new ActorValueAffecter("summonActor_clone", "0", "-2", "100"), 0, player));
            Assert.True(game.Until(() => zm.z.actors.Keys.Any(id => id.StartsWith(player.ID + "_clone")), 60));
            Actor clone = zm.z.actors.Values.Single(a => a.ID.StartsWith(player.ID + "_clone"));
            Assert.Null(clone.inventory.items[0]);
            Assert.Equal("potion", clone.inventory.items[3].ID);
            Assert.NotNull(player.inventory.items[0]);
        }

        [Fact]
        public void ZoneLookupsLeaveTheirInputAndAReplacedActorStaysInTheZone()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            // A snap onto the goal's row gives a new tile; the origin passed in keeps its place.
            TileCoord origin = new TileCoord(3, 5);
            Assert.Equal(new TileCoord(8, 5), ZoneManager.getClosestTCInStraightLine(origin, new TileCoord(8, 6), 1));
            Assert.Equal(new TileCoord(3, 5), origin);

            // The merchant replaced by a new actor of the same ID, which takes her place.
            Actor old = zm.getActor("merchant1");
            Actor replacement = Actor.cloneActor(old, old.ID);
            replacement.position = Microsoft.Xna.Framework.Vector2.Zero;
            zm.addActor(replacement, true, true);
            Assert.Same(replacement, zm.getActor("merchant1"));
            Assert.Equal(old.positionTC, replacement.positionTC);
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
